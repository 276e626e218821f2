/*
 * Callback signature that receives an IAPData value.
 */
namespace UPlatform {
	public delegate void ConfirmIAPDelegate (IAPData data);
}
