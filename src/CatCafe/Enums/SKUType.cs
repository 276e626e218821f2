/*
 * Store product kinds: Consumable 0, NonConsumable 1 and Subscription 2.
 */
namespace CatCafe.Enums {
	public enum SKUType
	{
		Consumable,
		NonConsumable,
		Subscription
	}
}
