/*
 * Serializable tracker holding the current free deliveries and the time the last delivery arrived.
 * That DateTime is saved through a long proxy, written with ToBinary before serialization and read
 * back with FromBinary afterwards.
 */
using System;
using UnityEngine;

namespace CatCafe.Instances
{
    [Serializable]
    public class FreeDeliveryTrackerInstance : ISerializationCallbackReceiver {
        
        [NonSerialized]
        public DateTime LastDeliveryArrivedTime;
        public long LastDeliveryArrivedTimeProxy;


        public DeliveryProvider      CurrentDeliveries = new DeliveryProvider();

        public void OnAfterDeserialize()
        {
            LastDeliveryArrivedTime = DateTime.FromBinary(LastDeliveryArrivedTimeProxy);
        }

        public void OnBeforeSerialize()
        {
            LastDeliveryArrivedTimeProxy = LastDeliveryArrivedTime.ToBinary();
        }
    }
}
