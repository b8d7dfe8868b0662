// Stand-in for UnityEngine.PlayerPrefs (Unity is not available here): a real JSON file, PlayerPrefs.json, under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static Store _store;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Store Data
        {
            get
            {
                var path = FilePath;
                if (_store == null || _loadedFrom != path)
                {
                    _store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                    _loadedFrom = path;
                }
                return _store;
            }
        }

        /// <summary>
        /// Unlike Unity, which writes preferences to disk only on Save or when the application
        /// quits, every SetInt, SetFloat, SetString, DeleteKey and DeleteAll here rewrites the
        /// whole JSON file at once.
        /// </summary>
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));

        public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            _store = new Store();
            _loadedFrom = FilePath;
            Save();
        }

        public static void SetInt(string key, int value)
        {
            DeleteQuiet(key);
            Data.Ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            DeleteQuiet(key);
            Data.Floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            DeleteQuiet(key);
            Data.Strings[key] = value;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Data.Floats.TryGetValue(key, out var v) ? v : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;

        private static void DeleteQuiet(string key)
        {
            Data.Ints.Remove(key);
            Data.Floats.Remove(key);
            Data.Strings.Remove(key);
        }
    }
}
