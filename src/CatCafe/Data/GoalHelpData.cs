/*
 * Serializable help entry for a goal type: a title plus arrays of description texts and sprite
 * names.
 */
using CatCafe.Enums;
using System;

namespace CatCafe.Data
{
	[Serializable]
	public class GoalHelpData : ItemData {
		public GoalType Type;
		public string Title;
		public string[] Descriptions;
		public string[] SpriteNames;
	}
} // namespace CatCafe.Data
