/*
 * Defines serializable item records: a base class holding only a string ID, and a cat record
 * extending it with display, rarity, unlock, trait, upgrade and status fields.
 */
using System;

namespace CatCafe.Data
{
    /// <summary>
    /// Base Item Data Class.
    /// </summary>
    [Serializable]
    public class ItemData
    {
        /// <summary>
        /// ID is the only field shared by every item type.
        /// </summary>
        public string ID;
    }
    
    /// <summary>
    /// Cat Data.
    /// </summary>
    [Serializable]
    public class CatItemData : ItemData
    {
        public string Name;
        public string Species;
        public Enums.ItemRarity Rarity;
        public int LevelUnlocked;
        public string Description;
        /// <summary>
        /// A cat can carry any number of traits, including none.
        /// </summary>
        public Enums.CatTrait[] Traits;
        public string ResourceTag;
        public string HairType;
        public string UpgradeItem1;
        public string UpgradeItem2;
        public Enums.CatIsActiveStatus IsActiveStatus;

        public Enums.CatObtainMethod ObtainMethod;
    }
}
