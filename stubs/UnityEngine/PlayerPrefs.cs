// Stand-in for UnityEngine.PlayerPrefs: key/value settings kept in memory for the run (every run starts fresh).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (_values)
            {
                _values[key] = value;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (_values)
            {
                _values[key] = value ?? "";
            }
        }

        public static bool HasKey(string key)
        {
            lock (_values)
            {
                return _values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (_values)
            {
                _values.Remove(key);
            }
        }

        /// <summary>
        /// Save does nothing in this stub, since the values live only in memory; Unity's Save
        /// writes the changed preferences to disk.
        /// </summary>
        public static void Save()
        {
        }
    }
}
