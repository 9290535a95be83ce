// Stand-in for Unity IAP's UnityPurchasing: opens the stand-in store, which answers the listener a short time later.
namespace UnityEngine.Purchasing {
    public static class UnityPurchasing {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            new CatalogStore(listener, builder);
        }
    }
}
