/*
 * Callback signature that receives a JsonData value.
 */
namespace UPlatform {
	public delegate void ProcessJsonDelegate (JsonData json);
}
