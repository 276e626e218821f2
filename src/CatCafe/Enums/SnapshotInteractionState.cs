/*
 * None is the zero default, apart from Interacting 1 and NotInteracting 2.
 */
namespace CatCafe.Enums {
	public enum SnapshotInteractionState {
		None,
		Interacting,
		NotInteracting
	}
}
