// Stand-in for Unity IAP's SubscriptionInfo: a subscription's dates and state, judged against the clock.
using System;

namespace UnityEngine.Purchasing {
    public class SubscriptionInfo {
        private readonly string _productId;
        private readonly DateTime _purchaseDate;
        private readonly DateTime _expireDate;
        private readonly bool _freeTrial;
        private readonly bool _autoRenewing;

        public SubscriptionInfo(string productId, DateTime purchaseDate, DateTime expireDate, bool freeTrial, bool autoRenewing) {
            _productId = productId;
            _purchaseDate = purchaseDate;
            _expireDate = expireDate;
            _freeTrial = freeTrial;
            _autoRenewing = autoRenewing;
        }

        public string getProductId() { return _productId; }
        public DateTime getPurchaseDate() { return _purchaseDate; }
        public DateTime getExpireDate() { return _expireDate; }
        /// <summary>
        /// DateTime comparison ignores Kind, so the expiry must be UTC to match UtcNow, which
        /// FromUnityReceipt's dates are.
        /// </summary>
        public Result isSubscribed() { return Of(_expireDate > DateTime.UtcNow); }
        public Result isExpired() { return Of(_expireDate <= DateTime.UtcNow); }
        public Result isCancelled() { return Of(!_autoRenewing); }
        public Result isFreeTrial() { return Of(_freeTrial); }
        public Result isAutoRenewing() { return Of(_autoRenewing); }

        private static Result Of(bool value) {
            return value ? Result.True : Result.False;
        }
    }
}
