namespace CatCafe.Enums {
	/// <summary>
	/// Values are explicit from 0 to 26, so reordering the members keeps the stored numbers.
	/// </summary>
	public enum ItemType {
		Cats = 0,
		Furniture = 1,
		FurnitureStorage = 2,
		GenericCurrency = 3,
		CatUpgradeItem = 4,
		HC = 5,
		SC = 6,
		FC = 7,
		Delivery = 8,
		FCMSubscription = 9,
		CatFood = 10,
		Barista = 11,
		Background = 12,
		CatGroup = 13,
		Control = 14,
		Cosmetic = 15,
		CustomerSolo = 16,
		CustomerGroup = 17,
		Decoration = 18,
		Dust = 19,
		Music = 20,
		MusicBox = 21,
		MusicTrack = 22,
		SoundEffect = 23,
		StaffUpgradeItem = 24,
		Generic = 25,
		None = 26,
	}
}
