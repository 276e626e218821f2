namespace CatCafe.Enums {
	/// <summary>
	/// Like IGEventState, this puts its tokens member at 2 and its fish member at 3.
	/// </summary>
	public enum IGEventType {
		RegularEvent,
		DoubleCurrencyEvent,
		DoubleTokensEvent,
		DoubleFishEvent,
		CAT_EVENT
	}
}
