/*
 * Ten purchase error kinds numbered 0 to 9, with StoreNotInitialised as the default.
 */
namespace UPlatform {
	public enum IAPErrors {
		StoreNotInitialised,
		PurchasingUnavailable,
		PurchasePending,
		InvalidReceipt,
		PurchaseCancelled,
		PurchaseDeclined,
		DuplicatePurchase,
		ProductUnavailable,
		TransportError,
		UnknownError
	}
}
