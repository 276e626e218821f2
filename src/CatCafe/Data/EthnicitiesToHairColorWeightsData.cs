/*
 * Per-ethnicity weights for seven hair colours, read through GetValue. Blue and Brown share
 * PartColor values with the eye weights. Colours with no field here, such as Green or Fair, return
 * weight 0.
 */
using System;
using CatCafe.Enums;

namespace CatCafe.Data
{
	[Serializable]
	public class EthnicitiesToHairColorWeightsData : ItemData
	{
		public Ethnicity Ethnicity;
		public int Black;
		public int Brown;
		public int Grey;
		public int Blond;
		public int Red;
		public int Pink;
		public int Blue;

		public int GetValue(PartColor color)
		{
			switch(color)
			{
				case PartColor.Black: return Black;
				case PartColor.Brown: return Brown;
				case PartColor.Grey: return Grey;
				case PartColor.Blond: return Blond;
				case PartColor.Red: return Red;
				case PartColor.Pink: return Pink;
				case PartColor.Blue: return Blue;
				default: return 0;
			}
		}
	}
} // namespace CatCafe.Data
