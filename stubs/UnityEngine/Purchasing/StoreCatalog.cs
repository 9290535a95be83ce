// Stand-in only (no Unity IAP counterpart): what the host and tests tell the stand-in store: prices, owned receipts, whether the next purchase is paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public static class StoreCatalog {
        internal static readonly Dictionary<string, ProductMetadata> prices = new Dictionary<string, ProductMetadata>();
        internal static readonly Dictionary<string, string> receipts = new Dictionary<string, string>();
        internal static bool payNext;

        public static float answerDelay = 0.3f;                         // seconds of frame time before the store answers
        public static TimeSpan subscriptionPeriod = TimeSpan.FromDays(7); // a paid subscription's expiry from now

        public static void Add(string productId, decimal price, string isoCurrencyCode) {
            prices[productId] = new ProductMetadata(price, isoCurrencyCode);
        }

        // An owned product's receipt, given to the product at initialisation.
        public static void SetReceipt(string productId, string receipt) {
            receipts[productId] = receipt;
        }

        public static void PayNextPurchase() {
            payNext = true;
        }

        public static void Clear() {
            prices.Clear();
            receipts.Clear();
            payNext = false;
        }
    }
}
