// Stand-in for the app store (a billing service, not on these machines) behind UnityEngine.Purchasing.
// It answers unpaid: every purchase fails, with a reason other than UserCancelled. Only a test's own
// call to ApproveNextPurchaseForTest makes the next purchase succeed. As a remote service does, it
// answers after the call has returned: at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }
        public string id { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
        public string localizedTitle { get; internal set; } = "";
    }

    public class Product
    {
        internal Product(string id) { definition = new ProductDefinition(id); }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
    }

    public static class Store
    {
        static bool _ApproveNext;
        static readonly List<Action> _Answers = new List<Action>();

        public static Product WithID(string productId) => new Product(productId);

        public static void InitiatePurchase(Product product, Action<Product> onComplete, Action<Product, PurchaseFailureReason> onFail)
        {
            bool approve = _ApproveNext;
            _ApproveNext = false;
            if (approve) _Answers.Add(() => onComplete(product));
            else _Answers.Add(() => onFail(product, PurchaseFailureReason.PurchasingUnavailable));
        }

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
