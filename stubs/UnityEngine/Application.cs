// Stand-in for the Unity engine: the application, its folders and saved preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXDashboardPlayer, WindowsEditor, IPhonePlayer, Android }

    public static class Application
    {
        /// <summary>The game was built for Android.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>The game's own folder: GAME_DATA_PATH, or where the program lies.</summary>
        public static string dataPath
        {
            get { return Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? AppContext.BaseDirectory.TrimEnd('/'); }
        }

        /// <summary>The folder for saved data: GAME_PERSISTENT_PATH, or ~/.trials-game.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".trials-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string loadedLevelName { get; internal set; } = "";

        public static void LoadLevel(string name) { Engine.RequestLoad(name); }

        /// <summary>
        /// Unity opens the address in the system's browser; this stub only writes it to Engine.Out.
        /// </summary>
        public static void OpenURL(string url) { Engine.Out.WriteLine("OpenURL " + url); }

        public static void Quit() { Engine.Quit(); }
    }

    /// <summary>Preferences kept in a file under persistentDataPath, so they last between runs.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = FilePath;
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] kv = line.Split('\t');
                            if (kv.Length == 2) values[Unescape(kv[0])] = Unescape(kv[1]);
                        }
                }
                return values;
            }
        }

        // Each value is stored with its kind: "i", "f" or "s", then the text.
        private static string Get(string key, char kind)
        {
            return Values.TryGetValue(key, out string v) && v.Length > 0 && v[0] == kind ? v.Substring(1) : null;
        }

        private static void Set(string key, char kind, string value)
        {
            Values[key] = kind + value;
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in values) text.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
            // Each Set rewrites the whole file at once, where Unity writes preferences out only on
            // PlayerPrefs.Save or when the application quits.
            File.WriteAllText(FilePath, text.ToString());
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t"); }

        private static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
                if (s[i] == '\\' && i + 1 < s.Length) { i++; b.Append(s[i] == 'n' ? '\n' : s[i] == 't' ? '\t' : s[i]); }
                else b.Append(s[i]);
            return b.ToString();
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
        public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
    }
}
