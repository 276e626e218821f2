/*
 * Serializable save record for a delivery item, extending ItemInstance. DeliveryItemData and
 * DeliveryOpenStartTime are skipped by serialization, and the open time round-trips through a long
 * proxy written in OnBeforeSerialize and read back in OnAfterDeserialize. DateTime.ToBinary keeps
 * the DateTime's Kind, so it survives a save and load.
 */
using System;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Interfaces;
using CatCafe.Managers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;

namespace CatCafe.Instances
{
	/// <summary>
	/// A delivery instance.
	/// </summary>
	[Serializable]
	public class DeliveryInstance : ItemInstance
	{
		public string DeliveryID;
		public string PackID;
		public bool TimerIsCountingDown;
		public bool IsOpenable;
		public bool IsOpening;
		public bool IsReadyToOpen;
		public bool IsStored;
		public int SlotIndex;
		public bool IsInstantBasket;
		public bool IsEventBasket;
		public int DeliverySlot;
		public bool IsFreeDelivery;
		[NonSerialized]
		public DeliveryItemData DeliveryItemData;

		[NonSerialized]
		public DateTime DeliveryOpenStartTime;
		public long DeliveryOpenStartTimeProxy;

		public DeliveryInstance() 
		{
		}

		public DeliveryInstance(DeliveryItemData deliveryItemData, int slotIndex = 0)
		{
			DeliveryItemData = deliveryItemData;
			SlotIndex = slotIndex;
			// With null data both IDs stay null; otherwise DeliveryID and PackID both take the
			// data's ID.
			if (deliveryItemData != null) DeliveryID = PackID = deliveryItemData.ID;

            TimerIsCountingDown = false;
		}

		#region ISerialize methods

		public override void OnBeforeSerialize()
		{
			base.OnBeforeSerialize();
			DeliveryOpenStartTimeProxy = DeliveryOpenStartTime.ToBinary();
		}

		public override void OnAfterDeserialize()
		{
			base.OnAfterDeserialize();
			// A proxy of 0 gives back DateTime's default value.
			DeliveryOpenStartTime = DateTime.FromBinary(DeliveryOpenStartTimeProxy);
		}

		#endregion
	}
}
