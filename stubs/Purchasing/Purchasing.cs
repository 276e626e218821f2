// Stand-in for Unity IAP (UnityEngine.Purchasing): the builder, product and listener types that IAPManager uses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    /// <summary>
    /// Only Pending exists here; Unity IAP also has Complete, so a listener cannot return a
    /// finished purchase with this stub.
    /// </summary>
    public enum PurchaseProcessingResult
    {
        Pending
    }

    public enum PurchaseFailureReason
    {
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    /// <summary>
    /// This has no members here, while Unity IAP names reasons such as PurchasingUnavailable; the
    /// stub never reports an initialization failure.
    /// </summary>
    public enum InitializationFailureReason
    {
    }

    public enum AppleStorePromotionVisibility
    {
        Show
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string priceString, decimal price, string currencyCode)
        {
            localizedPriceString = priceString;
            localizedPrice = price;
            isoCurrencyCode = currencyCode;
        }

        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            // Every product is offered for sale; in Unity IAP, this flag comes from the store's
            // answer for each product.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IAppleConfiguration
    {
        void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback);
    }

    public interface IAppleExtensions
    {
        void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible);
        void ContinuePromotionalPurchases();
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();
        internal readonly AppleStoreSide Apple = new AppleStoreSide();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The modules are ignored here, while Unity IAP uses them to choose the store to talk to.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public T Configure<T>()
        {
            return (T)(object)Apple;
        }

        /// <summary>
        /// The type is dropped and only the id is kept, so consumables, non-consumables and
        /// subscriptions all behave alike here.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // As on a device, the answer comes later, on the main thread.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new LocalStore(listener, builder);
            EngineHost.Post(() => listener.OnInitialized(store, store));
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}
