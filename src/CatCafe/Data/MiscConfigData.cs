/*
 * Serializable settings for hearts, kitten mode, hurry cost, version numbers, IAP gaps and
 * incentivised sharing, all kept as integers. Two properties turn the stored second counts into
 * TimeSpans.
 */
using System;
using UnityEngine;

namespace CatCafe.Data
{
    [Serializable]
    public class MiscConfigData : ItemData
    {
        #region Variables
        public int InitalHeartsForDelivery;
        public int HeartRequirementIncrementRate;
        public int HeartRequirementMaxCap;
        public int KittenModeTarget;
        public int KittenCurrencyRewardBasic;
        public int KittenCurrencyRewardMinigame;
        public int KittenModeEnabled;
        public int HurryValueInMinsOf1HC;
        public int DeliveryVersionNumber;
        public int ShopListingVersionNumber;
        public int TieredIAPGapTime;
        public int IncentivisedShareIntervalSeconds;
        public int IncentivisedShareReward;

        /// <summary>
        /// Reads TieredIAPGapTime as seconds: 90 gives a span of 1 minute 30 seconds.
        /// </summary>
        public TimeSpan TieredIAPTimeSpan
        {
            get
            {
                return TimeSpan.FromSeconds(TieredIAPGapTime);
            }
        }

        /// <summary>
        /// Reads IncentivisedShareIntervalSeconds as seconds: 3600 gives one hour.
        /// </summary>
        public TimeSpan IncentivisedShareInterval
        {
            get
            {
                return TimeSpan.FromSeconds(IncentivisedShareIntervalSeconds);
            }
        }
        #endregion
    }
}
