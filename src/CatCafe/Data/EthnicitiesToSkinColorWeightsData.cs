/*
 * Per-ethnicity weights for four skin tones. GetValue returns 0 for every other PartColor value,
 * including hair-only colours like Blond.
 */
using System;
using CatCafe.Enums;

namespace CatCafe.Data
{
	[Serializable]
	public class EthnicitiesToSkinColorWeightsData : ItemData
	{
		public Ethnicity Ethnicity;
		public int Dark;
		public int Medium;
		public int Yellow;
		public int Fair;

		public int GetValue(PartColor color)
		{
			switch(color)
			{
				case PartColor.Dark: return Dark;
				case PartColor.Medium: return Medium;
				case PartColor.Yellow: return Yellow;
				case PartColor.Fair: return Fair;
				default: return 0;
			}
		}
	}
} // namespace CatCafe.Data
