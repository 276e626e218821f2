namespace CatCafe.Enums {
	/// <summary>
	/// IGEventState has the same count. Both put their tokens member at 2 and their fish member at
	/// 3.
	/// </summary>
	public enum IGEventType {
		RegularEvent,
		DoubleCurrencyEvent,
		DoubleTokensEvent,
		DoubleFishEvent
	}
}
