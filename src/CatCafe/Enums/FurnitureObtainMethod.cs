/*
 * Furniture sources numbered 0 to 3, with None as the zero default.
 */
namespace CatCafe.Enums {
	public enum FurnitureObtainMethod {
		None,
		Standard,
		ShopRotation,
		Event
	}
}
