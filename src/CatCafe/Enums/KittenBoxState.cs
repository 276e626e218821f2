/*
 * Four states in listed order, from TransitionIn 0 to TransitionOut 3.
 */
namespace CatCafe.Enums {
	public enum KittenBoxState {
		TransitionIn,
		KittenModeInProgress,
		WaitingForKittens,
		TransitionOut
	}
}
