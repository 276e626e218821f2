/*
 * Five rarity tiers numbered from Common 0 up to Legendary 4.
 */
namespace CatCafe.Enums {
	public enum ItemRarity {
		Common,
		Uncommon,
		Rare,
		Epic,
		Legendary
	}
}
