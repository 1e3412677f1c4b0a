// Stand-in for Unity IAP (UnityEngine.Purchasing; no store is reachable here): the products come from the
// configuration builder, the store answers on the next frame, and it answers UNPAID: nothing has a receipt and every
// purchase fails with PaymentDeclined, unless a test sets StandInStore.PayNext for the next purchase.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity IAP's ProductType also has Subscription; this stub offers only consumables and
    /// non-consumables.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }

    /// <summary>
    /// Unity IAP has more failure reasons, such as UserCancelled or PurchasingUnavailable, and a
    /// Pending processing result; in this stub a purchase can only be declined or completed.
    /// </summary>
    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum PurchaseProcessingResult { Complete }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        /// <summary>
        /// Always the same as id here, whereas Unity IAP can map one product to a different
        /// identifier for each store.
        /// </summary>
        public string storeSpecificId { get { return id; } }
        public ProductType type { get; private set; }
    }

    // the stand-in store has no price list, so a product's price is empty
    public class ProductMetadata
    {
        public string localizedPriceString { get { return ""; } }
        public decimal localizedPrice { get { return 0m; } }
        public string isoCurrencyCode { get { return ""; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true in this stub; in Unity IAP it is false for a product the store does not
        /// offer.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) { all = products; }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            foreach (Product p in all)
                if (p.definition.id == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule
    {
        StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        ConfigurationBuilder() { }

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveWhere(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<ProductDefinition> definitions = new List<ProductDefinition>(builder.products);
            StandInStore.Later(() =>
            {
                if (definitions.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                StandInStore store = new StandInStore(listener, definitions);
                listener.OnInitialized(store, store);
            });
        }
    }

    // the local store behind UnityPurchasing; it keeps the non-consumables it sold until the host resets the engine
    public sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static bool PayNext;

        static readonly Dictionary<string, string> s_owned = new Dictionary<string, string>();
        static readonly List<KeyValuePair<int, Action>> s_later = new List<KeyValuePair<int, Action>>();
        static int s_transactions;

        readonly IStoreListener m_listener;

        static StandInStore()
        {
            EngineHost.OnFrame += RunDue;
        }

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            m_listener = listener;
            List<Product> list = new List<Product>();
            foreach (ProductDefinition d in definitions)
            {
                Product p = new Product(d);
                if (s_owned.TryGetValue(d.id, out string receipt)) p.receipt = receipt;
                list.Add(p);
            }
            products = new ProductCollection(list.ToArray());
        }

        public ProductCollection products { get; private set; }

        // a fresh run (EngineHost.Reset): nothing is owned, pending answers are dropped, no purchase is set to pay
        internal static void Reset()
        {
            s_owned.Clear();
            s_later.Clear();
            PayNext = false;
        }

        internal static void Later(Action action)
        {
            s_later.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        // an exception from the listener is reported like the engine's own
        static void RunDue()
        {
            foreach (KeyValuePair<int, Action> due in s_later.ToArray())
            {
                if (due.Key >= Time.frameCount) continue;
                s_later.Remove(due);
                try
                {
                    due.Value();
                }
                catch (Exception e)
                {
                    EngineHost.Exceptions.Add(e);
                    Debug.LogException(e);
                }
            }
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null) return;
            bool pay = PayNext;
            PayNext = false;
            Later(() =>
            {
                if (!pay)
                {
                    m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = Receipt(product.definition.id, "standin-" + (++s_transactions));
                if (product.definition.type == ProductType.NonConsumable) s_owned[product.definition.id] = product.receipt;
                m_listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        // delivers the owned non-consumables again, then answers true
        public void RestoreTransactions(Action<bool> callback)
        {
            Later(() =>
            {
                foreach (Product p in products.all)
                    if (p.definition.type == ProductType.NonConsumable && p.hasReceipt)
                        m_listener.ProcessPurchase(new PurchaseEventArgs(p));
                if (callback != null) callback(true);
            });
        }

        static string Receipt(string productId, string transactionId)
        {
            string bundle = Application.bundleIdentifier;
            // Unlike a Unity IAP receipt, whose JSON carries the store's own Payload, this one
            // holds the product, transaction and bundle plus an HMAC over them, which only this
            // stub's validator can check.
            Dictionary<string, string> fields = new Dictionary<string, string>
            {
                { "Store", "StandInStore" },
                { "ProductID", productId },
                { "TransactionID", transactionId },
                { "BundleID", bundle },
                { "Signature", CrossPlatformValidator.Sign(GooglePlayTangle.Data(), productId, transactionId, bundle) }
            };
            return JsonSerializer.Serialize(fields);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    /// <summary>
    /// Unity IAP's IPurchaseReceipt also exposes purchaseDate; the receipts this stub returns carry
    /// only the product and transaction identifiers.
    /// </summary>
    public interface IPurchaseReceipt
    {
        string productID { get; }
        string transactionID { get; }
    }

    // stands in for the generated obfuscated keys: a key made for this run, known only to the stand-in store
    public static class GooglePlayTangle
    {
        static readonly byte[] s_key = RandomNumberGenerator.GetBytes(32);
        public static byte[] Data() { return (byte[])s_key.Clone(); }
    }

    public static class AppleTangle
    {
        static readonly byte[] s_key = RandomNumberGenerator.GetBytes(32);
        public static byte[] Data() { return (byte[])s_key.Clone(); }
    }

    // accepts only receipts the stand-in store signed with the Google Play key for this bundle; a real store's receipt
    // cannot be checked here and is refused like any other
    public class CrossPlatformValidator
    {
        readonly byte[] m_googleKey;
        readonly string m_bundleId;

        /// <summary>
        /// appleRootCert is ignored, so no Apple receipt can be validated here, whereas Unity IAP's
        /// validator uses it to check Apple receipts.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            m_googleKey = googlePublicKey;
            m_bundleId = appBundleId;
        }

        sealed class Receipt : IPurchaseReceipt
        {
            public string productID { get; set; }
            public string transactionID { get; set; }
        }

        internal static string Sign(byte[] key, string productId, string transactionId, string bundleId)
        {
            using (HMACSHA256 mac = new HMACSHA256(key))
                return Convert.ToHexString(mac.ComputeHash(Encoding.UTF8.GetBytes(productId + "\n" + transactionId + "\n" + bundleId)));
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            Dictionary<string, string> fields;
            try
            {
                fields = JsonSerializer.Deserialize<Dictionary<string, string>>(unityIAPReceipt ?? "");
            }
            catch (JsonException)
            {
                throw new IAPSecurityException("The receipt is not one the stand-in store issued.");
            }
            if (fields == null || !fields.TryGetValue("Store", out string store) || store != "StandInStore" ||
                !fields.TryGetValue("ProductID", out string product) || !fields.TryGetValue("TransactionID", out string transaction) ||
                !fields.TryGetValue("BundleID", out string bundle) || !fields.TryGetValue("Signature", out string signature))
                throw new IAPSecurityException("The receipt is not one the stand-in store issued.");
            // For a receipt from another bundle, Unity IAP throws InvalidBundleIdException, a
            // subclass of IAPSecurityException; this stub throws the base type.
            if (bundle != m_bundleId)
                throw new IAPSecurityException("The receipt is for another application: " + bundle);
            // Unity IAP reports a bad signature as InvalidSignatureException; this stub again
            // throws the plain base type.
            if (m_googleKey == null || m_googleKey.Length == 0 || Sign(m_googleKey, product, transaction, bundle) != signature)
                throw new IAPSecurityException("The receipt signature does not match.");
            return new IPurchaseReceipt[] { new Receipt { productID = product, transactionID = transaction } };
        }
    }
}
