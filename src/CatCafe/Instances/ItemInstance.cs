/*
 * Base saved state for world items. The behaviour and data links are runtime-only, and before
 * saving, the position is copied from the behaviour's transform if a behaviour is attached.
 */
using System;
using CatCafe.Behaviours;
using CatCafe.Data;
using UnityEngine;

namespace CatCafe.Instances
{
	[Serializable]
	public class ItemInstance : ISerializationCallbackReceiver
	{
		public string InstanceID;

		public string ItemID;

		public float PositionX;

		public float PositionY;

		public bool IsInWorld;

		[NonSerialized]
		public BehaviourBase Behaviour;

		[NonSerialized]
		public ItemData Data;

		protected ItemInstance()
		{
		}

		protected ItemInstance(ItemData itemData)
		{
			Data = itemData;
			ItemID = itemData.ID;
		}

		/// <summary>
		/// Links behaviour and instance both ways. It keeps an existing InstanceID unless forced,
		/// and otherwise assigns a new GUID.
		/// </summary>
		public void SetBehaviour(BehaviourBase behaviour, bool forceNewInstaceID = false)
		{
			Behaviour = behaviour;
			behaviour.ItemInstance = this;
			if (forceNewInstaceID || InstanceID == null || InstanceID == string.Empty)
			{
				InstanceID = Guid.NewGuid().ToString();
			}
		}

		public virtual void OnAfterDeserialize()
		{
		}

		public virtual void OnBeforeSerialize()
		{
			if (Behaviour != null)
			{
				PositionX = Behaviour.transform.position.x;
				PositionY = Behaviour.transform.position.y;
			}
		}
	}
}
