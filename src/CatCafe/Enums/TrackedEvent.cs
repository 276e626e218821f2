/*
 * Thirty-five tracked event kinds numbered 0 to 34, with None as the zero default and
 * PostLoadGameScene last.
 */
namespace CatCafe.Enums {
	public enum TrackedEvent {
		None,
		SessionStarted,
		WelcomePanelShown,
		CustomerInteraction,
		PlayerLevelUp,
		CatLevelUp,
		EarnFurnitureToken,
		EarnSC,
		EarnHeart,
		EarnHC,
		ShopPurchase,
		TakeSnapshot,
		AcquireFurniture,
		SellFurniture,
		TestAnalytics,
		Minigame,
		BasketOpened,
		BasketEarned,
		BioOpened,
		TapCollectable,
		StartBasket,
		CheckHeartsPanel,
		/// <summary>
		/// Several names repeat GoalType members with different numbers: AdoptCat is 22 here but 15
		/// in GoalType.
		/// </summary>
		AdoptCat,
		PlaceFurniture,
		GoalHelpOpened,
		GoalComplete,
		EventGoalReached,
		SnapshotSharedTwitter,
		TopupCatItems,
		OpenAdCompartment,
		NewGameCreated,
		PreGDPR,
		PostGDPR,
		LoadGameScene,
		PostLoadGameScene
	}
}
