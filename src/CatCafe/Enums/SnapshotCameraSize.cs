/*
 * Three camera sizes: Small 0, Medium 1 and Large 2.
 */
namespace CatCafe.Enums {
	public enum SnapshotCameraSize {
		Small,
		Medium,
		Large
	}
}
