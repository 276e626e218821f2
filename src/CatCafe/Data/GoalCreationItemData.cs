/*
 * Serializable goal template: type, collect currency, reward type, and min/max bounds for reward
 * and target.
 */
using CatCafe.Enums;
using System;

namespace CatCafe.Data
{
	[Serializable]
	public class GoalCreationItemData : ItemData {
		public GoalType GoalType;
		public Currency CollectType;
		public string RewardType;
		public int MinReward;
		public int MaxReward;
		public int MinTarget;
		public int MaxTarget;
	}
} // namespace CatCafe.Data
