// Stand-in for Unity's engine services: PlayerPrefs (kept in the file named by PLAYERPREFS_FILE), Debug (to standard
// error), Screen, Application, Input (keys pressed by Player's console) and Time (kept by Player's frames).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    // Values live in memory and reach the file on Save() (Player.Quit saves too).
    // File format: one entry a line, "type<TAB>key<TAB>value", type i/f/s; \ tab and line breaks escaped.
    public static class PlayerPrefs
    {
        static string loadedPath;
        static Dictionary<string, (char type, string value)> entries;

        static string Path
        {
            get { var p = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"); return string.IsNullOrEmpty(p) ? "playerprefs.txt" : p; }
        }

        static Dictionary<string, (char type, string value)> Entries
        {
            get
            {
                var path = Path;
                if (entries != null && path == loadedPath) return entries;
                loadedPath = path;
                entries = new Dictionary<string, (char, string)>();
                if (File.Exists(path))
                    foreach (var line in File.ReadAllLines(path))
                    {
                        var parts = line.Split('\t');
                        if (parts.Length == 3 && parts[0].Length == 1) entries[Unescape(parts[1])] = (parts[0][0], Unescape(parts[2]));
                    }
                return entries;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        static bool TryGet(string key, char type, out string value)
        {
            value = null;
            return Entries.TryGetValue(key, out var e) && e.type == type && (value = e.value) != null;
        }

        public static int GetInt(string key, int defaultValue = 0) => TryGet(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => TryGet(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => TryGet(key, 's', out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Entries[key] = ('i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Entries[key] = ('f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Entries[key] = ('s', value ?? "");
        public static void DeleteKey(string key) => Entries.Remove(key);

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var e in Entries) sb.Append(e.Value.type).Append('\t').Append(Escape(e.Key)).Append('\t').Append(Escape(e.Value.value)).Append('\n');
            File.WriteAllText(loadedPath, sb.ToString());
        }

        internal static void ClearCache() { entries = null; loadedPath = null; }
    }

    public static class Debug
    {
        static void Write(string prefix, object message) => Console.Error.WriteLine(prefix + (message ?? "Null"));
        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    // A 1920x1080 window unless changed.
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Width and height change at once here, while Unity applies a resolution switch only
            // after the current frame has finished.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Application
    {
        // Set by Player.LoadScene from the assembly that builds the scene.
        public static string version { get; internal set; } = Player.VersionOf(System.Reflection.Assembly.GetEntryAssembly());
        public static bool isWebPlayer => false;
    }

    /// <summary>
    /// Only four of Unity's key codes are defined here, with the same numbers Unity gives them.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Return = 13,
        KeypadEnter = 271,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        // True during the frame after the console pressed the key.
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void Press(KeyCode key) => pressed.Add(key);
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pressed); pressed.Clear(); }
        internal static void Clear() { down.Clear(); pressed.Clear(); }
    }

    public static class Time
    {
        // Real seconds since the previous frame, at most maximumDeltaTime.
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// This is fixed and read-only here, while in Unity it is a settable value whose default is
        /// one third of a second.
        /// </summary>
        public static float maximumDeltaTime => 1f / 3f;
    }
}
