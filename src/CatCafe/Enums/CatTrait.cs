/*
 * Thirteen cat traits numbered 0 to 12 in listed order, Friendly first.
 */
namespace CatCafe.Enums {
	public enum CatTrait {
		Friendly,
		Chill,
		Playful,
		Shy,
		Capricious,
		Curious,
		Gentle,
		Assertive,
		Goofy,
		Adventurous,
		Cuddly,
		Sleepy,
		Smart
	}
}
