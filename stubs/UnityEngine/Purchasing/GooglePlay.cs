// Stand-in for Unity IAP's GooglePlay: the store's name as receipts give it.
namespace UnityEngine.Purchasing {
    public class GooglePlay {
        public const string Name = "GooglePlay";
    }
}
