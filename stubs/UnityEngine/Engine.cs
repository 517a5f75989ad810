// Stand-in for Unity's engine services that the game calls: Time (simulated), Input (fed by the
// start's commands), Screen, Application (the Android device, data paths), Debug (to standard
// error), PlayerPrefs (a file under persistentDataPath), TextAsset, WWW and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static double now;
        internal static bool inFixedStep;
        public static float deltaTime => inFixedStep ? PlayerLoop.FixedDeltaTime : PlayerLoop.DeltaTime;
        public static float time => (float)now;
        public static double timeAsDouble => now;
        /// <summary>
        /// Returns the simulated game time; Unity's realtimeSinceStartup is wall-clock time that
        /// keeps running while the game is paused or slowed.
        /// </summary>
        public static float realtimeSinceStartup => (float)now;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { now += dt; frameCount++; }
        internal static void Reset() { now = 0; frameCount = 0; inFixedStep = false; }
    }

    public enum KeyCode { None = 0, A = 97, D = 100, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        internal static void Press(KeyCode key) => down.Add(key);
        internal static void EndFrame() => down.Clear();
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 720 by 1280 here; Unity reports the device's actual
        /// resolution.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, Android = 11 }

    public static class Application
    {
        /// <summary>
        /// Always Android here, whatever machine runs it; Unity reports the platform it actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".grasscut");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static void Quit() => PlayerLoop.Quit();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.Error.WriteLine("Exception: " + e);
    }

    /// <summary>Kept in PlayerPrefs.txt under persistentDataPath: a line per key, "type key value".</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string v = Unescape(p[2]);
                        values[Unescape(p[1])] = p[0] == "i" ? (object)int.Parse(v, CultureInfo.InvariantCulture) : v;
                    }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : "s";
                string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        internal static void Reload() { values = null; }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) { i++; sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public byte[] bytes { get; internal set; }
    }

    /// <summary>Reads a local file (the only use the game makes of it).</summary>
    public class WWW : IDisposable
    {
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            // A missing file gives empty bytes with no error, and the read is finished at once;
            // Unity's WWW loads asynchronously and reports failures in its error string.
            bytes = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }
        public bool isDone => true;
        public byte[] bytes { get; private set; }
        public string text => Encoding.UTF8.GetString(bytes);
        public void Dispose() { }
    }

    public class WWWForm { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
