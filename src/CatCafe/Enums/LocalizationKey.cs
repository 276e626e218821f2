/*
 * Two keys: TEST_STRING is 0 and OTHER_TEST_STRING is 1.
 */
namespace CatCafe.Enums {
	public enum LocalizationKey {
		TEST_STRING,
		OTHER_TEST_STRING
	}
}
