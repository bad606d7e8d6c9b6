using GameAnalyticsSDK;
using UnityEngine;

/// <summary>
/// Sends the level progression events.
/// </summary>
public class Analytics : MonoBehaviour
{
    public static Analytics instance;

    private void Awake()
    {
        instance = this;
    }

    public void LevelStart(int level)
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Level_" + level);
    }

    public void LevelLost(int level)
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, "Level_" + level);
    }
}
