/*
 * Serializable list of goal instances with unclaimed rewards, starting empty.
 */
using System.Collections.Generic;
using System;

namespace CatCafe.Instances {
	
    [Serializable]
    public class UnclaimedGoalRewardsInstance {
        public List<GoalInstance> UnclaimedRewardList = new List<GoalInstance>();

        public UnclaimedGoalRewardsInstance() {

        }
    }
}
