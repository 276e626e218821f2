/*
 * Serializable expansion area record holding only the level it requires.
 */
using System;
using UnityEngine;
using CatCafe.Enums;

namespace CatCafe.Data
{
	[Serializable]
	public class ExpansionAreaData : ItemData
	{		
		public int LevelRequired;
	}
} // namespace CatCafe.Data
