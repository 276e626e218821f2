/*
 * Serializable row with reward strings, a Special value and per-button costs.
 */
using CatCafe.Enums;
using System;

namespace CatCafe.Data
{
	[Serializable]
	public class CompartmentMGData : ItemData {
		public string[] Rewards;
		public int Special;
		public int[] ButtonCost;
	}
} // namespace CatCafe.Data
