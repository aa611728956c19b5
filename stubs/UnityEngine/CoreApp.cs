// Stand-in for Unity's application services: Time, Screen, Application, PlayerPrefs, Debug, Input (fed by Player).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's application services with static, in-memory state: Time moves one fixed
    /// 1/60 s frame per Advance, Input presses become visible at BeginFrame and are cleared at
    /// EndFrame, and the Reset methods put each service back to its starting values.
    /// </summary>
    public static class Time
    {
        internal const float Frame = 1f / 60f;
        internal static double t;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// This is a fixed step, unlike Unity's measured frame time: at timeScale 0.5, every frame
        /// reports 1/120 s.
        /// </summary>
        public static float deltaTime => Frame * timeScale;
        public static float unscaledDeltaTime => Frame;
        public static int frameCount { get; private set; }
        internal static void Advance() { frameCount++; t += deltaTime; }
        internal static void Reset() { t = 0; frameCount = 0; timeScale = 1f; }
    }

    public enum FullScreenMode { FullScreenWindow = 1, Windowed = 3 }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    /// <summary>A window on a 1920x1080 monitor.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static void SetResolution(int width, int height, bool fullscreen)
            => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        public static void SetResolution(int width, int height, FullScreenMode mode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = mode;
        }
        internal static void Reset() => SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public static string persistentDataPath { get; private set; }
        /// <summary>A "Data" folder inside persistentDataPath, so writes stay in the test's folder.</summary>
        public static string dataPath { get; private set; }
        public static string streamingAssetsPath { get; private set; }
        public static int targetFrameRate { get; set; } = -1;
        public static event Func<bool> wantsToQuit;

        static Application() => SetPath(Path.Combine(Path.GetTempPath(), "unity-standin"));

        internal static void SetPath(string path)
        {
            persistentDataPath = Path.GetFullPath(path);
            dataPath = Path.Combine(persistentDataPath, "Data");
            streamingAssetsPath = Path.Combine(dataPath, "StreamingAssets");
            Directory.CreateDirectory(dataPath);
        }
        internal static void Reset(string path)
        {
            SetPath(path);
            targetFrameRate = -1;
            wantsToQuit = null;
        }

        /// <summary>From the process's UI culture (CultureInfo.CurrentUICulture); the invariant culture reads as English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var name = CultureInfo.CurrentUICulture.Name;
                var lang = name.Split('-')[0].ToLowerInvariant();
                switch (lang)
                {
                    case "": case "iv": case "en": return SystemLanguage.English;
                    case "zh":
                        return name.Contains("Hant") || name.EndsWith("-TW") || name.EndsWith("-HK") || name.EndsWith("-MO")
                            ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                }
                try
                {
                    var english = new CultureInfo(lang).EnglishName.Split(' ')[0];
                    if (Enum.TryParse(english, out SystemLanguage l)) return l;
                }
                catch (CultureNotFoundException) { }
                return SystemLanguage.Unknown;
            }
        }

        /// <summary>Asks every wantsToQuit handler; any false cancels, else Player.HasQuit becomes true.</summary>
        public static void Quit()
        {
            bool ok = true;
            var h = wantsToQuit;
            if (h != null)
                foreach (Func<bool> f in h.GetInvocationList())
                {
                    try { if (!f()) ok = false; } catch (Exception e) { Debug.LogException(e); }
                }
            if (!ok) return;
            // Unity's player would close here; in this stub the process keeps running, only
            // Player.HasQuit is set, and PlayerPrefs are written to disk.
            Player.HasQuit = true;
            PlayerPrefs.Save();
        }
    }

    /// <summary>Kept in memory; Save() writes PlayerPrefs.json under persistentDataPath, read back after Player.Reset.</summary>
    public static class PlayerPrefs
    {
        internal sealed class Data
        {
            public Dictionary<string, string> s = new Dictionary<string, string>();
        }
        static Data data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Data D => data ?? (data = Load());

        static Data Load()
        {
            try
            {
                if (File.Exists(FilePath)) return JsonConvert.DeserializeObject<Data>(File.ReadAllText(FilePath)) ?? new Data();
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be read: " + e.Message); }
            return new Data();
        }
        internal static void Reset() => data = null;

        /// <summary>
        /// Only string values are kept; Unity's PlayerPrefs also stores ints and floats.
        /// </summary>
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => D.s.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { DeleteKey(key); D.s[key] = value; }
        public static void DeleteKey(string key) { D.s.Remove(key); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(D, Formatting.Indented));
        }
    }

    /// <summary>Writes one line per call to stdout and Player.Log; errors count in Player.ErrorCount.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("[Warning] ", message);
        public static void LogError(object message) => Write("[Error] ", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogException(Exception exception) => LogError(Describe(exception));

        /// <summary>One line: type, message and the first frame outside reflection.</summary>
        static string Describe(Exception e)
        {
            foreach (var line in (e.StackTrace ?? "").Split('\n'))
            {
                var l = line.Trim();
                if (l.StartsWith("at ") && !l.StartsWith("at System.") && !l.Contains("InvokeStub_"))
                    return $"{e.GetType().Name}: {e.Message} ({l})";
            }
            return $"{e.GetType().Name}: {e.Message}";
        }

        static void Write(string prefix, object message)
        {
            var line = prefix + (message?.ToString() ?? "Null");
            lock (Player.Log)
            {
                Player.Log.Add(line);
                Console.WriteLine(line);
                if (prefix == "[Error] ") Player.ErrorCount++;
            }
        }
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32, KeypadEnter = 271,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>Device state for the current frame, fed through Player.PressKey/PressMouse/Scroll/MovePointer.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), pendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<int> buttons = new HashSet<int>(), pendingButtons = new HashSet<int>();
        internal static float scroll, pendingScroll;

        public static Vector3 mousePosition { get; internal set; } = new Vector3(960, 540, 0);
        public static Vector2 mouseScrollDelta => new Vector2(0, scroll);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttons.Contains(button);
        /// <summary>
        /// This is true only in the frame the button is pressed, the same as GetMouseButtonDown;
        /// Unity's GetMouseButton stays true for as long as the button is held.
        /// </summary>
        public static bool GetMouseButton(int button) => buttons.Contains(button);

        internal static void BeginFrame()
        {
            keys.UnionWith(pendingKeys);
            buttons.UnionWith(pendingButtons);
            foreach (var b in pendingButtons) keys.Add(KeyCode.Mouse0 + b);
            scroll = pendingScroll;
            pendingKeys.Clear();
            pendingButtons.Clear();
            pendingScroll = 0;
        }
        internal static void EndFrame() { keys.Clear(); buttons.Clear(); scroll = 0; }
        internal static void Reset()
        {
            EndFrame();
            pendingKeys.Clear();
            pendingButtons.Clear();
            pendingScroll = 0;
            mousePosition = new Vector3(960, 540, 0);
        }
    }
}
