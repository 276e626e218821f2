/*
 * Video outcomes: Completed 0, Interrupted 1 and Error 2.
 */
namespace CatCafe.Enums {
	public enum VideoResult {
		Completed,
		Interrupted,
		Error,
	}
}
