// Stand-in for the TrueApi remote config SDK: values from the settings file the host names in TrueApi.Core.SettingsFile ("key=value" lines, '#' comments; missing file or key gives the default).
using System.Collections.Generic;
using System.IO;

namespace TrueApi
{
    public class Core
    {
        /// <summary>
        /// Path of the settings file; null means no remote config (every value is its default).
        /// </summary>
        public static string SettingsFile;

        static readonly Core s_instance = new Core();
        public static Core Instance { get { return s_instance; } }

        /// <summary>
        /// The file is read on every call, so a changed file or path applies at once.
        /// </summary>
        Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(SettingsFile) || !File.Exists(SettingsFile))
            {
                return values;
            }
            foreach (string strLine in File.ReadAllLines(SettingsFile))
            {
                string str = strLine.Trim();
                int iEq = str.IndexOf('=');
                if (str.Length == 0 || str[0] == '#' || iEq <= 0)
                {
                    continue;
                }
                values[str.Substring(0, iEq).Trim()] = str.Substring(iEq + 1).Trim();
            }
            return values;
        }

        public string GetCfgStr(string key, string defaultValue)
        {
            string str;
            return Read().TryGetValue(key, out str) ? str : defaultValue;
        }

        public int GetCfgInt(string key, int defaultValue)
        {
            int i;
            return int.TryParse(GetCfgStr(key, null), out i) ? i : defaultValue;
        }
    }
}
