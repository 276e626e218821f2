namespace CatCafe.Enums {
	/// <summary>
	/// Numbered from 0 in the listed order. GiveCatTreat is 9.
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
		GiveCatTreat,
		Dropper,
		Monorail,
		Snatcher
	}
}
