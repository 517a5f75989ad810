// The start: builds the scene, then plays the typed commands read from standard input, one a line,
// until the input ends or the game quits. The screen goes to standard output, logs to standard error.
using System;
using System.Globalization;
using FairyGUI;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene.Start();
        string line;
        while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try { Run(line.Trim()); }
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
        }
        PlayerPrefs.Save();
    }

    static void Run(string line)
    {
        string[] w = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        switch (w[0])
        {
            case "wait": PlayerLoop.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
            case "click": Finger.Click(w[1]); break;
            case "drag": Finger.Drag(w[1], w[2]); break;
            case "key":
                if (w[1] != "escape") throw new ArgumentException("only `key escape` is known");
                PlayerLoop.PressKey(KeyCode.Escape);
                break;
            case "send":
                PlayerLoop.SendMessage(w[1], w[2], w.Length > 3 ? w[3] : "");
                PlayerLoop.Frame();
                break;
            case "screen": Console.Write(Finger.Screen()); break;
            default: throw new ArgumentException("unknown command: " + w[0]);
        }
    }
}
