/*
 * A tappable arrow that reports its PartChangeAmount to any subscribed handler; PartController
 * subscribes to both of its arrows.
 */
using CatCafe.Behaviours;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CatCafe.CustomerViewer
{
	public class ChangePartButton : InteractableBehaviour
	{
        public delegate void OnPartChangedHandler(int delta);
        public OnPartChangedHandler OnPartChanged;

        public int PartChangeAmount;

        public override void OnTapStart(PointerEventData data)
        {
            // The sign of PartChangeAmount sets which way the subscriber steps through parts.
            OnPartChanged(PartChangeAmount);
        }
	}
}
