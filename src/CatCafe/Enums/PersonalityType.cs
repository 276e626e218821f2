/*
 * Sixteen four-letter personality codes numbered 0 to 15, ISTJ first.
 */
namespace CatCafe.Enums {
	public enum PersonalityType {
		ISTJ,
		ISTP,
		ISFJ,
		ISFP,
		INFJ,
		INFP,
		INTJ,
		INTP,
		ESTP,
		ESTJ,
		ESFP,
		ESFJ,
		ENFJ,
		ENFP,
		ENTJ,
		ENTP
	}
}
