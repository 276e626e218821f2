/*
 * Generic callback that receives a RecoveredUserData with the same type argument T.
 */
namespace UPlatform {
	public delegate void ProcessRecoveredUsersDelegte<T>(RecoveredUserData<T> data);
}
