/*
 * Generic callback that receives one value of type T.
 */
namespace UPlatform {
	public delegate void ProcessUserDelegate<T>(T data);
}
