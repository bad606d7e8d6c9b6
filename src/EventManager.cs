using System;

/// <summary>
/// The game's events: scripts subscribe to them, and the Call methods raise them.
/// </summary>
public static class EventManager
{
    public static event Action OnPlay;
    public static event Action OnGameOver;
    public static event Action OnFinish;
    public static event Action OnLevelComplete;

    public static void CallOnPlay()
    {
        OnPlay?.Invoke();
    }

    public static void CallOnGameOver()
    {
        OnGameOver?.Invoke();
    }

    public static void CallOnFinish()
    {
        OnFinish?.Invoke();
    }

    public static void CallOnLevelComplete()
    {
        OnLevelComplete?.Invoke();
    }
}
