namespace CatCafe.Enums {
	/// <summary>
	/// Unsure is 0, so a new CatAI starts Unsure and its first tick picks an action. The others
	/// follow CatAI.SetCurrentAction's switch.
	/// </summary>
	public enum CatAction {
		Unsure,
		Disabled,
		MoveToPoint,
		InteractWithCustomer,
		SleepOnFurniture,
		ScratchPost,
		ActPlayful,
		ActGoofy,
		Wait,
		InteractWithFurniture,
		Sleep,
		UpOnSurface,
		WaitForMinigame,
		WaitForMiniInteraction
	}
}
