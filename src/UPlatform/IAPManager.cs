using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;

using IAPSku = System.String;

namespace UPlatform
{
	/// <summary>
	/// Unity IAP listener that builds the catalogue from the storefront's sku lists, starts
	/// purchases and grants items only after the platform server confirms the receipt.
	/// </summary>
	public class IAPManager : MonoBehaviour, IStoreListener
	{

		// Our app's instance of the Store.
		private static IStoreController _storeController;

		// Our app's Store Front. It will be initialised into this instance
		private IRunawayStorefront _storeFront;
		// Our app's back-end server. It will be initialised into this instance
		private IPlatformServer _platformServer;


		// Our app's store-specific IAP extensions
		private IAppleExtensions _appleExtensions;

		void Start() {
		}

		// Grants a purchase to the storefront without going through the store.
		public void _debugGiveFreePurchase(IAPSku sku){
			// Skips the store and the server check entirely, so nothing is pending or confirmed
			// afterwards.
			_storeFront.OnPurchaseCompleted (sku);
		}

		// ---- IAP COMMANDS ---- 

		// INITIALISE PURCHASING
		// ---------------------
		public void InitialisePurchasing(IRunawayStorefront sf, IPlatformServer svr)
		{
			// Guard against re-initialising the store.
			if (IsInitialised()) {
				// A second call returns before the new storefront and server are stored, so the
				// first pair stays in use.
				return;
			}
				
			// Set before Initialize because failure callbacks report through the storefront.
			_storeFront = sf;
			_platformServer = svr;

			var bldr = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance ());
				
			// configure Apple
			bldr.Configure<IAppleConfiguration>().SetApplePromotionalPurchaseInterceptorCallback(OnPromotedPurchase);

			// Products must be added to the builder before Initialize; a sku missing here makes
			// WithID return null later.
			AddProducts (bldr, sf);

			UnityPurchasing.Initialize(this, bldr);

		}

		// PURCHASE PRODUCT
		// ----------------
		public void PurchaseProduct(IAPSku sku)
		{
			// If Purchasing has been initialized ...
			if (IsInitialised ()) {
				// ... look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				Product product = _storeController.products.WithID (sku);

				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (product != null && product.availableToPurchase) {
					Debug.Log (string.Format ("Initiating purchase of {0}.", sku));
					// ... buy the product. Expect a response either 
					_storeController.InitiatePurchase (sku);
				} 
				else {
					Debug.LogError (string.Format ("PurchaseProduct() FAIL: Product with sku {0} not found or unavailable.", sku) );
					_storeFront.OnPurchaseFailed (sku, IAPErrors.ProductUnavailable);
				}
			}
			else {
				Debug.LogError ("PurchaseProduct() FAIL: Store not initialised at time of attempted purchase.");
				_storeFront.OnPurchaseFailed (sku, IAPErrors.StoreNotInitialised);
			}
		}

		// IAP INITIALISATION DELEGATES
		// ----------------------------

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			// The controller is static, so once set it makes every instance report as initialised
			// if it also has a storefront.
			Debug.Log ("OnInitialized: PASS");
			// Cache a reference to the Store Controller
			_storeController = controller;
			// Cache a reference to the Apple-specific functionality
			_appleExtensions = extensions.GetExtension<IAppleExtensions>();

