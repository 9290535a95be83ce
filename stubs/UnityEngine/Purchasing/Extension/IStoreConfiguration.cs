// Stand-in for Unity IAP's IStoreConfiguration: a store-specific setting read through ConfigurationBuilder.Configure<T>().
namespace UnityEngine.Purchasing.Extension {
    public interface IStoreConfiguration {
    }
}
