/*
 * Snapshot objectives numbered 0 to 3, with Free as the zero default.
 */
namespace CatCafe.Enums {
	public enum SnapshotObjectiveType {
		Free,
		Cat,
		Customer,
		FullCafe
	}
}
