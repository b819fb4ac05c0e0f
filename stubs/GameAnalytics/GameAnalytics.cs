// Stand-in for the GameAnalytics SDK: nothing is sent; each design event is printed.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public class GameAnalytics
    {
        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("GameAnalytics design event: " + eventName + " " + eventValue);
        }
    }
}
