// Stand-in for Unity IAP's PurchaseFailureReason (the reason the stand-in store gives: an unpaid purchase).
namespace UnityEngine.Purchasing {
    public enum PurchaseFailureReason {
        PaymentDeclined
    }
}
