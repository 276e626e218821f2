namespace CatCafe.Enums {
	/// <summary>
	/// Ten members, numbered 0 to 9. GiveCatTreat is 9.
	/// </summary>
	public enum MinigameType {
		Brush,
		CleanPawPrints,
		Coffee,
		ScrubHairball,
		OpenCompartments,
		MakeSalad,
		MakeSundae,
		MakeSmoothie,
		MakeWaffles,
		GiveCatTreat
	}
}
