/*
 * Fourteen furniture kinds numbered 0 to 13, so the default is Normal, not None, which is last.
 */
namespace CatCafe.Enums {
	public enum FurnitureType {

		Normal,
		Rug,
		Wall,
		FloorObject,
		WorldFloor,
		WorldWall,
		WorldDivider,
		WorldEntranceFloor,
		WorldDoor,
		WorldWindow,
		Undefined,
		FloorChair,
		Base,
		None
	}
}
