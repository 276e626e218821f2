/*
 * Four sort choices; Number is 0, so an unset value holds Number.
 */
namespace CatCafe.Enums {
	public enum CatInventorySortType {
		Number,
		Level,
		Discovered,
		Trait
	}
}