			foreach(var product in _storeController.products.all)
			{
				// Only products the store can sell are shown as App Store promotions.
				if(product.availableToPurchase)
				{
					_appleExtensions.SetStorePromotionVisibility(product,AppleStorePromotionVisibility.Show);
				}
			}
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// The store-specific reason is dropped; the storefront only ever sees
			// PurchasingUnavailable.
			_storeFront.OnInitialiseFailed (IAPErrors.PurchasingUnavailable);
		}

		// OTHER IAP FUNCTIONS
		// -------------------

		// GET LOCALISED PRICE
		// Returns a decimal representation of the localised price for the sku.
		public decimal getLocalisedPrice(IAPSku sku) {
			// Assumes OnInitialized has run; before that the controller is null and this throws a
			// null reference rather than the range error.
			Product product = _storeController.products.WithID (sku);
			if (product != null) {
				return product.metadata.localizedPrice;
			}
			else {
				// An unknown sku throws instead of returning zero, so callers must catch or check
				// first.
				throw new System.ArgumentOutOfRangeException ("sku", "No product with matching sku found. sku: " + sku);
			}
		}

		public void OnPromotedPurchase(Product item)
		{
			// A promoted purchase from the App Store waits here until continued; when the player
			// can't buy, it stays held and the storefront is told.
			if (_storeFront.PlayerCanPurchase(item.definition.id))
			{
				_appleExtensions.ContinuePromotionalPurchases();
			}
			else
			{
				_storeFront.OnPromotedPurchaseBlocked(item.definition.id);
			}
		}

		// GET LOCALISED CURRENCY
		// Returns the ISO currency code for the sku.
		public string getLocalisedCurrencyCode(IAPSku sku) {
			// Same precondition as getLocalisedPrice: the store must be initialised.
			Product product = _storeController.products.WithID (sku);
			if (product != null) {
				return product.metadata.isoCurrencyCode;
			}
			else {
				throw new System.ArgumentOutOfRangeException ("sku", "No product with matching sku found. sku: " + sku);
			}

		}

		// GET LOCALISED PRICE STRING
		// Returns a string of the localised price that contains the currency symbol and the price.
		public string getLocalisedPriceString(IAPSku sku) {
			// Same precondition as getLocalisedPrice: the store must be initialised.
			Product product = _storeController.products.WithID (sku);
			if (product != null) {
				return product.metadata.localizedPriceString;
			}
			else {
				throw new System.ArgumentOutOfRangeException ("sku", "No product with matching sku found. sku: " + sku);
			}
		}

		// RESTORE PURCHASES
		public void RestorePurchases()
		{
		}

		// PROCESS PURCHASE
		// ----------------
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {

			// Create a full bodied confirmation data for the server to 
			// know how to identify and route the transaction
			var cData = _getConfirmationFields (args);

			// What effectively calls up the serverside verification step and awaits
			// a response.
			_platformServer.ConfirmIAP (cData, delegate (IAPData r) {

				// If confirmation failed, there could be several reasons
				if (r.HasErrors()) 
				{
					// Server errors map to UnknownError when the server answered and
					// TransportError when it didn't; the sku and transaction come from the
					// server's reply, not from args.
					IAPErrors error = IAPErrors.UnknownError;
					// Server successfully responded, so it's an error at the storefront level
					if (r.IsSuccessStatusCode) {
						error = IAPErrors.UnknownError;
					}
					// Server failed to respond, so it's a connection/server error.
					else {
						error = IAPErrors.TransportError;
					}
					// On failure the purchase is not confirmed, so Unity IAP keeps it pending and
					// offers it again on a later launch.
					_storeFront.OnPurchaseFailed (r.sku, error);
				}
				else 
				{
					// success
					_storeFront.OnPurchaseCompleted (r.sku);
					// set server state
					_platformServer.CloseIAPTransaction(r.transactionId);

					// Tell Unity it's finished delivery. Just a formality
					_storeController.ConfirmPendingPurchase(args.purchasedProduct);

				}
			});

			// The purchase stays pending until the server has confirmed it.
			return PurchaseProcessingResult.Pending;
		}

		/// <summary>
		/// Store-side failures are reduced to the game's own error set before reaching the
		/// storefront.
		/// </summary>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			// Built on every call; reasons absent from this table fall back to UnknownError below.
			var reasonsToErrors = new Dictionary<PurchaseFailureReason, IAPErrors>()
			{ 
				{ PurchaseFailureReason.DuplicateTransaction, IAPErrors.DuplicatePurchase }, 
				{ PurchaseFailureReason.ExistingPurchasePending, IAPErrors.PurchasePending }, 
				{ PurchaseFailureReason.PaymentDeclined, IAPErrors.PurchaseDeclined }, 
				{ PurchaseFailureReason.ProductUnavailable, IAPErrors.ProductUnavailable },
				{ PurchaseFailureReason.SignatureInvalid, IAPErrors.UnknownError }, 
				{ PurchaseFailureReason.UserCancelled, IAPErrors.PurchaseCancelled },
				{ PurchaseFailureReason.Unknown, IAPErrors.UnknownError }
			};
			// error is an out variable, so it is always assigned whether or not the lookup
			// succeeds.
			IAPErrors error;
			if (!reasonsToErrors.TryGetValue(failureReason, out error)) {
				error = IAPErrors.UnknownError;
			}
			// Unlike the server path, the sku here is the product's definition id.
			_storeFront.OnPurchaseFailed(product.definition.id, error);
		}

		/// <summary>
		/// True once both the storefront and the store controller are set, which happens in
		/// OnInitialized after a successful start.
		/// </summary>
		public bool IsInitialised()
		{
			// Only say we are initialised if both the Purchasing references are set.
			return _storeFront != null && _storeController != null;
		}

		// UNITY IAP FUNCTIONS
		// -------------------

		void AddProducts(ConfigurationBuilder bldr, IRunawayStorefront sf) {
			// Consumables
			AddProductsByType (bldr, sf.GetConsumableSkus (), ProductType.Consumable);
			// NonConsumables
			AddProductsByType (bldr, sf.GetNonConsumableSkus (), ProductType.NonConsumable);
			// Subscriptions
			AddProductsByType (bldr, sf.GetSubscriptionSkus (), ProductType.Subscription);
		}

		// Generic AddProducts function to DRY up the code above
		void AddProductsByType (ConfigurationBuilder bldr, List<IAPSku> skus, ProductType type) {
			// A null list means the storefront sells nothing of that type; an empty list adds
			// nothing either.
			if (skus == null) {return;}
			foreach (var s in skus) {
				bldr.AddProduct (s, type);
			}
		}

		// Generates a Confirmation Data from the object supplied by Unity IAP
		IAPConfirmationData _getConfirmationFields(PurchaseEventArgs args) {
			// Builds the body the platform server uses to verify the receipt with the right store.
			IAPConfirmationData cData = new IAPConfirmationData ();
			// Enough to identify the platform. Platform servers need this info anyway as only they
			// know how to talk to the store's back-end
			cData.transactionId = args.purchasedProduct.transactionID;
			// Starts as the full Unity receipt; only the default branch replaces it.
			cData.receipt = args.purchasedProduct.receipt;

			// Amazon is checked before Android, so a server reporting both is treated as Amazon.
			if (_platformServer.IsAmazon ()) {
				// Receipt is already in correct form
				cData.amazon = true;
				cData.android = false;
			} else if(_platformServer.IsAndroid()) {
				// pass the Unity receipt and the sku along
				cData.unity_receipt = args.purchasedProduct.receipt;
				// The Android server gets both the full receipt and the sku it bought.
				cData.sku = args.purchasedProduct.definition.id;
				cData.amazon = false;
				cData.android = true;
			} else {
				// By default we take the payload out of the Unity receipt
				var receiptWrapper = new Dictionary<string,string>(); // json object
				// The Unity receipt is a JSON object; only its Payload is sent. A receipt without
				// Payload throws KeyNotFoundException.
				JsonConvert.PopulateObject (args.purchasedProduct.receipt, receiptWrapper);
				cData.receipt = receiptWrapper["Payload"];
				cData.amazon = cData.android = false;
			}
			return cData;
		}



	}

}
