/*
 * Same shape as AddAccountDelegate: one EmptyData parameter and no result.
 */
namespace UPlatform {
	public delegate void EmptyDataDelegate (EmptyData data);
}
