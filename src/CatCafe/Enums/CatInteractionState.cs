namespace CatCafe.Enums {
	/// <summary>
	/// Initial is 0. The order follows the switch in CatInteractionInstance, with Walking_Carry last.
	/// </summary>
	public enum CatInteractionState {
		Initial,
		Default,
		Standing_Hold,
		Floor_Sleep,
		Standing_Sleep,
		Chair_Sleep,
		Floor,
		Patting,
		Chair,
		Walking_Carry
	}
}
