// Stand-in for Unity IAP's StandardPurchasingModule: the module of the stand-in store; on Android there is no App Store receipt.
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing {
    public class StandardPurchasingModule : IPurchasingModule, IAppleConfiguration {
        public string appReceipt {
            get { return null; }
        }

        public static StandardPurchasingModule Instance() {
            return new StandardPurchasingModule();
        }
    }
}
