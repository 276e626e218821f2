/*
 * Storefront contract that lists consumable, non-consumable and subscription skus, decides per sku
 * whether the player may buy, and receives blocked, completed and failed purchase callbacks plus
 * an initialise failure.
 */
using System.Collections.Generic;

namespace UPlatform {
	public interface IRunawayStorefront {
		List<string> GetConsumableSkus ();
		List<string> GetNonConsumableSkus ();
		List<string> GetSubscriptionSkus ();
		bool PlayerCanPurchase (string sku);
		void OnPromotedPurchaseBlocked (string sku);
		void OnPurchaseCompleted (string sku);
		void OnPurchaseFailed (string sku, IAPErrors error);
		void OnInitialiseFailed(IAPErrors error);
	}
}
