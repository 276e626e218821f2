/*
 * Lets a tap ask the enclosing DeliverySlot to collect its delivery.
 */
using UnityEngine;

namespace CatCafe.UI.Delivery
{
    public class DeliveryCollectButton : MonoBehaviour
    {
        DeliverySlot _deliverySlot;

        // Start is called before the first frame update
        void Start()
        {
            // The search begins at the parent, so a DeliverySlot on this object itself is not
            // found.
            _deliverySlot = transform.parent.GetComponentInParent<DeliverySlot>();
        }

        public void TapDeliveryCollectButton()
        {
            this._deliverySlot.CollectDelivery();
        }
    }
}
