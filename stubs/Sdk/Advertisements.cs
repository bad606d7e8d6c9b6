// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): ads are ready once initialized, and
// an ad shown ends in Finished, unless a test sets the result of the next one.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;
        public static ShowResult? nextResult;
        public static bool isShowing { get; private set; }

        public static void Initialize(string gameId)
        {
            initialized = true;
            Debug.Log("Ads: initialized for game " + gameId);
        }

        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = nextResult ?? ShowResult.Finished;
            nextResult = null;
            isShowing = true;
            Debug.Log("Ads: " + placementId + " shown, " + result);
            isShowing = false;
            options.resultCallback?.Invoke(result);
        }
    }
}
