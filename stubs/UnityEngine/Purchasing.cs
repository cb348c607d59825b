// Stand-in for the app store (a billing service, not on these machines) behind UnityEngine.Purchasing.
// It answers unpaid: initialisation lists the configured products, and every purchase fails, with a
// reason other than UserCancelled. Only a test's own call to ApproveNextPurchaseForTest makes the next
// purchase succeed. As a remote service does, it answers after the call has returned: at the end of
// the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }
        public string id { get; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Always empty here; Unity fills it with the store's localized price.
        /// </summary>
        public string localizedPriceString { get; } = "";
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
    }

    public class ProductCollection
    {
        internal readonly Dictionary<string, Product> _Products = new Dictionary<string, Product>();

        public Product WithID(string id) => _Products.TryGetValue(id, out Product product) ? product : null;
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public interface IPurchasingModule { }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> _ProductIds = new List<string>();

        /// <summary>
        /// The modules are ignored and every builder starts empty.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _ProductIds.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            foreach (string id in builder._ProductIds)
                store.products._Products[id] = new Product(new ProductDefinition(id));
            // Initialization here always succeeds and OnInitializeFailed is never called; with
            // Unity the store can report a failure, such as when purchasing is unavailable.
            Store.Answer(() => listener.OnInitialized(store, store));
        }
    }

    public class Store : IStoreController, IExtensionProvider
    {
        static bool _ApproveNext;
        static readonly List<Action> _Answers = new List<Action>();
        readonly IStoreListener _Listener;

        internal Store(IStoreListener listener) { _Listener = listener; }

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            bool approve = _ApproveNext && product != null;
            _ApproveNext = false;
            // The returned PurchaseProcessingResult is dropped, so Pending changes nothing here;
            // Unity keeps a pending purchase open until it is confirmed.
            if (approve) Answer(() => _Listener.ProcessPurchase(new PurchaseEventArgs(product)));
            else Answer(() => _Listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PurchasingUnavailable));
        }

        internal static void Answer(Action answer) { _Answers.Add(answer); }

        internal static void EndFrame()
        {
            List<Action> due = new List<Action>(_Answers);
            _Answers.Clear();
            foreach (Action answer in due) answer();
        }

        internal static void Reset()
        {
            _Answers.Clear();
            _ApproveNext = false;
        }

        /// <summary>For a test only: the next purchase is approved.</summary>
        public static void ApproveNextPurchaseForTest() { _ApproveNext = true; }
    }
}
