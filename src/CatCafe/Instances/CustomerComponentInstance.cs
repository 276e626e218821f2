/*
 * Serializable record of one customer part by ID. Its mix list is excluded from serialization and
 * hidden in the Inspector, so both constructors create it empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Instances
{
	[System.Serializable]
	public class CustomerComponentInstance
	{
		public string PartID;
		[System.NonSerialized]
		[HideInInspector]
		public List<CustomerPartMixInstance> Mixes;
		
		public CustomerComponentInstance()
		{
			Mixes = new List<CustomerPartMixInstance>();
		}
		
		public CustomerComponentInstance(string partID)
		{
			this.PartID = partID;
			Mixes = new List<CustomerPartMixInstance>();
		}
	}
}
