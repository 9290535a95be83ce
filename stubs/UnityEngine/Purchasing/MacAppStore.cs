// Stand-in for Unity IAP's MacAppStore: the store's name as receipts give it.
namespace UnityEngine.Purchasing {
    public class MacAppStore {
        public const string Name = "MacAppStore";
    }
}
