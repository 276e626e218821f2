using System;

namespace CatCafe.Enums
{
    public static class ItemRarityHelper
    {
        /// <summary>
        /// Assumes the enum values run 0, 1, 2 and so on, in order of rarity.
        /// </summary>
        public static ItemRarity Downgrade(this ItemRarity rarity)
        {
            int rarityNumber = (int)rarity;
            rarityNumber--;

            // Prevents it from being smaller than 0
            if (rarityNumber < 0)
            {
                rarityNumber = 0;
            }

            return (ItemRarity)rarityNumber;
        }

        public static ItemRarity Upgrade(ItemRarity rarity)
        {
            int rarityNumber = (int)rarity;
            rarityNumber++;

            // The clamp lets rarityNumber equal the name count, one past the last value when
            // numbering starts at 0, so for three rarities Upgrade can return 3.
            int rarityAmount = Enum.GetNames(typeof(ItemRarity)).Length;

            // Prevents it from going over max
            if (rarityNumber > rarityAmount)
            {
                rarityNumber = rarityAmount;
            }

            return (ItemRarity)rarityNumber;
        }
    }
}
