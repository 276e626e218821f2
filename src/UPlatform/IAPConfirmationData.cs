/*
 * Purchase confirmation fields: transaction id, receipt, sku, two store flags, package, purchase
 * token, user id and a second receipt string.
 */
namespace UPlatform {

	public struct IAPConfirmationData {
		public string transactionId;
		public string receipt;
		public string sku;
		public bool android;
		public bool amazon;
		public string packageName;
		public string purchaseToken;
		public string userId;
		public string unity_receipt;
	}
}
