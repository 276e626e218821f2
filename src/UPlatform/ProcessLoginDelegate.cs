/*
 * Callback signature that receives a LoginData value.
 */
namespace UPlatform {
	public delegate void ProcessLoginDelegate (LoginData data);
}
