// Stand-in for the Unity engine: time, input, screen, application, device, log, player prefs,
// resources and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at one sixtieth of a second in this stub, where Unity reports the measured length
        /// of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { K, R, T }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> frameTouches = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Touch[] touches => frameTouches.ToArray();
        public static Touch GetTouch(int index) => frameTouches[index];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static Vector3 mousePosition { get; private set; }

        /// <summary>Host: a touch begins at this screen point in the next frame.</summary>
        public static void BeginTouch(Vector2 position)
        {
            frameTouches.Add(new Touch { fingerId = frameTouches.Count, position = position, phase = TouchPhase.Began });
            if (frameTouches.Count == 1) mousePosition = position;
        }

        /// <summary>Host: the key is pressed in the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void Clear(bool pointer = false)
        {
            frameTouches.Clear();
            keysDown.Clear();
            if (pointer) mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, with a fixed starting size, unlike Unity, where width and height are
        /// read-only and report the display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum RuntimePlatform { Android, IPhonePlayer }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    /// <summary>The host sets what the device and the build report.</summary>
    public static class Application
    {
        /// <summary>
        /// Always true in this stub, unlike Unity, which gives false in the editor outside play
        /// mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1";
        public static string dataPath { get; set; } = ".";
        public static string persistentDataPath { get; set; } = ".";
        public static NetworkReachability internetReachability { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Generic Phone";
        public static string deviceName { get; set; } = "phone";
        public static string operatingSystem { get; set; } = "Android OS 8.0.0 / API-26";
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
        public static void LogError(object message) => System.Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => System.Console.WriteLine("Exception: " + exception);
    }

    /// <summary>Kept as lines of key=value in a file in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file)
                        ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Reload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;

        /// <summary>
        /// Each call rewrites the whole file, unlike Unity, which keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(file, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object =>
            registry.TryGetValue(path, out var o) ? o as T ?? (o as GameObject)?.GetComponent<T>() : null;

        /// <summary>Host: makes an asset loadable by its path.</summary>
        public static void Add(string path, Object asset) => registry[path] = asset;
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    /// <summary>
    /// The type is dropped, so nothing adds the required component, unlike Unity, whose
    /// AddComponent adds it first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
        public RuntimeInitializeLoadType loadType { get; }
    }
}
