/*
 * Eight currency kinds numbered 0 to 7, with HC as the zero default.
 */
namespace CatCafe.Enums {
	public enum Currency {
		HC,
		SC,
		Tokens,
		Hearts,
		KittenCurrency,
		XP,
		RealCurrency,
		EventCurrency
	}
}
