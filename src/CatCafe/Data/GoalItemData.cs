/*
 * Serializable goal definition with fields for several goal kinds: cat, trait, currency, basket
 * rarity, minigame and tracked event. It also holds a float Amount, reward, description, icon, a
 * solo flag, and VarInt and VarString.
 */
using CatCafe.Enums;
using System;

namespace CatCafe.Data
{
	[Serializable]
	public class GoalItemData : ItemData {
		public GoalType Type;
		public string CatID;
		public CatTrait Trait;
		public Currency CollectType;
		public ItemRarity BasketRarity;
		public float Amount;
		public string RewardType;
		public string Description;
		public IconSpriteType GoalIcon;
		public MinigameType Minigame;
		public TrackedEvent EventType;
		public bool SoloGoal;
		public int VarInt;
		public string VarString;
	}
} // namespace CatCafe.Data
