/*
 * Callback signature that receives a SessionData value.
 */
namespace UPlatform {
	public delegate void SessionDelegate (SessionData data);
}
