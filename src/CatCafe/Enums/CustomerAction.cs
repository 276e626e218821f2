/*
 * Sixteen customer actions numbered 0 to 15 in listed order, with Unsure as the zero default and
 * ReactToPlayfulCat last.
 */
namespace CatCafe.Enums {
	public enum CustomerAction {
		Unsure,
		Wait,
		WaitForService,
		WaitForKitten,
		MoveToKittenBox,
		MoveToWaitingArea,
		MoveToPoint,
		MoveToCat,
		InteractWithCat,
		InteractWithKitten,
		WaitForReward,
		Enter,
		Leave,
		Excited,
		FarewellKittens,
		ReactToPlayfulCat
	}
}
