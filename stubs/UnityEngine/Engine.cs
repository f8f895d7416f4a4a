// Stand-in for UnityEngine (Unity engine core): Time, Input, Event, Debug, Gizmos, Application, Random, SystemLanguage, Analytics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Frame time; advanced by EngineLoop.Frame.</summary>
    public static class Time
    {
        internal static float fixedTime;
        internal static bool inFixed;
        private static float scaledDelta;

        public static float time { get; private set; }
        public static float deltaTime => inFixed ? fixedDeltaTime : scaledDelta;
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            unscaledTime += step;
            scaledDelta = step * timeScale;
            time += scaledDelta;
            frameCount++;
        }

        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = scaledDelta = fixedTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    /// <summary>Keyboard and mouse state fed by the host; edges are seen the frame after a change.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> Fed = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static HashSet<KeyCode> now = new HashSet<KeyCode>();
        private static HashSet<KeyCode> before = new HashSet<KeyCode>();
        private static Vector2 fedScroll;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }

        /// <summary>Host: press or release a key (seen from the next frame).</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                Fed.Add(key);
            }
            else
            {
                Fed.Remove(key);
            }
        }

        /// <summary>Host: press or release mouse button 0 (left), 1 (right) or 2 (middle).</summary>
        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        public static void SetMousePosition(Vector3 p) => mousePosition = p;

        /// <summary>Host: scroll seen during the next frame only.</summary>
        public static void SetScroll(Vector2 d) => fedScroll = d;

        /// <summary>Host: value GetAxis returns until changed.</summary>
        public static void SetAxis(string name, float v) => Axes[name] = v;

        internal static void NextFrame()
        {
            before = now;
            now = new HashSet<KeyCode>(Fed);
            mouseScrollDelta = fedScroll;
            fedScroll = Vector2.zero;
        }

        /// <summary>KeyDown/KeyUp events for keyboard keys that changed this frame.</summary>
        internal static IEnumerable<Event> KeyEvents()
        {
            foreach (KeyCode k in now.Except(before).Where(k => k < KeyCode.Mouse0))
            {
                yield return new Event { type = EventType.KeyDown, keyCode = k };
            }
            foreach (KeyCode k in before.Except(now).Where(k => k < KeyCode.Mouse0))
            {
                yield return new Event { type = EventType.KeyUp, keyCode = k };
            }
        }

        internal static void Reset()
        {
            Fed.Clear();
            Axes.Clear();
            now = new HashSet<KeyCode>();
            before = new HashSet<KeyCode>();
            mousePosition = Vector3.zero;
            mouseScrollDelta = fedScroll = Vector2.zero;
        }

        public static bool GetKey(KeyCode key) => now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !now.Contains(key) && before.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static float GetAxis(string axisName) => Axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    /// <summary>Kinds of GUI events.</summary>
    public enum EventType
    {
        /// <summary>
        /// Only these two key kinds exist in this stub, with Unity's numbers. Unity's EventType
        /// also has mouse, layout, repaint and other kinds.
        /// </summary>
        KeyDown = 4,
        KeyUp = 5
    }

    /// <summary>The GUI event being handled in OnGUI.</summary>
    public sealed class Event
    {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
    }

    /// <summary>Log to standard output and error.</summary>
    public static class Debug
    {
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    /// <summary>Editor gizmos: nothing is drawn headless.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }

    /// <summary>Application facts; paths are real folders.</summary>
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                // The folder is CITIZENS_DATA if that variable is set, otherwise .citizens in the
                // user's home, and it is created if absent. Unity instead picks a platform folder
                // named after the company and product.
                string path = Environment.GetEnvironmentVariable("CITIZENS_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".citizens");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>The game's version; the host may set it.</summary>
        public static string version { get; set; } = "1.0";

        /// <summary>The user's language; the host may set it.</summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// This only logs the URL. Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

        /// <summary>
        /// This sends OnApplicationQuit at once and sets QuitRequested, but the process keeps
        /// running, so the host has to stop calling Frame. A Unity player closes itself.
        /// </summary>
        public static void Quit() => EngineLoop.Quit();
    }

    /// <summary>Random numbers: int Range excludes max, float Range includes it.</summary>
    public static class Random
    {
        private static System.Random Rng = new System.Random();

        /// <summary>Seeds the generator: the same seed gives the same numbers.</summary>
        public static void InitState(int seed) => Rng = new System.Random(seed);

        public static float value => (float)Rng.Next(0, 16777217) / 16777216f;

        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : Rng.Next(minInclusive, maxExclusive);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }

    /// <summary>Languages, with Unity's values.</summary>
    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Hungarian = 18,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }
}

namespace UnityEngine.Analytics
{
    /// <summary>Analytics switch; nothing is sent.</summary>
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
    }
}
