// Stands in for Unity IAP (UnityEngine.Purchasing): a store that lists the products and answers unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }
    public enum FakeStoreUIMode { Default = 0, StandardUser = 1, DeveloperUser = 2 }
    public enum InitializationFailureReason { PurchasingUnavailable = 0, NoProductsAvailable = 1, AppNotKnown = 2 }
    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
    public enum PurchaseFailureReason { PurchasingUnavailable = 0, ExistingPurchasePending = 1, ProductUnavailable = 2, SignatureInvalid = 3, UserCancelled = 4, PaymentDeclined = 5, DuplicateTransaction = 6, Unknown = 7 }

    public interface IExtensionProvider { }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
        public void Add(string id, params object[] stores) { foreach (var s in stores) ids[s.ToString()] = id; }
        internal string For(string store) { string id; return ids.TryGetValue(store, out id) ? id : null; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return ids.GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public bool enabled { get { return true; } }
    }
    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string receipt { get; internal set; }
    }
    public class ProductCollection
    {
        readonly Product[] products;
        internal ProductCollection(Product[] products) { this.products = products; }
        public Product[] all { get { return products; } }
        public HashSet<Product> set { get { return new HashSet<Product>(products); } }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
        public Product WithStoreSpecificID(string id) { return products.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public abstract class AbstractPurchasingModule { }
    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// Both module arguments are ignored, so useFakeStoreUIMode has no effect, unlike Unity
        /// IAP, whose builder takes its stores from the module.
        /// </summary>
        public static ConfigurationBuilder Instance(AbstractPurchasingModule first, params AbstractPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // Only the "GooglePlay" entry becomes the store-specific ID on every platform, while
            // Unity IAP picks the ID of the store in use. With no such entry the product ID is
            // kept.
            products.Add(new ProductDefinition(id, storeIDs == null ? id : storeIDs.For("GooglePlay") ?? id, type));
            return this;
        }
    }

    /// <summary>What the stand-in store answers. Unpaid by default: every purchase fails with PaymentDeclined.
    /// Only a test's own call may change that.</summary>
    public static class StoreStandIn
    {
        /// <summary>When set, initialization fails with this reason.</summary>
        public static InitializationFailureReason? InitializationFailure;
        /// <summary>The reason every purchase fails with while purchases are not approved.</summary>
        public static PurchaseFailureReason FailureReason = PurchaseFailureReason.PaymentDeclined;
        /// <summary>False (the default): no purchase goes through. A test may set it to make purchases pass.</summary>
        public static bool ApprovePurchases;
        /// <summary>Back to the unpaid defaults.</summary>
        public static void Reset() { InitializationFailure = null; FailureReason = PurchaseFailureReason.PaymentDeclined; ApprovePurchases = false; }
    }

    class StandInStore : IStoreController, IExtensionProvider
    {
        readonly IStoreListener listener;
        readonly ProductCollection collection;
        int transactions;
        public StandInStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            // Every product gets blank metadata: empty price and description strings, its ID as
            // the title, USD and a price of 0. A real store returns its own localized data.
            collection = new ProductCollection(builder.products.Select(d => new Product(d, new ProductMetadata("", d.id, "", "USD", 0m))).ToArray());
        }
        public ProductCollection products { get { return collection; } }
        public void InitiatePurchase(string productId) { InitiatePurchase(collection.WithID(productId)); }
        public void InitiatePurchase(Product product)
        {
            EngineHost.Post(() =>
            {
                if (product == null) { listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
                if (!StoreStandIn.ApprovePurchases) { listener.OnPurchaseFailed(product, StoreStandIn.FailureReason); return; }
                product.transactionID = "standin." + (++transactions);
                var payload = "{\"json\":\"{\\\"orderId\\\":\\\"" + product.transactionID + "\\\",\\\"productId\\\":\\\"" + product.definition.storeSpecificId + "\\\"}\",\"signature\":\"\"}";
                // The receipt names a "StandIn" store and carries an empty signature, so it has
                // the shape of a Unity IAP receipt but no store's signed data.
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + payload.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
                // The Complete or Pending answer is ignored, and ConfirmPendingPurchase below does
                // nothing. Unity IAP instead keeps a purchase answered with Pending open until it
                // is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }
        public void ConfirmPendingPurchase(Product product) { }
        internal void Start()
        {
            if (StoreStandIn.InitializationFailure.HasValue) listener.OnInitializeFailed(StoreStandIn.InitializationFailure.Value);
            else listener.OnInitialized(this, this);
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store answers at the next engine frame, as a real store answers later.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder);
            EngineHost.Post(store.Start);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }
    /// <summary>No store signing key exists here: no receipt passes the local check.</summary>
    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string googleBundleId, string appleBundleId) { }
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) { throw new IAPSecurityException("receipt signature can not be checked"); }
    }
    /// <summary>
    /// Both return an empty array here, where the classes Unity IAP generates for a project hold
    /// key data.
    /// </summary>
    public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
    public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }
}
