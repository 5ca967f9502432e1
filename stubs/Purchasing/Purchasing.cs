// Stand-in for Unity IAP (UnityEngine.Purchasing), as CStoreManager.cs uses it: the builder and
// its product list, UnityPurchasing.Initialize, the store controller and the Apple extension.
// There is no store here: products initialise, and every purchase fails as unpaid
// (OnPurchaseFailed with UserCancelled) on the next frame, unless a test has called
// StandInStore.SucceedNextPurchaseForTest() (nothing in the game or the Player calls it).
using System;
using System.Collections;
using System.Collections.Generic;
using StandInServices;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity IAP's calls are answered here without any store: Initialize wraps the builder's
    /// definitions in one StandInStore, which is both the controller and the extension provider,
    /// and its initialisation, purchases and restores all reply through MainThreadQueue.Post, so a
    /// listener hears back later and never inside the call that started it.
    /// </summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AmazonApps
    {
        public const string Name = "AmazonApps";
    }

    /// <summary>
    /// A product's ids in each store, filled by a collection initializer {id, store}.
    /// </summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                _byStore[store] = id;
            }
        }

        internal string For(string store)
        {
            string id;
            return _byStore.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _byStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // Every product is ready to buy, whereas Unity IAP sets this from what the store
            // reports when it initialises.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }

        public bool availableToPurchase { get; internal set; }

        public string transactionID { get; internal set; }

        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> _all = new List<Product>();

        internal void Add(Product product)
        {
            _all.Add(product);
        }

        internal int Count
        {
            get { return _all.Count; }
        }

        /// <summary>
        /// The product with this id (or store-specific id), or null.
        /// </summary>
        public Product WithID(string id)
        {
            foreach (Product product in _all)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            foreach (Product product in _all)
            {
                if (product.definition.storeSpecificId == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);

        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(Product product, string payload);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);

        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IStoreConfiguration
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule _instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return _instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        private readonly StandInGooglePlayConfiguration _googlePlay = new StandInGooglePlayConfiguration();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// Both module arguments are ignored, whereas Unity IAP takes its stores and their
        /// configurations from the module given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Adds a product; on this (Android) player its store id is the Google Play one when
        /// given.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs == null ? null : storeIDs.For(GooglePlay.Name);
            Products.RemoveAll(p => p.id == id);
            Products.Add(new ProductDefinition(id, storeId ?? id));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            if (_googlePlay is T)
            {
                return (T)(object)_googlePlay;
            }
            throw new ArgumentException("The stand-in store has no configuration " + typeof(T).Name);
        }

        private sealed class StandInGooglePlayConfiguration : IGooglePlayConfiguration
        {
            /// <summary>
            /// The key is ignored here, unlike Unity IAP, which hands it to its Google Play store.
            /// </summary>
            public void SetPublicKey(string key)
            {
            }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Makes the builder's products ready and tells the listener on the next frame
        /// (NoProductsAvailable when the builder holds none).
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.Products);
            MainThreadQueue.Post(() =>
            {
                if (store.products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    listener.OnInitialized(store, store);
                }
            });
        }
    }

    /// <summary>
    /// The store of this player: a controller and extension provider with no payment service.
    /// </summary>
    public sealed class StandInStore : IStoreController, IExtensionProvider
    {
        private static bool _succeedNext;
        private static int _transactions;

        private readonly IStoreListener _listener;
        private readonly ProductCollection _products = new ProductCollection();
        private readonly AppleExtensions _apple = new AppleExtensions();

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            _listener = listener;
            foreach (ProductDefinition definition in definitions)
            {
                _products.Add(new Product(definition));
            }
        }

        /// <summary>
        /// For tests only: the next purchase succeeds (ProcessPurchase with a receipt) instead of
        /// failing. Nothing in the game or the Player calls this.
        /// </summary>
        public static void SucceedNextPurchaseForTest()
        {
            _succeedNext = true;
        }

        public ProductCollection products
        {
            get { return _products; }
        }

        public void InitiatePurchase(Product product)
        {
            InitiatePurchase(product, null);
        }

        public void InitiatePurchase(Product product, string payload)
        {
            bool succeed = _succeedNext;
            _succeedNext = false;
            MainThreadQueue.Post(() =>
            {
                if (product == null || !product.availableToPurchase)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (succeed)
                {
                    _transactions++;
                    string transactionId = "STANDIN." + DateTime.UtcNow.Ticks + "." + _transactions;
                    product.transactionID = transactionId;
                    product.receipt = Receipt(product, transactionId, payload);
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            });
        }

        /// <summary>
        /// A receipt in Unity IAP's shape: {"Store", "TransactionID", "Payload"}, the payload
        /// holding the purchase data (json) and an empty signature.
        /// </summary>
        private static string Receipt(Product product, string transactionId, string payload)
        {
            Dictionary<string, object> purchase = new Dictionary<string, object>();
            purchase["orderId"] = transactionId;
            purchase["productId"] = product.definition.storeSpecificId;
            purchase["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // 0 is Google Play's purchased state.
            purchase["purchaseState"] = 0L;
            purchase["developerPayload"] = payload ?? string.Empty;
            purchase["purchaseToken"] = "standin-" + transactionId;
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["json"] = MiniJSON.Json.Serialize(purchase);
            // The signature is empty, whereas a Google Play receipt carries the store's signature
            // of the json.
            data["signature"] = string.Empty;
            Dictionary<string, object> receipt = new Dictionary<string, object>();
            receipt["Store"] = GooglePlay.Name;
            receipt["TransactionID"] = transactionId;
            receipt["Payload"] = MiniJSON.Json.Serialize(data);
            return MiniJSON.Json.Serialize(receipt);
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (_apple is T)
            {
                return (T)(object)_apple;
            }
            return default(T);
        }

        private sealed class AppleExtensions : IAppleExtensions
        {
            public void RestoreTransactions(Action<bool> callback)
            {
                // No transactions are restored, and the callback always gets false, whereas Unity
                // IAP answers after asking the App Store.
                MainThreadQueue.Post(() =>
                {
                    if (callback != null)
                    {
                        callback(false);
                    }
                });
            }

            /// <summary>
            /// The callback is dropped, so deferred (Ask to Buy) purchases are never reported,
            /// whereas Unity IAP calls it for each of them.
            /// </summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
            }
        }
    }
}
