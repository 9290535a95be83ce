// Stand-in for Unity IAP's Security.GooglePlayReceipt: a Google Play purchase, written into (stand-in only: ToUnityReceipt) and read back from (FromUnityReceipt) Unity IAP's receipt text.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security {
    public class GooglePlayReceipt {
        public string productID;
        public string transactionID;
        public DateTime purchaseDate;
        public DateTime? expiryDate;   // stand-in: subscriptions only (Google's expiryTimeMillis)
        public bool isFreeTrial;
        public bool autoRenewing;

        public GooglePlayReceipt(string productID, string transactionID, DateTime purchaseDate, DateTime? expiryDate) {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseDate = purchaseDate;
            this.expiryDate = expiryDate;
            autoRenewing = expiryDate != null;
        }

        // {"Store":"GooglePlay","TransactionID":..,"Payload":"{\"json\":\"{..purchase..}\",\"signature\":..}"}
        public string ToUnityReceipt() {
            Dictionary<string, object> developerPayload = new Dictionary<string, object> {
                { "developerPayload", "" }, { "is_free_trial", isFreeTrial }, { "has_introductory_price_trial", false }
            };
            Dictionary<string, object> purchase = new Dictionary<string, object> {
                { "orderId", transactionID }, { "productId", productID }, { "purchaseTime", Millis(purchaseDate) },
                { "purchaseState", 0 }, { "developerPayload", Json(developerPayload) }, { "autoRenewing", autoRenewing }
            };
            if (expiryDate != null) {
                purchase["expiryTimeMillis"] = Millis(expiryDate.Value);
            }
            // The signature is fixed text, not a Google signature over the purchase JSON.
            Dictionary<string, object> payload = new Dictionary<string, object> { { "json", Json(purchase) }, { "signature", "stand-in" } };
            return Json(new Dictionary<string, object> { { "Store", GooglePlay.Name }, { "TransactionID", transactionID }, { "Payload", Json(payload) } });
        }

        public static GooglePlayReceipt FromUnityReceipt(string receipt) {
            Dictionary<string, object> wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
            Dictionary<string, object> payload = (Dictionary<string, object>)MiniJson.JsonDecode((string)wrapper["Payload"]);
            Dictionary<string, object> purchase = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload["json"]);
            Dictionary<string, object> developerPayload = (Dictionary<string, object>)MiniJson.JsonDecode((string)purchase["developerPayload"]);
            // The (long) casts rely on MiniJson giving integers as long, and dates come back with
            // Kind Utc in whole milliseconds, so a ToUnityReceipt round trip drops sub-millisecond
            // ticks.
            GooglePlayReceipt r = new GooglePlayReceipt((string)purchase["productId"], (string)wrapper["TransactionID"], Date((long)purchase["purchaseTime"]),
                purchase.ContainsKey("expiryTimeMillis") ? Date((long)purchase["expiryTimeMillis"]) : (DateTime?)null);
            r.isFreeTrial = (bool)developerPayload["is_free_trial"];
            r.autoRenewing = (bool)purchase["autoRenewing"];
            return r;
        }

        private static string Json(Dictionary<string, object> value) {
            return JsonSerializer.Serialize(value, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        private static long Millis(DateTime date) {
            return new DateTimeOffset(date.ToUniversalTime()).ToUnixTimeMilliseconds();
        }

        private static DateTime Date(long millis) {
            return DateTimeOffset.FromUnixTimeMilliseconds(millis).UtcDateTime;
        }
    }
}
