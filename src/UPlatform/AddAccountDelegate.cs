/*
 * Callback signature that receives an EmptyData value.
 */
namespace UPlatform {
	public delegate void AddAccountDelegate (EmptyData data);
}
