/*
 * Serializable per-item settings for cat sessions. Each item has a level plus one session length
 * and one heart reward for each rarity, read back through two lookups keyed by ItemRarity.
 */
using System;
using CatCafe.Enums;

namespace CatCafe.Data
{
    [Serializable]
    public class CatSessionData : ItemData
    {
        public int Level;

        /// <summary>
        /// Session lengths, read as seconds by GetSessionTimeForRarity.
        /// </summary>
        public long CommonTime;
        public long UncommonTime;
        public long RareTime;
        public long EpicTime;
        public long LegendaryTime;

        public long CommonHeartRewards;
        public long UncommonHeartRewards;
        public long RareHeartRewards;
        public long EpicHeartRewards;
        public long LegendaryHeartRewards;

        public TimeSpan GetSessionTimeForRarity(ItemRarity rarity)
        {
            // A rarity outside the five cases falls through with 0, giving TimeSpan.Zero. Example:
            // a RareTime of 300 returns a 5-minute TimeSpan.
            long time = 0;
            switch (rarity)
            {
                case ItemRarity.Common:
                    time = CommonTime;
                    break;

                case ItemRarity.Uncommon:
                    time = UncommonTime;
                    break;

                case ItemRarity.Rare:
                    time = RareTime;
                    break;

                case ItemRarity.Epic:
                    time = EpicTime;
                    break;

                case ItemRarity.Legendary:
                    time = LegendaryTime;
                    break;
            }

            return TimeSpan.FromSeconds(time);
        }

        public long GetHeartsForRarity(ItemRarity rarity)
        {
            // As above, an unmatched rarity yields 0 hearts.
            long hearts = 0;
            switch (rarity)
            {
                case ItemRarity.Common:
                    hearts = CommonHeartRewards;
                    break;

                case ItemRarity.Uncommon:
                    hearts = UncommonHeartRewards;
                    break;

                case ItemRarity.Rare:
                    hearts = RareHeartRewards;
                    break;

                case ItemRarity.Epic:
                    hearts = EpicHeartRewards;
                    break;

                case ItemRarity.Legendary:
                    hearts = LegendaryHeartRewards;
                    break;
            }

            return hearts;
        }
    }
}
