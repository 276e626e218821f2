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

            // The clamp keeps rarityNumber below the name count, so with numbering starting
            // at 0 the last value is the highest that Upgrade can return.
            int rarityAmount = Enum.GetNames(typeof(ItemRarity)).Length;

            // Prevents it from going over max
            if (rarityNumber >= rarityAmount)
            {
                rarityNumber = rarityAmount - 1;
            }

            return (ItemRarity)rarityNumber;
        }
    }
}
