/*
 * Serializable upgrade row for one Level. For each of five rarities, from Common to Legendary, it
 * lists how many of a first and a second item are needed, plus the SC and hearts needed and the XP
 * granted. SC and XP are long; item and heart counts are int.
 */
using System;
using UnityEngine;
using CatCafe.Enums;

namespace CatCafe.Data
{
	[Serializable]
	public class CatUpgradeData : ItemData
	{		
		public int Level;
		public int FirstItemCommonsRequired;
		public int FirstItemUncommonsRequired;
		public int FirstItemRaresRequired;
		public int FirstItemEpicsRequired;
		public int FirstItemLegendaryRequired;
		public int SecondItemCommonsRequired;
		public int SecondItemUncommonsRequired;
		public int SecondItemRaresRequired;
		public int SecondItemEpicsRequired;
		public int SecondItemLegendaryRequired;
		public long CommonSCRequired;
		public long UncommonSCRequired;
		public long RareSCRequired;
		public long EpicSCRequired;
		public long LegendarySCRequired;
		public long CommonXPGranted;
		public long UncommonXPGranted;
		public long RareXPGranted;
		public long EpicXPGranted;
		public long LegendaryXPGranted;
		public int CommonHeartsRequired;
		public int UncommonHeartsRequired;
		public int RareHeartsRequired;
		public int EpicHeartsRequired;
		public int LegendaryHeartsRequired;
	}
} // namespace CatCafe.Data
