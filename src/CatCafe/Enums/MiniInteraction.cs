/*
 * Five short interactions numbered 0 to 4, CatCry first.
 */
namespace CatCafe.Enums {
	public enum MiniInteraction {
		CatCry,
		CatAfraid,
		CatStretch,
		CatKnead,
		PostScratch
	}
}
