/*
 * Receipt fields Store, TransactionID and Payload, all strings and null by default.
 */
namespace UPlatform {
	public struct UnityIAPReceipt {
		public string Store;
		public string TransactionID;
		public string Payload;
	}
}
