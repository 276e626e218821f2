/*
 * Serializable item data for a kitten box: its current stage, which the behaviour reads to restore
 * its animation, and how many kittens it spawns.
 */
using System;
using CatCafe.Data;
using CatCafe.Enums;
using Runaway;
using UnityEngine;
using CatCafe.Behaviours;

namespace CatCafe.Instances
{
    [Serializable]
    public class KittenBoxInstance : ItemInstance
    {
	    public KittenBoxState KittenBoxState;
	    public int NumberOfKittens;
	    
		public KittenBoxInstance() : base() { }
	    public KittenBoxInstance(CatItemData catItemData) : base(catItemData) { }
    }
}
