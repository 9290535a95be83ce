// Stand-in for Unity IAP's IAppleExtensions: on other stores Unity IAP hands a neutral one (no introductory prices; restore succeeds with nothing new).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public interface IAppleExtensions : IStoreExtension {
        Dictionary<string, string> GetIntroductoryPriceDictionary();
        void RestoreTransactions(Action<bool> callback);
    }
}
