// Stand-in for Unity's PlayerPrefs: ints, floats and strings kept in playerprefs.json under
// Application.persistentDataPath, written on every change so they survive a restart.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    public static class PlayerPrefs {
        // One section per type, as Unity keeps the type of each key.
        class Store {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store _store;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Store store {
            get {
                if (_store == null) Load();
                return _store;
            }
        }

        internal static void Load() {
            _store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        public static int GetInt(string key, int defaultValue = 0) => store.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => store.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => store.strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetInt(string key, int value) {
            Remove(key);
            store.ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value) {
            Remove(key);
            store.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value) {
            Remove(key);
            store.strings[key] = value;
            Save();
        }

        public static bool HasKey(string key) =>
            store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);

        public static void DeleteKey(string key) {
            Remove(key);
            Save();
        }

        static void Remove(string key) {
            store.ints.Remove(key);
            store.floats.Remove(key);
            store.strings.Remove(key);
        }

        public static void DeleteAll() {
            _store = new Store();
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
    }
}
