// Stand-in for Unity IAP's AmazonApps: the store's name as receipts give it.
namespace UnityEngine.Purchasing {
    public class AmazonApps {
        public const string Name = "AmazonAppStore";
    }
}
