/*
 * Thirteen part colours numbered 0 to 12, Dark first and Purple last.
 */
namespace CatCafe.Enums {
	public enum PartColor {
		Dark,
		Medium,
		Yellow,
		Fair,
		Brown,
		Black,
		Blond,
		Red,
		Grey,
		Pink,
		Blue,
		Green,
		Purple
	}
}
