/*
 * Delivery kinds Normal 0, Burnt 1 and Free 2, with Normal as the default.
 */
namespace CatCafe.Enums {
	public enum DeliveryType {
		Normal,
		Burnt,
		Free
	}
}
