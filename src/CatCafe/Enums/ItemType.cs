namespace CatCafe.Enums {
	/// <summary>
	/// Values are explicit from 0 to 9, so reordering the members keeps the stored numbers.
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
	}
}
