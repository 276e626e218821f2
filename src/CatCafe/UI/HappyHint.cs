/*
 * Shows a hint panel only while the player's level is from 3 up to, but not including, 9, or while
 * no delivery has been earned yet. Visibility is checked on Start and again whenever
 * InventoryManager reports XP gained, by activating or deactivating this game object. SetHintType
 * picks the localized text for a hint, but while no deliveries are earned it always shows one
 * fixed tip instead. On iPhone X devices, Awake resizes and moves the panel using the two public
 * fields.
 */
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Localization;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI
{
    public class HappyHint: MonoBehaviour
    {
        UnityEngine.UI.Text _descriptionText;
        LocalizedText _localizedDescription;


        InventoryManager _inventoryManager;
        DeviceManager _deviceManager;
        DeliveryManager _deliveryManager;


        /// <summary>
        /// Records the last type passed to SetHintType; it is not updated while no deliveries are
        /// earned.
        /// </summary>
        [HideInInspector]
        public HappyHintEnum CurrentHintType;

        public const float HAPPY_HINT_LEVEL_MIN = 3.0f;
        public const float HAPPY_HINT_LEVEL_MAX = 9.0f;

        /// <summary>
        /// Only the y of IPhoneXSize is used, as the panel height.
        /// </summary>
        public Vector2 IPhoneXSize = new Vector2(0.0f,0.0f);
        public float IPhoneXPostitionYOffset;

        [Inject]
        void Initialize(InventoryManager inventoryManager, DeviceManager deviceManager, DeliveryManager deliveryManager)
        {
            _inventoryManager = inventoryManager;
            _deviceManager = deviceManager;
            _deliveryManager = deliveryManager;
            _inventoryManager.OnPlayerGainedXP += HandlePlayerGainedXP;  
        }

        void HandlePlayerGainedXP(float level)
        {
            // The passed level is ignored; the check reads the level again from InventoryManager.
            this.updateIfShouldShowHappyHints();
        }

        void HandleDeliveriesModified(DeliveryInstance[] deliveryInstanceModified, bool animate)
        {
            this.updateIfShouldShowHappyHints();
        }


        void updateIfShouldShowHappyHints()
        {
            float currentPlayerLevel = _inventoryManager.GetPlayerLevel();
            // Example: level 8.9 is inside the range and 9.0 is not; level 2 with no earned
            // deliveries still shows the panel because of the next line.
            bool withinHappyRange = currentPlayerLevel >= HAPPY_HINT_LEVEL_MIN && currentPlayerLevel < HAPPY_HINT_LEVEL_MAX;

            //if there are no deliveries, show this one to help the player know what to do!
            withinHappyRange = withinHappyRange || !_deliveryManager.EarnedDeliveries.Any();
            
            
            // Deactivating hides the whole panel, including its children.
            transform.gameObject.SetActive(withinHappyRange);
        }

        void Start()
        {
            updateIfShouldShowHappyHints();
        }

        void Awake()
        {
            _descriptionText = transform.SearchForNamedChild<UnityEngine.UI.Text>("Description");
            _localizedDescription = _descriptionText.GetComponent<LocalizedText>();

            // _deviceManager must already be injected when Awake runs.
            if(_deviceManager.IsiPhoneX)
            {
                GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, IPhoneXSize.y);
                transform.localPosition = new Vector3(transform.localPosition.x, IPhoneXPostitionYOffset, transform.localPosition.z);
            }
        }

        public void SetHintType(HappyHintEnum hintType)
        {
            // Returns early when Awake has not found a LocalizedText on the Description child.
            if(_localizedDescription == null) { return; }


            if(!_deliveryManager.EarnedDeliveries.Any())
            {
                _localizedDescription.SetKeyAndUpdate("HOT_TIP_11"); //custom specific one no deliveries yet
                return;
            }

            // Enum values without a case below are still recorded, but they leave the text as it
            // was.
            CurrentHintType = hintType;
            switch (hintType)
            {
                case HappyHintEnum.Currencies:
                    _localizedDescription.SetKeyAndUpdate("HOT_TIP_1");
                    break;
                case HappyHintEnum.CatDetail:
                    _localizedDescription.SetKeyAndUpdate("HOT_TIP_2");
                    break;
                case HappyHintEnum.Pairing:
                    _localizedDescription.SetKeyAndUpdate("HOT_TIP_3");
                    break;
                case HappyHintEnum.XP:
                    _localizedDescription.SetKeyAndUpdate("HOT_TIP_4");
                    break;
                case HappyHintEnum.Hint5:
                    _localizedDescription.SetKeyAndUpdate("HOT_TIP_5");
                    break;
                case HappyHintEnum.Hint6:
                    _localizedDescription.SetKeyAndUpdate("HOT_TIP_6");
                    break;
                case HappyHintEnum.Hint7:
                    _localizedDescription.SetKeyAndUpdate("HOT_TIP_7");
                    break;
                case HappyHintEnum.Hint8:
                    _localizedDescription.SetKeyAndUpdate("HOT_TIP_8");
                    break;
                case HappyHintEnum.Hint9:
                    _localizedDescription.SetKeyAndUpdate("HOT_TIP_9");
                    break;
                case HappyHintEnum.Hint10:
                    _localizedDescription.SetKeyAndUpdate("HOT_TIP_10");
                    break;
            }

        }
    }
}
