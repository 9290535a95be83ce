// Stand-in for Unity Remote Settings: values from the JSON object file named by the environment variable GAME_REMOTE_SETTINGS, else the caller's default.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    public static class RemoteSettings {
        // Each value as text: a string as it is, a number as written in the file.
        private static Dictionary<string, string> _values;

        public static void ForceUpdate() {
            _values = new Dictionary<string, string>();
            string path = Environment.GetEnvironmentVariable("GAME_REMOTE_SETTINGS");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) {
                return;
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path))) {
                foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
                    _values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
                }
            }
        }

        private static string Value(string key) {
            if (_values == null) {
                ForceUpdate();
            }
            string value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        public static int GetInt(string key, int defaultValue) {
            double d;
            return double.TryParse(Value(key), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue) {
            float f;
            return float.TryParse(Value(key), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue) {
            return Value(key) ?? defaultValue;
        }
    }
}
