// Stand-in for Unity IAP's AppleAppStore: the store's name as receipts give it.
namespace UnityEngine.Purchasing {
    public class AppleAppStore {
        public const string Name = "AppleAppStore";
    }
}
