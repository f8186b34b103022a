// Stand-in for Unity IAP (UnityEngine.Purchasing and its receipt validation): no store is reached.
// The store answers unpaid: a purchase is declined unless a test has called PayNextPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined, UserCancelled }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
        public string receipt;
    }

    public class ProductCollection
    {
        internal List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
        public PurchaseEventArgs(Product product) => purchasedProduct = product;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.all.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.products);
            // OnInitialized is called at once, inside Initialize. Unity's store answers later,
            // after Initialize has returned.
            listener.OnInitialized(store, store);
        }
    }

    class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static bool paysNext;
        static string nextReceipt;
        readonly IStoreListener listener;

        public ProductCollection products { get; }

        public StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        // Only a test calls this: the next purchase is paid, with the given receipt if there is one.
        internal static void PayNextPurchase(string receipt = null)
        {
            paysNext = true;
            nextReceipt = receipt;
        }

        public void InitiatePurchase(Product product)
        {
            if (!paysNext)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            paysNext = false;
            product.receipt = nextReceipt ?? JsonSerializer.Serialize(new Security.Receipt
            {
                productID = product.definition.id,
                transactionID = Guid.NewGuid().ToString(),
                purchaseDate = DateTime.Now
            });
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() => (T)(object)this;

        // Nothing was bought before on this device, so nothing is restored.
        public void RestoreTransactions(Action<bool> callback) => callback(true);
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    class Receipt : IPurchaseReceipt
    {
        public string productID { get; set; }
        public DateTime purchaseDate { get; set; }
        public string transactionID { get; set; }
    }

    public class IAPSecurityException : Exception { }

    // Reads back a receipt that the stand-in store wrote; any other receipt is refused.
    public class CrossPlatformValidator
    {
        /// <summary>
        /// The keys and the app identifier are ignored here. Unity's validator uses them to check
        /// each receipt's signature and app.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string receipt)
        {
            try
            {
                Receipt read = JsonSerializer.Deserialize<Receipt>(receipt);
                if (read?.productID == null || read.transactionID == null) throw new IAPSecurityException();
                return new IPurchaseReceipt[] { read };
            }
            catch (Exception e) when (e is JsonException || e is ArgumentNullException)
            {
                throw new IAPSecurityException();
            }
        }
    }

    // The store's keys are not here: both tangles are empty.
    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }
}
