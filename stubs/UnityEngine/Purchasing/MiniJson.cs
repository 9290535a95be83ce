// Stand-in for Unity IAP's MiniJson: decodes through System.Text.Json into MiniJSON's shapes (Dictionary<string, object>, List<object>, string, long, double, bool, null).
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing {
    public static class MiniJson {
        public static object JsonDecode(string json) {
            try {
                // A null json makes JsonDocument.Parse throw ArgumentNullException, which is not
                // caught here, whereas MiniJSON returns null.
                using (JsonDocument doc = JsonDocument.Parse(json)) {
                    return Decode(doc.RootElement);
                }
            } catch (JsonException) {
                return null;   // as MiniJSON answers text that is not JSON
            }
        }

        private static object Decode(JsonElement e) {
            switch (e.ValueKind) {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) {
                        dict[p.Name] = Decode(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) {
                        list.Add(Decode(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? l : (object)e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
