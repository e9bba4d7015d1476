// Stand-in for Unity 4's UnityEngine (not the real engine): PlayerPrefs, kept in PlayerPrefs.txt in the data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        private static Dictionary<string, int> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        // Forgets the in-memory values; the file is read again on the next access.
        internal static void ClearCache()
        {
            _values = null;
        }

        // Lines of key=value, read once from the data folder.
        private static Dictionary<string, int> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int eq = line.LastIndexOf('=');
                            int value;
                            if (eq > 0 && int.TryParse(line.Substring(eq + 1), out value))
                            {
                                _values[line.Substring(0, eq)] = value;
                            }
                        }
                    }
                }
                return _values;
            }
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "=" + pair.Value).ToArray());
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static int GetInt(string key)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : 0;
        }
    }
}
