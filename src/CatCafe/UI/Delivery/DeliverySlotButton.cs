/*
 * Passes taps to the DeliverySlot assigned through SetDeliverySlot and exposes that slot's index
 * as mySlot; a tap before any slot is assigned does nothing.
 */
using UnityEngine;
using Zenject;

using CatCafe.UI.Delivery;
using CatCafe.Events;

namespace CatCafe.UI.Delivery
{
    public class DeliverySlotButton : MonoBehaviour
    {
        DeliverySlot _deliverySlot;
        DeliveryContainer _deliveryContainer;

        public int mySlot
        {
            get => _deliverySlot.SlotIndex;

            private set => mySlot = value;
        }

        [Inject]
        public void Initialise(DeliveryContainer deliveryContainer)
        {
            _deliveryContainer = deliveryContainer;
        }


        /// <summary>
        /// Can be called again to point the button at a different slot; later taps go to the new
        /// one.
        /// </summary>
        public void SetDeliverySlot(DeliverySlot slot)
        {
            _deliverySlot = slot;

        }

        public void TapDeliveryButton()
        {
            if (_deliverySlot != null)
            {
                _deliverySlot.HandleInput();
            }

        }
    }
}
