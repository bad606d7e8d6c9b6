// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): prints the events it is sent.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01) =>
            UnityEngine.Debug.Log("GameAnalytics: " + progressionStatus + " " + progression01);
    }
}
