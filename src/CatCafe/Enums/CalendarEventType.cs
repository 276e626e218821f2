namespace CatCafe.Enums {
	/// <summary>
	/// None is 0: no calendar entry is running for the game.
	/// </summary>
	public enum CalendarEventType {
		None,
		Bonus,
		Event
	}
}
