using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Data
{
    /// <summary>
    /// Serializable data for a furniture item in the shop and for placing it in the café.
    /// </summary>
    [System.Serializable]
    public class FurnitureItemData : ItemData
    {
        public string Name;
        public ItemRarity Rarity;
        public int              LevelUnlocked; // The level that this item should be unlocked from the start.
        public string Description;
        public string ResourcePath;
        public FurnitureType FurnitureType;
        public long Cost;
        public FurnitureObtainMethod ObtainMethod;                             // What currency the item needs to be purchased with.
        public float HitboxDepth;
        public FurnitureInteractionType InteractionTag;
        /// <summary>
        /// Size of the item's footprint in grid cells along each axis.
        /// </summary>
        public int GridSizeX;
        public int GridSizeY;
        public bool OneOff;
        public string PreviewResourcePath;
        public bool IsTable;
        /// <summary>
        /// Corners of a rectangle in floats, separate from the integer grid footprint.
        /// </summary>
        public float BottomLeftX;
        public float BottomLeftY;
        public float TopRightX;
        public float TopRightY;
        public int DisplayOrder;       // The number controlling order of items in the shop.
        public string PackedResource1;
        public string PackedResource2;
        public string PackedResource3;
        public bool IsFCMCustomisation;

        /// <summary>
        /// Offsets for the renderer and the interaction point, kept as separate X and Y floats so
        /// the fields serialize as plain values.
        /// </summary>
        public float RendererOffsetX;
        public float RendererOffsetY;

        public float InteractionPointOffsetX;
        public float InteractionPointOffsetY;

        public bool UsesForegroundRenderer;

    }
}
