/*
 * Serializable progress for the current event: its ID, currency held, completion count, claimed
 * reward indices and an ownership flag.
 */
using System;
using System.Collections.Generic;

namespace CatCafe.Instances
{
    [Serializable]
    public class IGEventTrackerInstance {
        public string               CurrentEventID;
        public int                  CurrentEventCurrencyQuantity;
        public int                  NumCompletions;

        public List<int>            RewardsClaimedIndices;
        public bool                 PlayerAlreadyOwnedUniqueMaxTierReward;

        /// <summary>
        /// The claimed-indices list is created here, so a newly built tracker starts with an empty
        /// list.
        /// </summary>
        public IGEventTrackerInstance() {
            RewardsClaimedIndices = new List<int>();
        }
    }
}
