// Stand-in for Unity IAP's SubscriptionManager: reads a subscription from its product's Google Play receipt.
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing {
    public class SubscriptionManager {
        private readonly Product _product;

        // introJson: Apple's introductory offer, which Google Play receipts do not need.
        public SubscriptionManager(Product product, string introJson) {
            _product = product;
        }

        public SubscriptionInfo getSubscriptionInfo() {
            GooglePlayReceipt r = GooglePlayReceipt.FromUnityReceipt(_product.receipt);
            return new SubscriptionInfo(r.productID, r.purchaseDate, r.expiryDate.Value, r.isFreeTrial, r.autoRenewing);
        }
    }
}
