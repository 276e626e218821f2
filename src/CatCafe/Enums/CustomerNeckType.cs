/*
 * Two customer neck styles: TShirt 0 and Collared 1.
 */
namespace CatCafe.Enums {
	public enum CustomerNeckType {
		TShirt,
		Collared
	}
}
