using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The scene's statics (instances, events, PlayerPrefs) are one per process, as in Unity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the scene that the start builds, with its own PlayerPrefs file, and drives it through the
/// same commands; a script's exception fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly string prefs = Path.GetTempFileName();
    protected Game game;
    protected string screen;

    protected GameTest()
    {
        Console.SetOut(log);
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
    }

    /// <summary>Starts the game, with what a returning player has saved ("key=value").</summary>
    protected void Start(int seed = 1, params string[] saved)
    {
        if (saved.Length > 0)
            File.WriteAllLines(prefs, saved.Select(s => s.Replace('=', '\t')));
        UnityEngine.Random.InitState(seed);
        game = new Game();
        screen = game.Screen();
    }

    protected string Run(params string[] commands)
    {
        foreach (string command in commands)
            screen = game.Run(command);
        return screen;
    }

    /// <summary>What the game logged since the last call.</summary>
    protected string Log()
    {
        string text = log.ToString();
        Assert.DoesNotContain("Exception", text);
        log.GetStringBuilder().Clear();
        return text;
    }

    protected static void WaitUntil(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++)
            Engine.Frame();
        Assert.True(condition(), "still waiting after " + seconds + " s");
    }

    /// <summary>Brings the nearest obstacle onto the craft.</summary>
    protected static void Crash()
    {
        WaitUntil(() => UnityEngine.Object.FindObjectsOfType<ObstacleType>().Length > 0, 10);
        Transform obstacle = UnityEngine.Object.FindObjectsOfType<ObstacleType>()[0].transform;
        obstacle.position = PlayerController.instance.transform.position;
        obstacle.rotation = PlayerController.instance.transform.rotation;
        Engine.Frame();
    }

    protected static int Count(string text, string part) => text.Split(part).Length - 1;

    protected static bool Shown(string panel) => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == panel);

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    public void Dispose()
    {
        Log();
        File.Delete(prefs);
    }
}
