/*
 * When tapped, forwards to the HandleInput of its assigned DeliverySlot, and once Start runs, sets
 * its CustomButton to play the start-basket sound.
 */
using UnityEngine;
using Zenject;

using CatCafe.UI.Delivery;
using CatCafe.Events;
using CatCafe.Managers;
using CatCafe.UI.UIButton;
using CatCafe.Enums;

namespace CatCafe.UI.Delivery
{
    public class DeliveryStartButton : MonoBehaviour
    {
        DeliverySlot _deliverySlot;
        DeliveryContainer _deliveryContainer;
        StatisticsManager _statsManager;
        CustomButton _button;

        public int mySlot
        {
            get => _deliverySlot.SlotIndex;

            private set => mySlot = value;
        }

        [Inject]
        public void Initialise(DeliveryContainer deliveryContainer, StatisticsManager statsManager)
        {
            _deliveryContainer = deliveryContainer;
            _statsManager = statsManager;
        }

        private void Start()
        {
            _button = GetComponent<CustomButton>();
            _button.SetAudioEvent(AudioEvent.StartDeliveryBasket);
        }

        /// <summary>
        /// Binds this button to one slot; mySlot then reads that slot's index.
        /// </summary>
        public void SetDeliverySlot(DeliverySlot slot)
        {
            _deliverySlot = slot;
        }

        /// <summary>
        /// Unlike DeliverySlotButton there is no null check, so SetDeliverySlot must be called
        /// before the first tap.
        /// </summary>
        public void OnTap()
        {
            _deliverySlot.HandleInput();
        }
    }
}
