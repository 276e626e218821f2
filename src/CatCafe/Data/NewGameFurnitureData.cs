using CatCafe.Instances;
using System;
using UnityEngine;

namespace CatCafe.Data
{
	/// <summary>
	/// Starting furniture placement for a new game.
	/// </summary>
	[Serializable]
	public class NewGameFurnitureData : ItemData {
        public string InstanceID;
		public string ItemID;

        public float PositionX;
        public float PositionY;

        public bool IsPlaced;

		/// <summary>
		/// The instance is always created as not a purchase preview, and IsInWorld is copied from
		/// IsPlaced; a placed piece has its place to go back to when a drop is refused.
		/// </summary>
		public FurnitureInstance ToFurnitureInstance(FurnitureItemData furnitureItemData)
        {
			FurnitureInstance furnitureInstance = new FurnitureInstance(furnitureItemData)
			{
				IsInWorld = IsPlaced,
				IsPlaced = IsPlaced,
				HasPreDragPosition = IsPlaced,
				IsPurchasePreview = false,
				InstanceID = InstanceID,
				PositionX = PositionX,
				PositionY = PositionY
			};
            return furnitureInstance;
        }
	}
} // namespace CatCafe.Data
