/*
 * Callback signature that receives a SubscriptionData value.
 */
namespace UPlatform {
	public delegate void SubscriptionDelegate (SubscriptionData data);
}
