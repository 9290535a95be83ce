// Stand-in for Unity's PlayerPrefs: the ints the scripts keep, in playerprefs.json under
// Application.persistentDataPath, written on every change so they survive a restart.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    public static class PlayerPrefs {
        class Store {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
        }

        static Store _store;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, int> ints {
            get {
                if (_store == null) Load();
                return _store.ints;
            }
        }

        internal static void Load() {
            _store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value) {
            ints[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(_store));
        }
    }
}
