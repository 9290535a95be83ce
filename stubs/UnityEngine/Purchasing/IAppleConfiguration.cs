// Stand-in for Unity IAP's IAppleConfiguration: the App Store receipt (none on the Android stand-in).
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing {
    public interface IAppleConfiguration : IStoreConfiguration {
        string appReceipt { get; }
    }
}
