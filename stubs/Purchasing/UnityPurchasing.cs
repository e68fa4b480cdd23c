// Stand-in for Unity IAP (billing), only the calls the game makes: the store initialises with the
// products asked for; a purchase answers OnPurchaseFailed unless a test's own call set the store to
// paid; the receipt validator always refuses, and the tangles hold no key. Not the maker's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Initialize turns each product added through ConfigurationBuilder into a Product. On the next
    /// engine frame it passes the listener's OnInitialized one Store object, which is also the
    /// extension provider and the Apple extension. InitiatePurchase then answers on a later frame,
    /// with a new receipt only when Paid is set.
    /// </summary>
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreController { ProductCollection products { get; } void InitiatePurchase(Product product); }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    /// <summary>
    /// localizedPriceString stays empty in this stub, where Unity IAP fills it with the store's
    /// local price text.
    /// </summary>
    public class ProductMetadata { public string localizedPriceString { get; internal set; } = ""; }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; } = new ProductMetadata();
        public bool availableToPurchase { get; internal set; } = true;
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal List<Product> All = new List<Product>();
        public Product WithID(string id) { return All.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

    public interface IPurchasingModule { }
    public abstract class AbstractPurchasingModule : IPurchasingModule { }
    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> Products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] modules) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition { id = id, storeSpecificId = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>The store's answer to the next purchases: unpaid, unless a test's own call sets it.</summary>
        public static bool Paid;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { Listener = listener };
            store.Collection.All = builder.Products.Select(d => new Product { definition = d }).ToList();
            Engine.NextFrame(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener Listener;
            internal ProductCollection Collection = new ProductCollection();
            public ProductCollection products { get { return Collection; } }
            public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }
            public void RestoreTransactions(Action<bool> callback) { Engine.NextFrame(() => callback(true)); }

            public void InitiatePurchase(Product product)
            {
                Console.WriteLine("[Store] purchase of " + product.definition.id + (Paid ? ": paid" : ": not paid"));
                if (!Paid) { Engine.NextFrame(() => Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined)); return; }
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + Guid.NewGuid() + "\"}";
                Engine.NextFrame(() => Listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product }));
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception { public IAPSecurityException(string message) : base(message) { } }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    /// <summary>Holds no key.</summary>
    public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
    /// <summary>Holds no key.</summary>
    public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        /// <summary>Always refuses: no receipt can be checked here.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) { throw new IAPSecurityException("The receipt cannot be validated"); }
    }
}
