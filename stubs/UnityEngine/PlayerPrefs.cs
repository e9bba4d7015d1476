// Stand-in for Unity 4's UnityEngine (not the real engine): PlayerPrefs, kept in PlayerPrefs.txt in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        private struct Entry
        {
            public char Kind; // 'i', 'f' or 's'
            public string Value;
        }

        private static Dictionary<string, Entry> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        // Forgets the in-memory values; the file is read again on the next access.
        internal static void ClearCache()
        {
            _values = null;
        }

        private static Dictionary<string, Entry> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, Entry>();
                    Load();
                }
                return _values;
            }
        }

        private static void Load()
        {
            string path = FilePath;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                // key=type:value, key and value escaped.
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.Length < eq + 3 || line[eq + 2] != ':')
                {
                    continue;
                }
                string key = Uri.UnescapeDataString(line.Substring(0, eq));
                char kind = line[eq + 1];
                string value = Uri.UnescapeDataString(line.Substring(eq + 3));
                _values[key] = new Entry { Kind = kind, Value = value };
            }
        }

        public static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, Entry> pair in Values)
            {
                sb.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(pair.Value.Kind).Append(':')
                    .Append(Uri.EscapeDataString(pair.Value.Value ?? string.Empty)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = new Entry { Kind = 'i', Value = value.ToString(CultureInfo.InvariantCulture) };
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            Entry e;
            int result;
            if (Values.TryGetValue(key, out e) && e.Kind == 'i' && int.TryParse(e.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = new Entry { Kind = 'f', Value = value.ToString("R", CultureInfo.InvariantCulture) };
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            Entry e;
            float result;
            if (Values.TryGetValue(key, out e) && e.Kind == 'f' && float.TryParse(e.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = new Entry { Kind = 's', Value = value ?? string.Empty };
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            Entry e;
            if (Values.TryGetValue(key, out e) && e.Kind == 's')
            {
                return e.Value;
            }
            return defaultValue;
        }
    }
}
