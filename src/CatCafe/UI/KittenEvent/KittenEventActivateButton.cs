/*
 * Each game tick, checks whether the player's kitten currency meets the event target from the
 * first misc config entry. When it does, it shows the sparkle child and rocks the button between
 * about +RotationalCap and -RotationalCap degrees. When it doesn't, it hides the sparkle and snaps
 * the rotation back to zero. The button registers for ticks when injected and unregisters when
 * destroyed. ActivateKittenEvent repeats the same affordability check before closing the item
 * windows and starting the event.
 */
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Interfaces;
using CatCafe.Managers;
using CatCafe.UI.Effects;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.KittenEvent
{
    public class KittenEventActivateButton : MonoBehaviour, IGameTickable
    {

        private ItemSelectionScrollViewManager _itemSelectionScrollViewManager;
        private InventoryManager _inventoryManager;
        private DataManager _dataManager;

        /// <summary>
        /// Direction flag for the rocking motion; true means the angle is currently increasing.
        /// </summary>
        private bool RotateClockwise = true;
        public float RotationalCap = 45f;
        public float RotationalSpeed = 10f;
        private GameObject _sparkle;
        private StartableManager _startableManager;
        private KittenEventManager _kittenEventManager;

        private void Awake() {
            // The "SparkleStars" child must exist, or this lookup throws before injection runs.
            _sparkle = transform.SearchForNamedChild("SparkleStars").gameObject;
        }

        [Inject]
        private void Initialise(ItemSelectionScrollViewManager itemSelectionScrollViewManager, InventoryManager inventoryManager, DataManager dataManager, StartableManager startableManager, KittenEventManager kittenEventManager) {
            _itemSelectionScrollViewManager = itemSelectionScrollViewManager;
            _inventoryManager = inventoryManager;
            _dataManager = dataManager;
            _startableManager = startableManager;
            _kittenEventManager = kittenEventManager;
            // Tick is called only after this registration, so the injected managers are already
            // set when it runs.
            _startableManager.RegisterForTickUpdates(this);

        }

        public void ActivateKittenEvent() {
            // CanAfford only tests the balance against the target here, so nothing happens below
            // the target.
            if (_inventoryManager.CanAfford(Currency.KittenCurrency, _dataManager.MiscConfigDB.Items[0].KittenModeTarget)) {
                _itemSelectionScrollViewManager.HideAllWindows();
                _kittenEventManager.StartKittenEvent();
            }
        }

        public void Tick() {
            if (_inventoryManager.CanAfford(Currency.KittenCurrency, _dataManager.MiscConfigDB.Items[0].KittenModeTarget)) {
                _sparkle.SetActive(true);
                if (RotateClockwise) {
                    transform.Rotate(Vector3.forward, RotationalSpeed * Time.deltaTime);
                    // eulerAngles.z wraps into 0–360, so -10 degrees reads as 350; both checks are
                    // needed to flip only on the positive side.
                    if (transform.rotation.eulerAngles.z >= RotationalCap) {
                        // Example with cap 45: z reaching 45.3 flips, but a wrapped 350 (which is
                        // also >= 45) is excluded because it is not below 314.
                        if (transform.rotation.eulerAngles.z < 360f - (RotationalCap + 1f)) {
                            RotateClockwise = false;
                        }
                    }
                } else {
                    transform.Rotate(Vector3.forward, -RotationalSpeed * Time.deltaTime);
                    // While rotating back, z passes 0 and wraps; the flip happens once it drops
                    // below 315, i.e. past -45.
                    if (transform.rotation.eulerAngles.z < 360f - RotationalCap) {
                        // Excludes the 0–46 band, so small positive angles on the way down, which
                        // are also below 315, don't flip early.
                        if (transform.rotation.eulerAngles.z > RotationalCap + 1f) {
                            RotateClockwise = true;
                        }
                    }
                }

            } else {
                _sparkle.SetActive(false);
                // Resets to upright so the button is level whenever the target is not met.
                transform.eulerAngles = Vector3.zero;
            }
        }

        void OnDestroy() {
            // Removes this from the tick list so Tick is not called on a destroyed object.
            _startableManager.UnregisterForTickUpdates(this);
        }
    }
}
