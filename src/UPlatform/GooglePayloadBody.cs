/*
 * Struct of purchase fields: ids, package, product and token strings, a long purchaseTime and an
 * int purchaseState.
 */
namespace UPlatform {

	public struct GooglePayloadBody {
		public string orderId;
		public string packageName;
		public string productId;
		public long purchaseTime;
		public int purchaseState;
		public string developerPayload;
		public string purchaseToken;
	}
}
