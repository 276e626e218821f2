/*
 * Six shelf entries numbered 0 to 5, whose first three names match RunawayGame members 0 to 2.
 */
namespace CatCafe.Enums {
	public enum ShelfItemType {
		Flutter,
		Starlight,
		Splash,
		Facebook,
		Twitter,
		Email
	}
}
