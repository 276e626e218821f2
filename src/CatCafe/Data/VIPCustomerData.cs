/*
 * Serializable VIP customer definition: identity and occupation ID, four description lines, four
 * desired cat traits, appearance parts, and the level at which the customer unlocks.
 */
using System;
using System.Collections.Generic;
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Data
{
	[System.Serializable]
	public class VIPCustomerData : ItemData
	{
		public string Name;
		public bool IsMale;
		public int Age;
		public string OccupationID;
		public Ethnicity Ethnicity;
		public string Description1;
		public string Description2;
		public string Description3;
		public string Description4;
		public CatTrait DesiredTrait1;
		public CatTrait DesiredTrait2;
		public CatTrait DesiredTrait3;
		public CatTrait DesiredTrait4;
		public List<Instances.CustomerComponentInstance> Parts;
		public int LevelUnlocked;
	}
}
