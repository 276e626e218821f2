/*
 * Eighteen goal kinds numbered 0 to 17 in listed order, with Assign as the zero default and
 * AllComplete last at 17.
 */
namespace CatCafe.Enums {
	public enum GoalType {
		Assign,
		AssignCat,
		AssignTrait,
		Earn,
		LevelUpCats,
		OpenBaskets,
		EarnBasket,
		StartBasket,
		TapCollectable,
		CheckBio,
		Minigame,
		CheckHeartsPanel,
		LevelUpPlayer,
		BuyFurniture,
		Photo,
		AdoptCat,
		PlaceFurniture,
		AllComplete
	}
}
