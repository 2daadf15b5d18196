// Stand-in for Unity IAP (UnityEngine.Purchasing), the app store: products initialize as in Unity's fake store, every purchase fails as unpaid
// unless a test's own call (StoreTestHooks.ApproveNextPurchase) approves one; a paid purchase stays pending (processed again when the store
// next initializes) until ConfirmPendingPurchase finishes it. Pending purchases are kept in process memory only, never in a file:
// an app restarted inside the same process finds them, and nothing on disk can make one.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { ExistingPurchasePending, ProductUnavailable, PaymentDeclined }
    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IPurchasingModule { }
    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public sealed class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public sealed class ProductDefinition
    {
        public ProductDefinition(string id) { this.id = id; }
        public string id { get; private set; }
    }

    public sealed class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public sealed class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata
            {
                localizedPriceString = "$0.01",
            };
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public sealed class ProductCollection
    {
        private readonly List<Product> m_Products;
        internal ProductCollection(List<Product> products) { m_Products = products; }
        public Product[] all { get { return m_Products.ToArray(); } }
        public Product WithID(string id) { return m_Products.Find(p => p.definition.id == id); }
    }

    public sealed class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (m_Products.Find(p => p.id == id) == null) m_Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store answers on the next frame: OnInitialized with the products asked for, then ProcessPurchase for each purchase
        /// left pending earlier in this process; or OnInitializeFailed if there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.m_Products);
            Host.s_MainThread.Enqueue(() =>
            {
                if (builder.m_Products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else
                {
                    listener.OnInitialized(store, store);
                    foreach (Product product in store.m_Pending.ToArray()) store.Process(product);
                }
            });
        }
    }

    /// <summary>What a test may do that a user does on the phone: pay for one purchase.</summary>
    public static class StoreTestHooks
    {
        /// <summary>The next purchase of that product (any product if null) is paid: ProcessPurchase gets it with a receipt.</summary>
        public static void ApproveNextPurchase(string productId = null) { Store.s_Approvals.Add(productId); }
    }

    internal sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static readonly List<string> s_Approvals = new List<string>();
        private readonly IStoreListener m_Listener;
        private readonly ProductCollection m_Products;
        internal readonly List<Product> m_Pending = new List<Product>();

        /// <summary>The phone's store account (by data folder): product id, transaction id and receipt of each purchase paid and not yet
        /// confirmed. Process-wide data, so every load of this assembly in the process (an app booted again) shares it.</summary>
        private static List<string[]> Account
        {
            get
            {
                string key = "UnityEngine.Purchasing.Pending:" + Application.persistentDataPath;
                var account = (List<string[]>)AppDomain.CurrentDomain.GetData(key);
                if (account == null) AppDomain.CurrentDomain.SetData(key, account = new List<string[]>());
                return account;
            }
        }

        internal static void Reset()
        {
            s_Approvals.Clear();
        }

        internal Store(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_Listener = listener;
            m_Products = new ProductCollection(definitions.ConvertAll(d => new Product(d)));
            foreach (string[] p in Account)
            {
                Product product = m_Products.WithID(p[0]);
                if (product == null) continue;
                product.transactionID = p[1];
                product.receipt = p[2];
                m_Pending.Add(product);
            }
        }

        public ProductCollection products { get { return m_Products; } }

        public void InitiatePurchase(Product product)
        {
            PurchaseFailureReason reason = PurchaseFailureReason.PaymentDeclined;
            int approval = product == null ? -1 : s_Approvals.FindIndex(id => id == null || id == product.definition.id);
            if (product == null || m_Products.WithID(product.definition.id) != product) reason = PurchaseFailureReason.ProductUnavailable;
            else if (m_Pending.Contains(product)) reason = PurchaseFailureReason.ExistingPurchasePending;
            else if (approval >= 0)
            {
                s_Approvals.RemoveAt(approval);
                Pay(product);
                m_Pending.Add(product);
                Account.Add(new[] { product.definition.id, product.transactionID, product.receipt });
                Host.s_MainThread.Enqueue(() => Process(product));
                return;
            }
            Host.s_MainThread.Enqueue(() => m_Listener.OnPurchaseFailed(product, reason));
        }

        /// <summary>Gives the product a new (unique) transaction and a receipt in Unity IAP's unified form with a Google Play payload.</summary>
        private static void Pay(Product product)
        {
            product.transactionID = "GPA." + Guid.NewGuid().ToString("D").ToUpperInvariant();
            var purchase = new JObject
            {
                ["orderId"] = product.transactionID,
                ["packageName"] = Application.identifier,
                ["productId"] = product.definition.id,
                ["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["purchaseState"] = 0,
                ["purchaseToken"] = "token." + product.transactionID,
            };
            var payload = new JObject { ["json"] = purchase.ToString(Newtonsoft.Json.Formatting.None), ["signature"] = "" };
            product.receipt = new JObject
            {
                ["Store"] = "GooglePlay",
                ["TransactionID"] = product.transactionID,
                ["Payload"] = payload.ToString(Newtonsoft.Json.Formatting.None),
            }.ToString(Newtonsoft.Json.Formatting.None);
        }

        internal void Process(Product product)
        {
            if (m_Listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) ConfirmPendingPurchase(product);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (!m_Pending.Remove(product)) return;
            Account.RemoveAll(p => p[1] == product.transactionID);
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback) { Host.s_MainThread.Enqueue(() => callback(true)); }
    }
}
