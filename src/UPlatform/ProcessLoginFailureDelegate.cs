/*
 * Also takes LoginData, so it has the same parameter shape as ProcessLoginDelegate.
 */
namespace UPlatform {
	public delegate void ProcessLoginFailureDelegate (LoginData data);
}
