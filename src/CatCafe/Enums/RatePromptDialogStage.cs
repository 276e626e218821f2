/*
 * Three rating prompt stages: Start 0, Like 1 and Dislike 2.
 */
namespace CatCafe.Enums {
	public enum RatePromptDialogStage {
		Start,
		Like,
		Dislike
	}
}
