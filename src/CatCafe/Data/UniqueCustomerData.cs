/*
 * Serializable definition of a unique customer: name, gender flag, occupation, appearance parts
 * and the cat trait they want.
 */
using System.Collections.Generic;
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Data
{
	[System.Serializable]
	public class UniqueCustomerData : ItemData
	{
		public string Name;
		public bool IsMale;
		public string Occupation;
		public List<Instances.CustomerComponentInstance> Parts;
		public CatTrait DesiredTrait;
	}
}
