/*
 * Wraps Unity IAP in a singleton component. Initialize registers each configured product with a
 * ConfigurationBuilder and starts UnityPurchasing, and the store callbacks (OnInitialized,
 * OnInitializeFailed, ProcessPurchase, OnPurchaseFailed) then arrive on this same object. Once
 * OnInitialized has stored the controller, price queries, BuyProduct and RestorePurchases read
 * from it, and their outcomes leave through static events rather than return values. The
 * _restoring flag is the state shared between starting an operation and CompletePurchase: it
 * decides whether a successful transaction is reported as purchased or restored. Subscription
 * state comes from receipts through SubscriptionManager, checked shortly after initialization and
 * again for each processed subscription purchase.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;


namespace ELBELIA{
    /// <summary>
    /// Derives from HMSingleton so that Purchaser.Instance finds or creates the single component,
    /// and implements IStoreListener so that UnityPurchasing.Initialize(this, ...) can call back
    /// into it.
    /// </summary>
    public class Purchaser : HMSingleton<Purchaser>, IStoreListener {

        /// <summary>
        /// Serializable so that arrays of entries can be edited in the Inspector and passed to
        /// Initialize; headerKey and descriptionKey are read back by array index through
        /// ProductHeaderKey and ProductDescriptionKey.
        /// </summary>
        [System.Serializable]
        public class ProductInfo
        {
            public string productIdIos;
            public string productIdAndroid;
            public string headerKey;
            public string descriptionKey;
            public UnityEngine.Purchasing.ProductType productType;
            public float revenue;

            [HideInInspector]
            public string productId {
                get {
                    return productIdAndroid;
                }
            }
        }

        /// <summary>
        /// Set true by either OnInitialized or OnInitializeFailed, so IsReady means initialization
        /// has finished, not that it succeeded; IsInitialized tells the two apart.
        /// </summary>
        private bool m_Ready = false;

        private int _verificationStrenght;
        private  Purchaser.ProductInfo[] _productsInfo;
        /// <summary>
        /// Non-null from the first Initialize call onward, which makes later Initialize calls
        /// return early; CheckSubscriptionValidity and AppleReceipt also test it.
        /// </summary>
        ConfigurationBuilder m_builder;

        IStoreController m_StoreController;          // The Unity Purchasing system.
        IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

        /// <summary>
        /// Introductory-price JSON keyed by store-specific product id, fetched in OnInitialized;
        /// CheckIsSubscriptionValid checks it for null and for a missing key before reading it.
        /// </summary>
        private Dictionary<string, string> m_introductory_info_dict;

        /// <summary>
        /// True while a restore is under way: RestorePurchases sets it and BuyProduct clears it.
        /// CompletePurchase reads it to choose between the restored and purchased events and to
        /// suppress failure events during a restore.
        /// </summary>
        private bool _restoring = false;

        /// <summary>
        /// These events are static, so listeners can subscribe before Instance exists; each is
        /// raised only when it has at least one subscriber.
        /// </summary>
        public static event Action OnPurchaserInitialized;
        public static event Action OnRestoringFinished;
        public static event Action<Product> OnProductPurchased;
        public static event Action<Product> OnProductRestored;
        public static event Action<Product> OnProductPurchaseFailed;
        public static event System.Action<SubscriptionInfo> OnSubscriptionUpdated;

        private static void LogString(string x)
        {
        }

        /// <summary>
        /// True only after OnInitialized has stored both the controller and the extension provider;
        /// the price, buy and restore methods check this before touching either.
        /// </summary>
        public bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        public bool IsReady() {
            return m_Ready;
        }

        /// <summary>
        /// Registers each entry under its productId and productType, then hands this listener to
        /// UnityPurchasing; the result arrives asynchronously through OnInitialized or
        /// OnInitializeFailed. verificationStrenght defaults to 0. A null array throws at
        /// productsInfo.Length, before m_builder is assigned.
        /// </summary>
        public void Initialize(Purchaser.ProductInfo[] productsInfo, int verificationStrenght = 0) {
            if (m_builder != null) {
                return;
            }

            LogString ("Purchaser: Initialize: " + productsInfo.Length);

            _verificationStrenght = verificationStrenght;
            _productsInfo = productsInfo;

            // Assigned before the loop and the UnityPurchasing call, so a second call made while
            // initialization is still pending also returns early.
            m_builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            for (int i = 0; i < _productsInfo.Length; i++) {
                m_builder.AddProduct(_productsInfo[i].productId, _productsInfo[i].productType);
            }

            UnityPurchasing.Initialize(this, m_builder);
        }


        /// <summary>
        /// ind indexes the array passed to Initialize; calling this before Initialize, or with an
        /// index outside that array, throws.
        /// </summary>
        public string ProductHeaderKey(int ind) {
            return _productsInfo[ind].headerKey;
        }

        public string ProductDescriptionKey(int ind) {
            return _productsInfo[ind].descriptionKey;
        }

        /// <summary>
        /// Returns the store's localized price, narrowed from decimal to float. It returns 0 both
        /// when the store is not initialized and when the id is unknown, so 0 alone does not tell a
        /// failed lookup from a zero price.
        /// </summary>
        public float ProductCostValue(string productId)
        {
            if (!IsInitialized())
            {
                LogString("ProductCost FAIL. Purchaser is not initialized.");
                return 0;
            }

            Product product = m_StoreController.products.WithID(productId);
            if (product != null)
            {
                return (float)product.metadata.localizedPrice;
            }
            return 0f;
        }

        /// <summary>
        /// Uses the same lookup as ProductCostValue but yields the ISO currency code, or null on
        /// either kind of failure.
        /// </summary>
        public string ProductCurrency(string productId)
        {
            if (!IsInitialized())
            {
                LogString("ProductCost FAIL. Purchaser is not initialized.");
                return null;
            }

            Product product = m_StoreController.products.WithID(productId);
            if (product != null)
            {
                return product.metadata.isoCurrencyCode;
            }
            return null;
        }

        /// <summary>
        /// Returns the store-formatted price text, or null when the store is not initialized or the
        /// id is not found.
        /// </summary>
        public string ProductCost(string productId)
        {
            if (!IsInitialized())
            {
                LogString("ProductCost FAIL. Purchaser is not initialized.");
                return null;
            }

            Product product = m_StoreController.products.WithID(productId);
            if (product != null)
            {
                return product.metadata.localizedPriceString;
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the purchase was started, not when it succeeded. The outcome
        /// arrives later through ProcessPurchase or OnPurchaseFailed and is then raised as
        /// OnProductPurchased or OnProductPurchaseFailed.
        /// </summary>
        public bool BuyProduct(string productId)
        {
            if (!IsInitialized())
            {
                LogString("BuyProduct FAIL. Purchaser is not initialized.");
                return false;
            }

            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                LogString(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Cleared here so that a purchase made after an earlier restore is reported as a
                // purchase, not as a restore.
                _restoring = false;
                m_StoreController.InitiatePurchase(product);

                return true;
            }
            else
            {
                LogString("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");

                return false;
            }
        }

        public bool RestoreSupported()
        {
			return false;
        }

        /// <summary>
        /// Works only on iPhone and macOS players; elsewhere it returns false without touching
        /// _restoring. Restored transactions come back through ProcessPurchase, which reports them
        /// through OnProductRestored while _restoring is true.
        /// </summary>
        public bool RestorePurchases()
        {
            if (!IsInitialized())
            {
                LogString("RestorePurchases FAIL. Purchaser is not initialized.");
                return false;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                LogString("RestorePurchases started ...");
                _restoring = true;
                IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // The callback runs once the Apple restore completes. OnRestoringFinished is
                // raised whatever the result, and _restoring stays true until the next BuyProduct.
                apple.RestoreTransactions((result) => {
                    LogString("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                    if (OnRestoringFinished != null) OnRestoringFinished();
                });
                return true;
            }
            else
            {
                LogString("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
                return false;
            }
        }

        // IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            LogString("OnInitialized: PASS");
            m_Ready = true;
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;

            // Kept for CheckIsSubscriptionValid, which passes the entry for each subscription to
            // SubscriptionManager.
            m_introductory_info_dict = extensions.GetExtension<IAppleExtensions>().GetIntroductoryPriceDictionary();

            foreach (var product in m_StoreController.products.all) {
                LogString(System.String.Join(" - ", new string[]{product.definition.id, product.metadata.isoCurrencyCode, product.metadata.localizedPrice.ToString(), product.metadata.localizedPriceString, product.transactionID}));
            }

            if (OnPurchaserInitialized != null) OnPurchaserInitialized();
            // Invoke runs CheckSubscriptionValidity by name on this MonoBehaviour about 0.1
            // seconds later, so OnSubscriptionUpdated always follows the OnPurchaserInitialized
            // listeners raised just above.
            Invoke("CheckSubscriptionValidity", 0.1f);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            LogString("OnInitializeFailed InitializationFailureReason:" + error);
            // Marks the object ready even though IsInitialized stays false, so callers waiting on
            // IsReady can stop waiting; OnPurchaserInitialized is not raised on this path.
            m_Ready = true;
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    LogString("Is your App correctly uploaded on the relevant publisher console?");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    LogString("Billing disabled!");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    LogString("No products available for purchase!");
                    break;
            }
        }

        /// <summary>
        /// Unity IAP calls this for each new or restored transaction. Subscriptions are checked
        /// first, so OnSubscriptionUpdated fires before the purchase or restore event. Returning
        /// Complete tells Unity IAP that the transaction needs no further processing.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            LogString(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            var product = args.purchasedProduct;

            // Subscription check.
            if (product.definition.type == UnityEngine.Purchasing.ProductType.Subscription) {
                // Non-null only for an active subscription whose product id matches this product;
                // otherwise no subscription event is sent for this purchase.
                SubscriptionInfo subscriptionInfo = CheckIsSubscriptionValid(product);
                if (subscriptionInfo != null && OnSubscriptionUpdated != null) {
                    OnSubscriptionUpdated(subscriptionInfo);
                }
            }

            CompletePurchase(product, true);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            LogString(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));
            // Routes the failure through CompletePurchase, which raises OnProductPurchaseFailed
            // only when no restore is in progress.
            CompletePurchase(product, false);
        }


        Purchaser.ProductInfo ProductInfoById(string productId) {
            foreach (Purchaser.ProductInfo info in _productsInfo) {
                if (info.productId.Equals(productId)) {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps each outcome to at most one event: success while restoring gives OnProductRestored,
        /// any other success gives OnProductPurchased, and a failure outside a restore gives
        /// OnProductPurchaseFailed. A failure during a restore raises nothing.
        /// </summary>
        void CompletePurchase(Product product, bool successful) {

            if (successful) {

                if (_restoring) {
                    if (OnProductRestored != null) OnProductRestored(product);
                }
                else {
                    if (OnProductPurchased != null) OnProductPurchased(product);
                }
            }
            else {
                if (!_restoring)
                   if (OnProductPurchaseFailed != null) OnProductPurchaseFailed(product);
            }
        }

        void VerifyServerError(Product product) {
            LogString("VerifyServerError: " + product.definition.id);

            CompletePurchase(product, false);
        }

        void VerifyFail(Product product) {
            LogString("VerifyFail: " + product.definition.id);

            CompletePurchase(product, false);

            m_StoreController.ConfirmPendingPurchase(product);
        }

        /// <summary>
        /// Scans all store products, comparing definition.id. It needs OnInitialized to have run
        /// first, because it reads m_StoreController without the IsInitialized check.
        /// </summary>
        public Product ProductWithId(string productId)
        {
            foreach (var product in m_StoreController.products.all)
            {
                if (product.definition.id.Equals(productId))
                {
                    return product;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the App Store receipt through the builder's Apple configuration and maps null to
        /// an empty string; it also returns an empty string when Initialize has not been called.
        /// </summary>
        public string AppleReceipt() {
            if (m_builder != null) {
                var apple = m_builder.Configure<IAppleConfiguration>();
                return apple.appReceipt == null ? "" : apple.appReceipt;
            }
            return "";
        }

        /// <summary>
        /// Reports at most one active subscription. The first product for which
        /// CheckIsSubscriptionValid returns non-null is sent to OnSubscriptionUpdated and the scan
        /// stops; if no product qualifies, null is sent, so listeners learn that no subscription is
        /// active.
        /// </summary>
        public void CheckSubscriptionValidity() {
            LogString("SUB: Checking subscription validity");
            if (m_builder == null) {
                LogString("SUB: ConfigurationBuilder = null");
                return;
            }
            foreach (Product product in m_StoreController.products.all) {
                SubscriptionInfo info = CheckIsSubscriptionValid(product);
                if (info != null) {
                    if (OnSubscriptionUpdated != null) {
                        OnSubscriptionUpdated(info);
                    }
                    return;
                }
            }
            if (OnSubscriptionUpdated != null) {
                OnSubscriptionUpdated(null);
            }
        }
        /// <summary>
        ///  How to check if an introductory pricing period is available for the subscription for users: https://docs.unity3d.com/Manual/UnityIAPAppleIntroductoryOffers.html
        ///  How to check if a purchased subscription is currently in the introductory pricing period: https://docs.unity3d.com/Manual/UnityIAPAppleIntroductoryOffers.html (see the "Check if a purchased subscription is in its introductory pricing period" heading on the page)
        /// </summary>
        private SubscriptionInfo CheckIsSubscriptionValid(Product product) {
            LogString("===============================================================================================");

            LogString("SUB: check product: " + product.definition.id + ", type: " + product.definition.type);

            // Three filters run in order: a product that is not a subscription, a missing receipt,
            // and a receipt SubscriptionManager cannot read. Each returns null before any
            // SubscriptionManager is built.
            if (product.definition.type != ProductType.Subscription) {
                LogString("SUB: the product is not a subscription product");
                return null;
            }
            LogString("SUB: product receipt: " + product.receipt);
            if (product.receipt == null) {
                LogString("SUB: the product should have a valid receipt");
                return null;
            }

            // a receipt is provided to the SubscriptionManager constructor for the management of google products or Apple products that use the 1.19 or later SDK.
            if (!CheckIfProductIsAvailableForSubscriptionManager(product.receipt))
            {
                Debug.Log("SUB: this product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class.");
                return null;
            }

            var introductory_info_dict = m_introductory_info_dict;
            // The introductory JSON is looked up by storeSpecificId, not definition.id, and is
            // null when the dictionary or the key is missing; SubscriptionManager receives that
            // null as it is.
            string intro_json = (introductory_info_dict == null || !introductory_info_dict.ContainsKey(product.definition.storeSpecificId)) ? null : introductory_info_dict[product.definition.storeSpecificId];
            SubscriptionManager p = new SubscriptionManager(product, intro_json);
            SubscriptionInfo info = p.getSubscriptionInfo();

            LogString("SUB:                     product id is: " + info.getProductId());
            LogString("SUB:                  purchase date is: " + info.getPurchaseDate());
            LogString("SUB: subscription next billing date is: " + info.getExpireDate());
            LogString("SUB:                     is subscribed: " + info.isSubscribed());
            LogString("SUB:                        is expired: " + info.isExpired());
            LogString("SUB:                      is cancelled: " + info.isCancelled());
            LogString("SUB:   product is in free trial peroid: " + info.isFreeTrial());
            LogString("SUB:          product is auto renewing: " + info.isAutoRenewing());
            // Returns info only when isSubscribed is Result.True and the reported product id
            // equals definition.id; Result.False, Result.Unsupported or a different id give null.
            return (info.isSubscribed() == Result.True && info.getProductId().Equals(product.definition.id)) ? info : null;
        }

        /// <summary>
        /// Decodes the unified receipt JSON, which must contain both Store and Payload. Google Play
        /// receipts must nest json, then developerPayload, then both is_free_trial and
        /// has_introductory_price_trial. App Store, Amazon and Mac App Store receipts pass as soon
        /// as Payload is non-null, and any other store fails.
        /// </summary>
        private bool CheckIfProductIsAvailableForSubscriptionManager(string receipt) {
            var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
            if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload")) {
                LogString("The product receipt does not contain enough information");
                return false;
            }
            var store = (string)receipt_wrapper["Store"];
            var payload = (string)receipt_wrapper["Payload"];

            if (payload != null) {
   switch (store) {
                    case GooglePlay.Name: {
                            // Three levels of JSON strings are decoded in turn: Payload, its json
                            // field, and that object's developerPayload. A missing level or key
                            // returns false.
                            var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                            if (!payload_wrapper.ContainsKey("json")) {
                                LogString("The product receipt does not contain enough information, the 'json' field is missing");
                                return false;
                            }

                            var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                            if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload")) {
                                LogString("The product receipt does not contain enough information, the 'developerPayload' field is missing");
                                return false;
                            }
                            var developerPayloadJSON = (string)original_json_payload_wrapper["developerPayload"];
                            var developerPayload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(developerPayloadJSON);
                            if (developerPayload_wrapper == null || !developerPayload_wrapper.ContainsKey("is_free_trial") || !developerPayload_wrapper.ContainsKey("has_introductory_price_trial")) {
                                LogString("The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                                return false;
                            }
                            return true;
                        }
                    case AppleAppStore.Name:
                    case AmazonApps.Name:
                    case MacAppStore.Name: {
                            return true;
                        }
                    default: {
                            return false;
                        }
                }
            }
            else {
                LogString("The product receipt does not contain enough information, payload is null");
                return false;
            }
        }

        /// <summary>
        /// Splits a Google Play receipt into its purchase data and signature with JsonUtility; the
        /// outer receipt's payload is itself a JSON string that holds json and signature.
        /// </summary>
        public class GooglePurchaseData
        {
            public string purchaseData;
            public string dataSignature;

            [Serializable]
            struct GooglePurchaseReceipt
            {
                public string payload;
            }

            [Serializable]
            struct GooglePurchasePayload
            {
                public string json;
                public string signature;
            }

            public GooglePurchaseData(string receipt)
            {
                // Any parse exception leaves both fields empty, which GetVerifierReceiptData then
                // turns into an empty result.
                try {
                    GooglePurchaseReceipt gpr = JsonUtility.FromJson<GooglePurchaseReceipt>(receipt);
                    GooglePurchasePayload gpp = JsonUtility.FromJson<GooglePurchasePayload>(gpr.payload);

                    purchaseData = gpp.json;
                    dataSignature = gpp.signature;

                    Log.White("PayLoad!!!: " + gpp);
                }
                catch {
                    Log.White("Could not parse receipt: " + receipt);
                    purchaseData = string.Empty;
                    dataSignature = string.Empty;
                }
            }

            public string GetVerifierReceiptData()
            {
                if (string.IsNullOrEmpty(purchaseData) || string.IsNullOrEmpty(dataSignature))
                    return string.Empty;

                // purchaseData is embedded unquoted because it already holds JSON, while the
                // signature is quoted. For example, purchaseData {"a":1} and signature S yield {
                // "data":{"a":1}, "signature":"S"}.
                return "{ \"data\":" + purchaseData + ", \"signature\":\"" + dataSignature + "\"}";
            }
        }
    }
}
