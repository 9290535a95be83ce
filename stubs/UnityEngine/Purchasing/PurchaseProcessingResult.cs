// Stand-in for Unity IAP's PurchaseProcessingResult.
namespace UnityEngine.Purchasing {
    public enum PurchaseProcessingResult {
        Complete
    }
}
