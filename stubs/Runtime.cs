// Stand-in for UnityEngine's runtime services: Time, Screen, Application, PlayerPrefs (a JSON file in
// the persistent folder), Debug (standard output), Input (set by the host each frame), Handheld and
// Resources (JSON files under Resources/, see Loader.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        internal static void Advance(float dt) { time += dt; deltaTime = dt; unscaledDeltaTime = dt; }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "standin-data");
        public static SystemLanguage systemLanguage = SystemLanguage.ChineseSimplified;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, int> Ints
        {
            get
            {
                if (ints == null)
                    ints = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
                return ints;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value)
        {
            Ints[key] = value;
            // Every SetInt writes the whole file at once; Unity keeps changes in memory until Save
            // is called or the application quits.
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(ints));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("[vibrate]");
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public enum KeyCode { None, Space }

    /// <summary>Set by the host each frame; as on a phone, the mouse follows the first touch.</summary>
    public static class Input
    {
        static Touch[] current = new Touch[0];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool buttonDown;
        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches => (Touch[])current.Clone();

        public static void SetTouches(params Touch[] t)
        {
            current = t;
            if (t.Length > 0)
            {
                mousePosition = t[0].position;
                buttonDown = t[0].phase == TouchPhase.Began;
            }
        }
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        public static bool GetMouseButton(int button) => button == 0 && current.Length > 0 && current[0].phase != TouchPhase.Ended && current[0].phase != TouchPhase.Canceled;
        public static bool GetMouseButtonDown(int button) => button == 0 && buttonDown;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void EndFrame()
        {
            keysDown.Clear();
            buttonDown = false;
        }
    }

    public static class Resources
    {
        public static Object Load(string path) => StandIn.Loader.LoadResource(path);
        public static Object Load(string path, Type type) => StandIn.Loader.As(Load(path), type);
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name) => StandIn.Loader.LoadScene(name);
    }
}
