/*
 * Customer appearance part slots numbered 0 to 16, Skin first and Shared last.
 */
namespace CatCafe.Enums {
	public enum CustomerPartType {
		Skin,
		Hairstyle,
		Eyes,
		Mouth,
		Nose,
		Brow,
		Shirt,
		Skirt,
		Pants,
		Shoes,
		Socks,
		Hat,
		Bracelet,
		Glasses,
		Belt,
		Beard,
		Shared
	}
}
