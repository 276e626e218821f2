/*
 * Per-ethnicity weights for four eye colours. GetValue returns the weight for a PartColor, and any
 * colour without a field here gets 0.
 */
using System;
using CatCafe.Enums;

namespace CatCafe.Data
{
	[Serializable]
	public class EthnicitiesToEyeColorWeightsData : ItemData
	{
		public Ethnicity Ethnicity;
		public int Blue;
		public int Brown;
		public int Green;
		public int Dark;

		public int GetValue(PartColor color)
		{
			switch(color)
			{
				case PartColor.Blue: return Blue;
				case PartColor.Brown: return Brown;
				case PartColor.Green: return Green;
				case PartColor.Dark: return Dark;
				default: return 0;
			}
		}
	}
} // namespace CatCafe.Data
