/*
 * Serializable upgrade item with name, description, rarity, path, and separate base and sale
 * prices.
 */
using System;
using CatCafe.Enums;

namespace CatCafe.Data
{
    [Serializable]
    public class CatUpgradeItemData : ItemData
    {
        public string Name;
        public string Description;
        public ItemRarity Rarity;
        public string Path;
        public int BasePrice;
        public int SalePrice;
    }
}
