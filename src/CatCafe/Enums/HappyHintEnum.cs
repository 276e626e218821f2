/*
 * Ten hint slots numbered 0 to 9, so Hint5 through Hint10 hold values 4 to 9.
 */
namespace CatCafe.Enums {
	public enum HappyHintEnum {
		Currencies,
		CatDetail,
		Pairing,
		XP,
		Hint5,
		Hint6,
		Hint7,
		Hint8,
		Hint9,
		Hint10
	}
}
