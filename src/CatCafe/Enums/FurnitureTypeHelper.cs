/*
 * Maps each placeable furniture type to a primary debug colour, which FurnitureRuleArea sums to
 * tint its outline.
 */
using UnityEngine;

namespace CatCafe.Enums
{
  public class FurnitureTypeHelper
  {
    public static Color GetColor(FurnitureType furnitureType)
    {
      switch (furnitureType)
      {
        case FurnitureType.Normal:
          return Color.red;
        case FurnitureType.Rug:
          return Color.green;
        case FurnitureType.Wall:
          return Color.blue;
        case FurnitureType.FloorObject:
          return Color.yellow;
        // Any other type, such as WorldWall or WorldFloor, adds nothing to the sum, because black
        // is zero in every colour channel.
        default:
          return Color.black;
      }
    }
  }
}
