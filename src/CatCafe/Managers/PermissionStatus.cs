/*
 * Permission results in which Granted is 0 and so the default, and Unknown is 3.
 */
namespace CatCafe.Managers {
	public enum PermissionStatus {
		Granted,
		Denied,
		PermanentlyDenied,
		Unknown
	}
}
