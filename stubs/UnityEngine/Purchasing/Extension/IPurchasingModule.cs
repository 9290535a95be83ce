// Stand-in for Unity IAP's IPurchasingModule: what ConfigurationBuilder takes; the stand-in has one store.
namespace UnityEngine.Purchasing.Extension {
    public interface IPurchasingModule {
    }
}
