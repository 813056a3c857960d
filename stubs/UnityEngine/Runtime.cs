// Stand-in for Unity's Time, Input, Screen, Application, Debug, PlayerPrefs, SystemInfo and Handheld.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => Engine.time;
        public static float deltaTime => Engine.deltaTime;
        public static float unscaledDeltaTime => Engine.FrameStep;
        public static float unscaledTime => Engine.unscaledTime;
        public static float realtimeSinceStartup => Engine.realTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount => Engine.frameCount;
        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = Math.Max(0, value); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public Vector2 rawPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Home = 278, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, RightShift = 303, LeftControl = 306, RightControl = 305, LeftAlt = 308, RightAlt = 307,
        Mouse0 = 323, Mouse1, Mouse2, Menu = 319
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _queued = new HashSet<KeyCode>(), _held = new HashSet<KeyCode>();
        static bool _mouse, _mouseDown, _mouseUp, _pendDown, _pendUp;
        static Vector2 _pos, _lastPos;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool mousePresent => true;
        public static Vector3 mousePosition => _pos;
        public static int touchCount => _mouse || _mouseUp ? 1 : 0;
        /// <summary>
        /// Mouse presses double as a single touch with fingerId 0, so touchCount is 1 while the
        /// button is held or released this frame; Unity on a desktop player reports no touches for
        /// the mouse.
        /// </summary>
        public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) };
        public static Touch GetTouch(int i)
        {
            var phase = _mouseDown ? TouchPhase.Began : _mouseUp ? TouchPhase.Ended : _pos != _lastPos ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = _pos, rawPosition = _pos, deltaPosition = _pos - _lastPos, phase = phase, tapCount = 1, deltaTime = Time.deltaTime };
        }
        public static bool GetKey(KeyCode k) => _held.Contains(k);
        public static bool GetKey(string k) => GetKey(Parse(k));
        /// <summary>
        /// Names are read as KeyCode names with spaces removed and case ignored, so Unity names
        /// such as "up" or "1" map to None and read false, and an unknown name gives false where
        /// Unity throws an ArgumentException.
        /// </summary>
        static KeyCode Parse(string k) => Enum.TryParse(k.Replace(" ", ""), true, out KeyCode c) ? c : KeyCode.None;
        /// <summary>
        /// Only button 0 is modelled; buttons 1 and 2, which Unity reports, always read false.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && _mouse;
        public static bool GetMouseButtonDown(int b) => b == 0 && _mouseDown;
        public static bool GetMouseButtonUp(int b) => b == 0 && _mouseUp;

        internal static void Queue(KeyCode k) => _queued.Add(k);
        internal static void Press(Vector2 p) { _pos = _lastPos = p; _pendDown = true; }
        internal static void Move(Vector2 p) { _pos = p; }
        internal static void Release(Vector2 p) { _pos = p; _pendUp = true; }
        internal static void BeginFrame()
        {
            _held.Clear(); _held.UnionWith(_queued); _queued.Clear();
            _mouseDown = _pendDown; _mouseUp = _pendUp && !_pendDown;
            if (_pendDown) _mouse = true;
            if (_mouseUp) _mouse = false;
            _pendDown = false; if (_mouseUp) _pendUp = false;
        }
        internal static void EndFrame() { _lastPos = _pos; }
        internal static void ResetState() { _queued.Clear(); _held.Clear(); _mouse = _mouseDown = _mouseUp = _pendDown = _pendUp = false; _pos = _lastPos = Vector2.zero; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum StackTraceLogType { None, ScriptOnly, Full }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
        German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown, Hungarian = 18
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        internal static void ResetState() { logMessageReceived = null; logMessageReceivedThreaded = null; quitting = null; OpenedUrls.Clear(); }
        internal static void RaiseLog(string c, string s, LogType t) { logMessageReceived?.Invoke(c, s, t); logMessageReceivedThreaded?.Invoke(c, s, t); }

        /// <summary>The folder GAME_DATA_PATH names, else "save" under the current directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "save");
                p = Path.GetFullPath(p).TrimEnd('/');
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string temporaryCachePath { get { var p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string absoluteURL => "";
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isConsolePlatform => false;
        public static bool isWebPlayer => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = 30;
        /// <summary>The network named by GAME_NETWORK (a NetworkReachability name), else a local network.</summary>
        public static NetworkReachability internetReachability =>
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_NETWORK"), true, out NetworkReachability r) ? r : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static StackTraceLogType stackTraceLogType { get; set; }
        /// <summary>
        /// Unity reports the operating system's language; here it comes from GAME_LANGUAGE, or
        /// English when that is unset or not a SystemLanguage name.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var l = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
                return !string.IsNullOrEmpty(l) && Enum.TryParse(l, true, out SystemLanguage s) ? s : SystemLanguage.English;
            }
        }
        /// <summary>Ends the host after this frame.</summary>
        public static void Quit()
        {
            // The quitting event and OnApplicationQuit run at once inside this call, whereas Unity
            // raises them later as the player shuts down.
            quitting?.Invoke();
            Engine.Broadcast("OnApplicationQuit");
            Engine.QuitRequested = true;
        }
        /// <summary>
        /// Writes the URL to the console and records it instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); OpenedUrls.Add(url); }
        /// <summary>Every URL opened since the start (stand-in only).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
    }

    public static class Debug
    {
        static void Write(object msg, LogType t)
        {
            string s = msg?.ToString() ?? "Null";
            string stack = t == LogType.Exception || t == LogType.Error ? Environment.StackTrace : "";
            Console.Error.WriteLine("[" + t + "] " + s);
            Application.RaiseLog(s, stack, t);
        }
        public static void Log(object m) => Write(m, LogType.Log);
        public static void Log(object m, Object ctx) => Write(m, LogType.Log);
        public static void LogWarning(object m) => Write(m, LogType.Warning);
        public static void LogWarning(object m, Object ctx) => Write(m, LogType.Warning);
        public static void LogWarningFormat(string f, params object[] a) => Write(string.Format(f, a), LogType.Warning);
        public static void LogError(object m) => Write(m, LogType.Error);
        public static void LogError(object m, Object ctx) => Write(m, LogType.Error);
        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, LogType.Exception);
        public static void LogException(Exception e, Object ctx) => LogException(e);
        public static void Assert(bool c) { if (!c) Write("Assertion failed", LogType.Assert); }
        public static void Assert(bool c, object m) { if (!c) Write(m, LogType.Assert); }
        public static void Break() { }
    }

    /// <summary>Preferences kept in a file (prefs.txt) under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");
        static Dictionary<string, string> Values { get { if (_values == null) Reload(); return _values; } }
        internal static void Reload()
        {
            _values = new Dictionary<string, string>();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int i = line.IndexOf('\t');
                if (i > 0) _values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
            }
        }
        /// <summary>
        /// Each set rewrites the whole file immediately, while Unity keeps changes in memory until
        /// Save or quit.
        /// </summary>
        static void Set(string k, string v) { Values[k] = v; Save(); }
        public static void SetInt(string k, int v) => Set(k, "i" + v);
        public static void SetFloat(string k, float v) => Set(k, "f" + v.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string k, string v) => Set(k, "s" + v);
        static string Get(string k, char kind) => Values.TryGetValue(k, out var v) && v.Length > 0 && v[0] == kind ? v.Substring(1) : null;
        public static int GetInt(string k) => GetInt(k, 0);
        public static int GetInt(string k, int d) => int.TryParse(Get(k, 'i'), out var v) ? v : d;
        public static float GetFloat(string k) => GetFloat(k, 0f);
        public static float GetFloat(string k, float d) => float.TryParse(Get(k, 'f'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : d;
        public static string GetString(string k) => GetString(k, "");
        public static string GetString(string k, string d) => Get(k, 's') ?? d;
        public static bool HasKey(string k) => Values.ContainsKey(k);
        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// All values except operatingSystem and processorCount are fixed here, where Unity reads
        /// them from the device.
        /// </summary>
        public static string deviceModel => "Host";
        public static string deviceName => "host";
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => "cpu";
        public static int processorFrequency => 2000;
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => 4096;
        public static int graphicsMemorySize => 1024;
        public static string graphicsDeviceName => "none";
        public static int maxTextureSize => 4096;
        public static bool supportsImageEffects => true;
    }

    public static class Handheld
    {
        /// <summary>
        /// Does nothing; Unity vibrates the device on supported handhelds.
        /// </summary>
        public static void Vibrate() { }
    }
}
