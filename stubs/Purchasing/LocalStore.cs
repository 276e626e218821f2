// Stand-in for the app store behind Unity IAP: a device with no store account. It sells the configured products and declines every payment.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public class LocalStore : IStoreController, IExtensionProvider
    {
        // The only way a payment goes through: a test sets this for itself. Null (the default) or false: declined.
        public static Func<Product, bool> ApprovePurchase;

        private readonly IStoreListener _listener;
        private readonly AppleStoreSide _apple;

        internal LocalStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            _listener = listener;
            _apple = builder.Apple;
            products = new ProductCollection(builder.Products
                .Select(d => new Product(d, new ProductMetadata("$0.00", 0m, "USD")))
                .ToArray());
        }

        public ProductCollection products { get; private set; }

        public T GetExtension<T>()
        {
            return (T)(object)_apple;
        }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            EngineHost.Post(() =>
            {
                var approve = ApprovePurchase;
                if (approve == null || !approve(product))
                {
                    Debug.Log("Store: payment for " + productId + " declined");
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "Store", "LocalStore" },
                    { "TransactionID", product.transactionID },
                    { "Payload", string.Empty }
                });
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            Debug.Log("Store: purchase of " + product.definition.id + " confirmed");
        }
    }

    // The App Store side: no promotion ever arrives on this device.
    internal class AppleStoreSide : IAppleConfiguration, IAppleExtensions
    {
        public void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback)
        {
        }

        public void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible)
        {
        }

        public void ContinuePromotionalPurchases()
        {
        }
    }
}
