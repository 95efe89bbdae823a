// Stand-in for the Unity engine: Time, Application, Screen, Debug, PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        internal static float fixedTime { get; set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = fixedTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    /// <summary>The machine's language: English here (the game only logs its name).</summary>
    public enum SystemLanguage { English = 10 }

    public static class Application
    {
        internal static string s_strLevel = "";
        static string s_strPersistent;

        /// <summary>Drops the scene's objects (not DontDestroyOnLoad ones) and has EngineHost.BuildScene build the named one.
        /// Called during a frame it takes effect at the end of that frame (as Unity does); between frames it takes effect at once.</summary>
        public static void LoadLevel(string name)
        {
            if (Engine.s_bInFrame)
            {
                Engine.s_strPendingScene = name;
            }
            else
            {
                Engine.LoadScene(name);
            }
        }
        public static string loadedLevelName { get { return s_strLevel; } }

        /// <summary>Defaults to &lt;cwd&gt;/persistent; the host may set it.</summary>
        public static string persistentDataPath
        {
            get { return s_strPersistent ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent"); }
            // Setting the path also drops the prefs held in memory, so the next PlayerPrefs call
            // reads the file at the new path, and any Set calls not yet written by Save are lost.
            set { s_strPersistent = value; PlayerPrefs.s_prefs = null; }
        }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        /// <summary>
        /// This stays at local-network reachability until the host sets it, whatever the machine's
        /// real connection, unlike Unity, which reports the actual network state.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 unless the host sets it, unlike Unity, which reports
        /// the real window or display size.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
        /// <summary>Nothing is drawn, as in a player build.</summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    /// <summary>Kept in Application.persistentDataPath/PlayerPrefs.txt, one "key\ttype\tvalue" line each; read on first use, written by Save().</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> s_prefs;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (s_prefs == null)
                {
                    s_prefs = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split(new char[] { '\t' }, 3);
                            if (parts.Length == 3)
                            {
                                string v = Unescape(parts[2]);
                                s_prefs[Unescape(parts[0])] = parts[1] == "i" ? int.Parse(v) : parts[1] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
                            }
                        }
                    }
                }
                return s_prefs;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else
                {
                    sb.Append(s[i]);
                }
            }
            return sb.ToString();
        }

        static T Get<T>(string key, T defaultValue)
        {
            object v;
            return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        /// <summary>
        /// Set calls only change the dictionary in memory, and nothing reaches the file until Save
        /// is called; Unity also writes the prefs when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void SetFloat(string key, float value) { Prefs[key] = value; }
        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Prefs)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string v = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
                sb.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, sb.ToString());
        }
    }
}
