/*
 * Callback signature that receives an HCTransactionData value.
 */
namespace UPlatform {
	public delegate void HCTransactionDelegate (HCTransactionData data);
}
