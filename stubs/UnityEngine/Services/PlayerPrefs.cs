// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Float { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
        }

        private static Store _store;
        private static string _loadedFrom;

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Load().Int.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            _store.Int[key] = value;
            Write();
        }

        public static float GetFloat(string key, float defaultValue)
        {
            float value;
            return Load().Float.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            _store.Float[key] = value;
            Write();
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Load().String.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            _store.String[key] = value;
            Write();
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        // Reads the file again whenever Application.persistentDataPath has changed.
        private static Store Load()
        {
            string path = FilePath;
            if (_store == null || _loadedFrom != path)
            {
                _store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                _loadedFrom = path;
            }
            return _store;
        }

        private static void Remove(string key)
        {
            Load();
            _store.Int.Remove(key);
            _store.Float.Remove(key);
            _store.String.Remove(key);
        }

        /// <summary>
        /// Every Set call rewrites the whole file at once here, whereas Unity keeps changes in
        /// memory until PlayerPrefs.Save or the player quits.
        /// </summary>
        private static void Write()
        {
            File.WriteAllText(_loadedFrom, JsonSerializer.Serialize(_store));
        }
    }
}
