// Stand-in for Unity Purchasing (in-app billing); a local store that never charges: purchases fail unless a test calls StandIn.PayNext().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class AmazonApps { public const string Name = "AmazonApps"; }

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
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IPurchasingModule { }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        { localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; internal set; } = true;
        public string transactionID { get; internal set; }
        internal Product(ProductDefinition d, ProductMetadata m) { definition = d; metadata = m; }
    }

    public class ProductCollection
    {
        readonly Product[] list;
        internal ProductCollection(Product[] products) { list = products; }
        public Product[] all { get { return list; } }
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id) ?? list.FirstOrDefault(p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    // Store-specific ids: { "sku", GooglePlay.Name, AppleAppStore.Name }.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
        internal string For(string store, string fallback) { return byStore.TryGetValue(store, out var id) ? id : fallback; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    // The store is Apple's on Apple platforms, Google Play elsewhere.
    public class StandardPurchasingModule : IPurchasingModule
    {
        public string appStore { get { return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer ? AppleAppStore.Name : GooglePlay.Name; } }
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        readonly string store;
        ConfigurationBuilder(IPurchasingModule module) { store = (module as StandardPurchasingModule)?.appStore ?? GooglePlay.Name; }
        /// <summary>
        /// Only the first module is used and rest is ignored, unlike Unity, which takes every
        /// module it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(first); }

        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, storeIDs?.For(store, id) ?? id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Answers on a later frame: OnInitialized with the builder's products (prices from StandIn.Prices by
        // order of addition), or OnInitializeFailed(NoProductsAvailable) when there are none.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var defs = builder.products.ToArray();
            Engine.Later(() =>
            {
                if (defs.Length == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
                // The metadata is made up here: the title is the product id, the description is
                // empty and the currency is USD, where Unity takes these from the store. For
                // example, the third product added gets 9.99, shown as "$9.99", and the seventh
                // and later all reuse 99.99.
                var ps = defs.Select((d, i) =>
                {
                    var price = StandIn.Prices[Math.Min(i, StandIn.Prices.Length - 1)];
                    return new Product(d, new ProductMetadata("$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), d.id, "", "USD", price));
                }).ToArray();
                var store = new Store(listener, new ProductCollection(ps));
                listener.OnInitialized(store, store);
            });
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; }
        public Store(IStoreListener l, ProductCollection p) { listener = l; products = p; }

        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }
        /// <summary>
        /// Always reports success a frame later and restores nothing, whereas Unity replays earlier
        /// purchases through ProcessPurchase.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) { Engine.Later(() => callback?.Invoke(true)); }
        void Answer(Action a, bool ends = false) { Engine.Later(() => { if (ends) StandIn.pending = false; if (!(listener is Object o && o == null)) a(); }); }
        public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }

        // Unpaid (PaymentDeclined) unless StandIn.PayNext() was called before this purchase.
        public void InitiatePurchase(Product product)
        {
            // The pay flag is taken first, so a purchase that fails at once, on an unavailable
            // product or while another is pending, still uses up PayNext.
            var pay = StandIn.TakePay();
            if (product == null || !product.availableToPurchase) { Answer(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable)); return; }
            if (StandIn.pending) { Answer(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending)); return; }
            StandIn.pending = true;
            Answer(() =>
            {
                if (!pay) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                product.transactionID = Guid.NewGuid().ToString("N");
                StandIn.Paid.Add(product.definition.id);
                // The PurchaseProcessingResult that comes back is ignored, so Pending changes
                // nothing here; Unity keeps such a purchase open until the app confirms it.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }, true);
        }
    }

    public static class StandIn
    {
        public static readonly decimal[] Prices = { 0.99m, 4.99m, 9.99m, 19.99m, 49.99m, 99.99m };
        public static readonly List<string> Paid = new List<string>();
        static bool payNext;
        internal static bool pending;

        static StandIn() { Engine.Resetting += Reset; }

        public static void Reset() { payNext = false; pending = false; Paid.Clear(); }
        public static void PayNext() { payNext = true; }
        internal static bool TakePay() { var p = payNext; payNext = false; return p; }
    }
}
