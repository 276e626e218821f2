/*
 * Serializable save state for earned deliveries. It holds a version number, a delivery count, a
 * setup flag that starts true, two pools of delivery IDs with quantities, and a DeliveryProvider
 * for the delivery instances themselves. The DeliveryProvider type declared here is also used by
 * FreeDeliveryTrackerInstance.
 */
using System.Collections.Generic;

namespace CatCafe.Instances {

    [System.Serializable]
    public class EarnedDeliveryTrackerInstance {

        public int                              DeliveryVersionNumber;
        public int                              NumDeliveries;
        public bool                             firstTimeDeliverySetup = true;

        /// <summary>
        /// Both pools start empty rather than null, so callers can add entries to a fresh tracker
        /// straight away.
        /// </summary>
        public List<PooledEarnedDeliveryInstance> EarnedDeliveryPool = new List<PooledEarnedDeliveryInstance>();
        public List<PooledEarnedDeliveryInstance> BurntInDeliveryPool = new List<PooledEarnedDeliveryInstance>();

        public DeliveryProvider EarnedDeliveries = new DeliveryProvider();

    }

    [System.Serializable]
    public class PooledEarnedDeliveryInstance {
        public string DeliveryID;
        public int    PoolQuantity;

        public PooledEarnedDeliveryInstance() {
            
        }

        /// <summary>
        /// The single-ID constructor defaults the pool quantity to 1.
        /// </summary>
        public PooledEarnedDeliveryInstance(string deliveryID) {
            DeliveryID = deliveryID;
            PoolQuantity = 1;
        }

        public PooledEarnedDeliveryInstance(string deliveryID, int poolQuantity) {
            DeliveryID = deliveryID;
            PoolQuantity = poolQuantity;
        }


    }

    [System.Serializable]
    public class DeliveryProvider : ItemInstanceProvider<DeliveryInstance> {

    }

}
