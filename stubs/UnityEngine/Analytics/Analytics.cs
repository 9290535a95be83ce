// Stand-in for Unity Analytics: records each event (stand-in: the public list events) and prints it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics {
    public static class Analytics {
        public static readonly List<(string name, IDictionary<string, object> parameters)> events = new List<(string name, IDictionary<string, object> parameters)>();

        public static bool enabled { get; set; } = true;

        public static AnalyticsResult CustomEvent(string customEventName) {
            return CustomEvent(customEventName, new Dictionary<string, object>());
        }

        /// <summary>
        /// Unlike Unity Analytics, this stub sends nothing and ignores enabled; every call returns
        /// Ok.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
            events.Add((customEventName, eventData));
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))) + "}");
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency) {
            return CustomEvent("Transaction", new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency } });
        }
    }
}
