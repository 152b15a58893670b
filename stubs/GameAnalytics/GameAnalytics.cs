// Stand-in for GameAnalytics (GameAnalyticsSDK): writes what it was asked with Debug.Log.
using UnityEngine;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// The SDK's enum also has Undefined and Fail and numbers Start and Complete from 1, whereas
    /// here they are 0 and 1.
    /// </summary>
    public enum GAProgressionStatus { Start, Complete }

    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Debug.Log("GameAnalytics Initialize");
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Debug.Log("GameAnalytics progression " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Debug.Log("GameAnalytics progression " + progressionStatus + " " + progression01 + " score " + score);
        }
    }
}
