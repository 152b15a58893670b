/*
 * Small static helpers: a build timestamp taken from the assembly version, a linear remap, and an
 * internet check that reports through a callback. The check runs as a coroutine on the
 * GameFramework singleton, so calling it creates that object if none exists yet. When reachability
 * is already off, the callback fires inside the call; otherwise it fires on a later frame.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace GalnoDor
{
    public static class BlissUtils
    {
        #region Public methods

        public static DateTime GetBuildDate()
        {
            var buildVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // Build is read as days and Revision as half-seconds after this base: Build 100 with
            // Revision 1800 gives 100 days plus 3600 seconds, one o'clock on day 100.
            var buildDateTime = new DateTime(2000, 1, 1, 0, 0, 0);
            var actualBuild = new TimeSpan(buildVersion.Build, 0, 0, buildVersion.Revision * 2);
            var buildDate = buildDateTime.Add(actualBuild);
            return buildDate;
        }

        public static string GetBuildDate(string format)
        {
            return GetBuildDate().ToString(format);
        }

        /// <summary>
        /// Maps value linearly from the range from1..to1 onto from2..to2, without clamping: 5 in
        /// 0..10 onto 1..0 gives 0.5.
        /// </summary>
        public static float Remap(float value, float from1, float to1, float from2, float to2)
        {
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }

        public delegate void CheckConnectionCallback(bool available);

        public static void CheckConnectionStatus(CheckConnectionCallback callback = null)
        {
            // The wrapper lets callback be null, because the coroutine calls its argument without
            // a check.
            CheckConnectionCallback OnChecked = delegate (bool available)
            {
                if (callback != null)
                    callback(available);
            };
            GameFramework.singleton.StartCoroutine(CheckConnectionStatusCoroutine(OnChecked));
        }

        static IEnumerator CheckConnectionStatusCoroutine(CheckConnectionCallback callback)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                callback(false);
                yield break;
            }
            using UnityWebRequest request = UnityWebRequest.Get("http://google.com");
            yield return request.Send();
            callback(request.error == null);
            yield break;
        }

        #endregion
    }
}
