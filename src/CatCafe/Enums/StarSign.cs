/*
 * Twelve star signs in zodiac order, from Aries 0 to Pisces 11.
 */
namespace CatCafe.Enums {
	public enum StarSign {
		Aries,
		Taurus,
		Gemini,
		Cancer,
		Leo,
		Virgo,
		Libra,
		Scorpio,
		Sagittarius,
		Capricorn,
		Aquarius,
		Pisces
	}
}
