/*
 * Network helpers run as coroutines on the coroutine manager's GameObject: a reachability check
 * followed by a GET request, and an IP lookup that starts only once that check reports a
 * connection. Results arrive through callbacks, and null callbacks are allowed.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace GalnoDor
{
	public static class InternetUtils
	{
		public delegate void CheckConnectionCallback(bool available);

		public static void CheckConnectionStatus(CheckConnectionCallback callback = null, bool showNoConnectionPopup = true){
			CheckConnectionCallback OnChecked = delegate(bool available) {
				if (callback != null)
					callback(available);
			};
			GameFramework.coroutineManager.StartCoroutine (CheckConnectionStatusCoroutine (OnChecked));
		}

		static IEnumerator CheckConnectionStatusCoroutine(CheckConnectionCallback callback){
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				// With reachability off this answers false at once, inside the StartCoroutine
				// call, without sending a request.
				callback(false);
				yield break;
			}
			// The using declaration disposes the request when the coroutine ends; any error string
			// counts as no connection.
			using var request = UnityWebRequest.Get ("http://google.com");
			yield return request.Send();
			callback(request.error == null);
			yield break;
		}
		public delegate void GetIpCallback (string ip);

		/// <summary>
		/// The callback gets null when there is no connection or on a request error.
		/// </summary>
		public static void GetIp(GetIpCallback callback){
			CheckConnectionCallback OnChecked = delegate (bool available) {
				if (available) {
					GameFramework.coroutineManager.StartCoroutine(GetIpCoroutine(callback));
				}
				else if (callback != null) {
					callback (null);
				}
			};
			// The check's callback starts the lookup coroutine, so the two requests run in
			// sequence.
			CheckConnectionStatus (OnChecked, false);
		}

		static IEnumerator GetIpCoroutine(GetIpCallback callback){
			using var request = UnityWebRequest.Get ("http://icanhazip.com");
			yield return request.Send();
			if (callback != null) {
				// The trimmed body is the address; any request error gives null.
				callback (request.error != null ? null : request.downloadHandler.text.Trim());
			}
			yield break;
		}

		#region PHP

		private const string phpPassword = "PHP_PASSWORD_PLACEHOLDER";

		public delegate void ConnectToPhpCallback(UnityWebRequest request);

		#endregion
	}
}
