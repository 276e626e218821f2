/*
 * Transaction id plus android and amazon flags, both false by default.
 */
namespace UPlatform {
	public struct IAPClosingData {
		public string transactionId;
		public bool android;
		public bool amazon;
	}
}
