/*
 * Ways a cat is obtained, numbered 0 to 3 with None as the zero default.
 */
namespace CatCafe.Enums {
	public enum CatObtainMethod {
		None,
		Default,
		Event,
		IAP
	}
}
