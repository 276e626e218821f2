namespace CatCafe.Enums {
	/// <summary>
	/// The input an InputBlockerManager layer blocks, from the world alone up to everything.
	/// </summary>
	public enum BlockerLayer {
		World,
		HUDandWorld,
		All
	}
}
