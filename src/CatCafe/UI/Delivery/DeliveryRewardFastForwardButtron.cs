/*
 * On a plain tap, tells the DeliveryRewardContainer to fast-forward the reward card; vertical
 * drags go to the container's HandleDrag instead, and any drag since the last pointer down blocks
 * the fast-forward.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CatCafe.UI.Delivery
{

    public class DeliveryRewardFastForwardButtron : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        DeliveryRewardContainer _deliveryRewardContainer;

        bool _dragging;
        Vector2 _startPosition = Vector2.zero;

        [Inject]
        void Initialise(DeliveryRewardContainer deliveryRewardContainer)
        {
            _deliveryRewardContainer = deliveryRewardContainer;
        }

        public void FastForwardRewardCard()
        {
            if (!_dragging)
            {
                this._deliveryRewardContainer.FastForwardCard = true;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _dragging = false;
            _startPosition = eventData.position;
        }
        public void OnDrag(PointerEventData eventData)
        {
            _dragging = true;
            // Positive when the pointer has moved down the screen: a start y of 500 and a current
            // y of 420 give 80.
            var distance = _startPosition.y - eventData.position.y;
            _deliveryRewardContainer.HandleDrag(distance);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Sends zero on release, but _dragging stays true until the next pointer down, so a
            // tap that ends a drag is still blocked.
            _deliveryRewardContainer.HandleDrag(0);
        }
    }
}
