/*
 * Struct holding one json string field, which is null by default.
 */
namespace UPlatform {

	public struct GooglePayload {
		public string json;
	}
}
