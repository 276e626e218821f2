/*
 * Serializable delivery definition with pack, int rarity, time, type, contents, pool quantity and
 * XP.
 */
using CatCafe.Enums;
using System;

namespace CatCafe.Data
{
	[Serializable]
	public class DeliveryItemData : ItemData {
        public string PackID;
		public int Rarity;
        public int Time; 
		public int BurntInOrder;
		public DeliveryType DeliveryType;
		public string[] Contents;
		public int PoolQuantity;
		public int XP;
	}
} // namespace CatCafe.Data
