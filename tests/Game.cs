// Boots the game the way the start does, in a fresh save folder, and plays it as the start's typed
// commands do. Tests share the stand-ins' static scene, so they run one at a time.
using System;
using System.IO;
using FairyGUI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    public static string SaveDir { get; private set; }

    /// <summary>A new player's first run, or a run on the given saved values.</summary>
    public static void Boot(params (string key, object value)[] saved)
    {
        SaveDir = Path.Combine(Path.GetTempPath(), "grasscut-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveDir);
        PlayerLoop.Reset();
        foreach ((string key, object value) in saved)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else PlayerPrefs.SetString(key, value.ToString());
        }
        Start();
    }

    /// <summary>Quits and starts again on the same save, as a second run of the start.</summary>
    public static void Restart()
    {
        PlayerPrefs.Save();
        PlayerLoop.Reset();
        Start();
    }

    static void Start()
    {
        // A new run of the start begins without the static subscribers of the last one.
        GameClock.SpeedUpIn = GameClock.SpeedUpTimeOut = GameClock.EaringsUpIn = GameClock.EaringsUpTimeOut = null;
        UnityEngine.Random.InitState(1);
        Scene.Start();
        Wait(5);
    }

    public static void Wait(float seconds) => PlayerLoop.Run(seconds);
    public static void Click(string path) => Finger.Click(path);
    public static void Drag(string from, string to) => Finger.Drag(from, to);
    public static string Screen() => Finger.Screen();
    public static T UI<T>() where T : PageBase => UIManger.Instance.UI<T>();
    public static Main Main => UI<Main>();
}
