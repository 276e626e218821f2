/*
 * Furniture areas numbered 0 to 3, with Undefined as the zero default.
 */
namespace CatCafe.Managers {
	public enum FurnitureArea {
		Undefined,
		All,
		Wall,
		Floor,
	}
}
