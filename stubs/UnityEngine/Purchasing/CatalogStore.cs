// Stand-in for the store behind Unity IAP (Google Play): products priced from StoreCatalog; answers come a short frame time later; purchases are unpaid unless a test paid the next one.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing {
    internal class CatalogStore : IStoreController, IExtensionProvider, IAppleExtensions {
        private static int _transactions;
        private readonly IStoreListener _listener;

        public ProductCollection products { get; private set; }

        internal CatalogStore(IStoreListener listener, ConfigurationBuilder builder) {
            _listener = listener;
            ServiceRunner.After(StoreCatalog.answerDelay, () => Initialize(builder));
        }

        private void Initialize(ConfigurationBuilder builder) {
            List<Product> list = new List<Product>();
            bool anyListed = false;
            foreach (ProductDefinition definition in builder.products) {
                ProductMetadata metadata;
                bool listed = StoreCatalog.prices.TryGetValue(definition.id, out metadata);
                anyListed |= listed;
                Product product = new Product(definition, listed ? metadata : new ProductMetadata(0m, null), listed);
                string receipt;
                if (StoreCatalog.receipts.TryGetValue(definition.id, out receipt)) {
                    product.receipt = receipt;
                    product.transactionID = (string)((Dictionary<string, object>)MiniJson.JsonDecode(receipt))["TransactionID"];
                }
                list.Add(product);
            }
            if (!anyListed) {
                _listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            products = new ProductCollection(list.ToArray());
            _listener.OnInitialized(this, this);
        }

        public void InitiatePurchase(Product product) {
            // The paid flag is read and cleared at the call, not when the answer comes, so one
            // PayNextPurchase pays for exactly one InitiatePurchase.
            bool paid = StoreCatalog.payNext;
            StoreCatalog.payNext = false;
            ServiceRunner.After(StoreCatalog.answerDelay, () => {
                if (!paid) {
                    Debug.Log("Store: purchase of " + product.definition.id + " declined (unpaid)");
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                DateTime now = DateTime.UtcNow;
                // The counter is shared by every store made in the process, so the first paid
                // purchase gets GPA.0000-0000-0000-00001.
                product.transactionID = "GPA.0000-0000-0000-" + (++_transactions).ToString("00000");
                product.receipt = new GooglePlayReceipt(product.definition.id, product.transactionID, now,
                    product.definition.type == ProductType.Subscription ? now + StoreCatalog.subscriptionPeriod : (DateTime?)null).ToUnityReceipt();
                // Consumables leave no receipt in StoreCatalog, so a later store gives them none,
                // while subscriptions stay owned even past expiry.
                if (product.definition.type != ProductType.Consumable) {
                    StoreCatalog.receipts[product.definition.id] = product.receipt;   // owned from now on
                }
                Debug.Log("Store: purchase of " + product.definition.id + " paid, " + product.transactionID);
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        // Every answered purchase is final in the stand-in store: nothing stays pending to confirm.
        public void ConfirmPendingPurchase(Product product) {
        }

        public T GetExtension<T>() where T : IStoreExtension {
            return (T)(object)this;
        }

        public Dictionary<string, string> GetIntroductoryPriceDictionary() {
            return new Dictionary<string, string>();
        }

        public void RestoreTransactions(Action<bool> callback) {
            callback(true);
        }
    }
}
