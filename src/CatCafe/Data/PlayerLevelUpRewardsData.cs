/*
 * Serializable level-up reward row whose three reward strings Rewards gathers into a list.
 */
using System.Collections.Generic;

namespace CatCafe.Data
{
    [System.Serializable]
    public class PlayerLevelUpRewardsData : ItemData
    {
        public string Level;

		public string Reward1;

		public string Reward2;

		public string Reward3;

		public List<string> Rewards
		{
			get
			{
			// A new list is built on every read and keeps null or empty rewards, so it always has
			// exactly three entries.
			return new List<string>() { Reward1, Reward2, Reward3 };
			}
		}
    }
}
