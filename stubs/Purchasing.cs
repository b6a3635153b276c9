// Stand-in for Unity IAP (UnityEngine.Purchasing). The store initialises a frame later and answers
// unpaid: every purchase ends in OnPurchaseFailed and every restore in false. Only a test's own
// call to StoreStandIn.Pay makes it pay, and then it calls ProcessPurchase with the product.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreExtension { }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IStoreController { void InitiatePurchase(string productId); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class Product { public ProductDefinition definition; }
    public class PurchaseEventArgs { public Product purchasedProduct; }

    public class IDs : IEnumerable
    {
        readonly List<string> ids = new List<string>();
        /// <summary>
        /// Only the id is kept; the store names given after it are ignored.
        /// </summary>
        public void Add(string id, params string[] stores) { ids.Add(id); }
        public IEnumerator GetEnumerator() { return ids.GetEnumerator(); }
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class AmazonApps { public const string Name = "AmazonApps"; }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, Product> products = new Dictionary<string, Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products[id] = new Product { definition = new ProductDefinition { id = id, type = type } };
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StoreStandIn(listener, builder.products);
            Engine.Defer(() => { StoreStandIn.current = store; listener.OnInitialized(store, store); });
        }
    }

    public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static StoreStandIn current;
        readonly IStoreListener listener;
        readonly Dictionary<string, Product> products;

        internal StoreStandIn(IStoreListener listener, Dictionary<string, Product> products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(string productId)
        {
            // Every purchase is declined here, where a real store would ask the player to pay. An
            // id that was never added to the builder reports a null product.
            Debug.Log("Store stand-in: purchase of " + productId + " not paid");
            products.TryGetValue(productId, out Product product);
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
        public void RestoreTransactions(Action<bool> callback) { callback(false); }

        /// <summary>For tests only: the store pays for the product and hands it to ProcessPurchase.</summary>
        public static PurchaseProcessingResult Pay(string productId)
        {
            return current.listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = current.products[productId] });
        }
    }
}
