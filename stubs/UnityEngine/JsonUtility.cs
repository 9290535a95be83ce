// Stand-in for Unity's JsonUtility: hands on to System.Text.Json, reading fields as Unity does.
using System.Text.Json;

namespace UnityEngine {
    public static class JsonUtility {
        static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, _options);
    }
}
