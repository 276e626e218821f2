/*
 * When tapped, toggles the extra info of the enclosing DeliverySlot, and sets its CustomButton to
 * play the short slide-in sound.
 */
using UnityEngine;
using CatCafe.UI.UIButton;
using CatCafe.Enums;

namespace CatCafe.UI.Delivery
{
    public class DeliveryInfoButton : MonoBehaviour
    {
        CustomButton _button;
        DeliverySlot _deliverySlot;

        // Start is called before the first frame update
        void Start()
        {
            // The lookup starts at the parent and skips this object, and it must run before any
            // tap.
            _deliverySlot = transform.parent.GetComponentInParent<DeliverySlot>();
            _button = GetComponent<CustomButton>();
            _button.SetAudioEvent(AudioEvent.SlideInShort);
        }

        public void TapDeliveryInfoButton()
        {
            this._deliverySlot.ToggleMoreInfo();
        }
    }
}
