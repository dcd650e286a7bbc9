// Stand-in for Unity IAP (UnityEngine.Purchasing), the store billing. It answers unpaid: it
// initialises with the products added, no price and no receipt; a purchase is declined and a
// restore finds nothing. Only a test can mark a product paid (UnityPurchasing.MarkPaidForTest);
// a paid product has a receipt, is bought and is handed on by a restore.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        UserCancelled
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public static class MacAppStore
    {
        public const string Name = "MacAppStore";
    }

    // Store-specific product ids: { id, store }.
    public class IDs : IEnumerable
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            byStore[store] = id;
        }

        public IEnumerator GetEnumerator()
        {
            return byStore.GetEnumerator();
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> productIds = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type and the store-specific ids are dropped and only the product id is kept,
        /// while Unity IAP keeps both for the store it runs on.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            productIds.Add(id);
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString
        {
            get { return ""; }
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public ProductMetadata metadata { get; } = new ProductMetadata();

        public bool hasReceipt
        {
            get { return UnityPurchasing.IsPaid(definition.id); }
        }

        public string receipt
        {
            // The receipt is a short plain string, not the JSON receipt that Unity IAP hands out.
            get { return hasReceipt ? "paid: " + definition.id : null; }
        }

        internal Product(string id)
        {
            definition.id = id;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public static class UnityPurchasing
    {
        static readonly HashSet<string> paid = new HashSet<string>();

        static UnityPurchasing()
        {
            Player.OnReset += paid.Clear;
        }

        // Initialising always succeeds, at once.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder.productIds.Select(id => new Product(id)).ToArray());
            listener.OnInitialized(store, store);
        }

        // Test side: the product counts as bought from now on (until the next fresh start).
        public static void MarkPaidForTest(string productId)
        {
            paid.Add(productId);
        }

        internal static bool IsPaid(string productId)
        {
            return paid.Contains(productId);
        }

        // The store, with its Apple extensions.
        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            public ProductCollection products { get; } = new ProductCollection();

            public Store(IStoreListener listener, Product[] all)
            {
                this.listener = listener;
                products.all = all;
            }

            public void InitiatePurchase(string productId)
            {
                Product product = products.all.FirstOrDefault(p => p.definition.id == productId) ?? new Product(productId);
                if (product.hasReceipt)
                {
                    Debug.Log("UnityPurchasing: " + productId + " bought");
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Debug.Log("UnityPurchasing: " + productId + " declined, nothing is paid here");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            public T GetExtension<T>()
            {
                return this is T extension ? extension : default(T);
            }

            // Each paid product goes to the listener, as a store restores, before the callback.
            public void RestoreTransactions(Action<bool> callback)
            {
                Product[] owned = products.all.Where(p => p.hasReceipt).ToArray();
                Debug.Log("UnityPurchasing: restore found " + owned.Length + " paid product(s)");
                foreach (Product product in owned)
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                callback(true);
            }

            /// <summary>
            /// The callback is dropped and never called, whereas Unity IAP calls it for each Apple
            /// purchase that is deferred for approval.
            /// </summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public string transactionID { get; }
        public int purchaseState { get; }
        public string purchaseToken { get; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public string transactionID { get; }
        public string originalTransactionIdentifier { get; }
        public DateTime cancellationDate { get; }
        public int quantity { get; }
    }

    // No keys are held, so nothing is ever validated.
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            // The receipt is not read and nothing is thrown: every call gives an empty array,
            // where Unity IAP parses the receipt and throws IAPSecurityException when it is not
            // valid.
            return new IPurchaseReceipt[0];
        }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
