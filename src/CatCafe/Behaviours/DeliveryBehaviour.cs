/*
 * Subclass of BehaviourBase that adds no behaviour of its own, only a nested Zenject factory whose
 * Create spawns an instance and hands it to a DeliveryInstance.
 */
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using SpriteRenderer = UnityEngine.SpriteRenderer;

namespace CatCafe.Behaviours
{
    /// <summary>
    /// DeliveryBehaviours.
    /// </summary>
    public class DeliveryBehaviour : BehaviourBase
    {
        #region Factory

        /// <summary>
        /// The Factory.
        /// </summary>
        public class Factory : Factory<DeliveryBehaviour>
        {
            /// <summary>
            /// The initialiser.
            /// </summary>
            [Inject]
            public void Initialise()
            {

            }

            /// <summary>
            /// Create this instance.
            /// </summary>
            public DeliveryBehaviour Create(DeliveryInstance deliveryInstance)
            {
                var instance = base.Create();
				// Links the new behaviour to the delivery data before returning it, so callers
				// always receive an object already attached to its DeliveryInstance.
				deliveryInstance.SetBehaviour(instance, false);
                return instance;
            }
        }
        #endregion
    }
}
