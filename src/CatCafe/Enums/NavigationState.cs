/*
 * Five navigation states numbered 0 to 4, with Walkable as the zero default.
 */
namespace CatCafe.Enums {
	public enum NavigationState {

		Walkable,
		Blocked,
		Reserved,
		Obstacle,
		ObstaclePath
	}
}
