// Stand-in for UnityEngine.PlayerPrefs: key/value preferences kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Keeps preferences in a dictionary of JSON values. The dictionary is read from
    /// PlayerPrefs.json under Application.persistentDataPath on first use, and read again if that
    /// path changes. Changes reach the file only through Save. Unity itself keeps them in a
    /// platform store, such as the registry on Windows or a plist on macOS.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static Dictionary<string, JsonElement> _values;
        private static string _loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                string path = FilePath;
                if (_values == null || _loadedFrom != path)
                {
                    _loadedFrom = path;
                    _values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        internal static void Reset() { _values = null; _loadedFrom = null; }

        private static void Set<T>(string key, T value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            JsonElement e;
            return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save()
        {
            if (_values == null) return;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(_values));
        }
    }
}
