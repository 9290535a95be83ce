// Stand-in for Unity IAP's Result: the answer of a SubscriptionInfo question.
namespace UnityEngine.Purchasing {
    public enum Result {
        True,
        False
    }
}
