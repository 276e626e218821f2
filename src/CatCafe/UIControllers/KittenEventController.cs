/*
 * Menu controller for the kitten event, exposing entry points for the bar, the button and the
 * countdown. Showing and hiding the menu defer to the UIMenuController base.
 */
using System;
using CatCafe.UI.KittenEvent;
using Zenject;

namespace CatCafe.UIControllers
{
    public class KittenEventController : UIMenuController
    {
        [Inject]
        public void Initialise() {

        }

        public void ShowKittenEventBar() {
        }

        public void HideKittenEventBar() {
        }

        public void ShowKittenEventButton() {
        }

        public void HideKittenEventButton() {
        }

        public void BeginEventCountdown(TimeSpan time) {
        }

        public override void ShowMenu() {
            base.ShowMenu();
        }

        public override void HideMenu() {
            base.HideMenu();

        }
    }

}
