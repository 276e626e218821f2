/*
 * Fills a small panel that lists what one delivery contains: a fish amount, an optional event
 * currency amount, the total item count and, for rarities other than common, the count of the
 * highest-rarity cards. The factory creates the panel and immediately calls
 * SetDeliverySlotFieldsForDeliveryID. That method reads the delivery record from DataManager and
 * asks DeliveryManager, IGEventManager, LocalizationManager and ResourceManager for each line.
 * Rows are shown or hidden per delivery, and CheckPadding runs last so the padding element
 * reflects the final row states. SetTextColor and SetSCTextMaxWidth are separate styling calls.
 */
using CatCafe.Enums;
using CatCafe.Localization;
using CatCafe.Managers;
using Runaway.Extensions;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Delivery
{
    public class DeliveryContentsInfo : MonoBehaviour
    {

        public class Factory : Factory<DeliveryContentsInfo>
        {
            public DeliveryContentsInfo Create(string deliveryID)
            {
                var _contentsInfo = Create();
                // The fields are filled straight after creation, so the child references from
                // Awake and the injected managers must already be in place.
                _contentsInfo.SetDeliverySlotFieldsForDeliveryID(deliveryID);
                return _contentsInfo;
            }
        }
        

        private Text _contains;
        private Transform _padding;

        private Transform _scReward;
        private Transform _eventCurrencyReward;
        private Transform _itemsReward;
        private Transform _rarityReward;

        private Text _scRewardText;
        private LocalizedText _localizedSCText;
        private Text _eventCurrencyText;
        private LocalizedText _localizedEventCurrencyText;
        private Text _itemsText;
        private LocalizedText _localizedItemsText;
        private Text _rarityText;
        private LocalizedText _localisedRarityText;

        private ResourceManager _resourceManager;
        private DataManager _dataManager;
        private DeliveryManager _deliveryManager;
        private LocalizationManager _localizationManager;
        private IGEventManager _igEventManager;

        [Inject]
        private void Initialise(
            ResourceManager resourceManager,
            DataManager dataManager,
            DeliveryManager deliveryManager,
            LocalizationManager localizationManager,
            IGEventManager igEventManager)
        {
            _resourceManager = resourceManager;
            _dataManager = dataManager;
            _deliveryManager = deliveryManager;
            _localizationManager = localizationManager;
            _igEventManager = igEventManager;
        }

        private void Awake()
        {
            GetReferences();
        }

        private void GetReferences()
        {
            _contains = transform.SearchForNamedChild<Text>("ContainsText");
            _padding = transform.SearchForNamedChild("Padding");

            _scReward = transform.SearchForNamedChild("SCReward");
            _eventCurrencyReward = transform.SearchForNamedChild("EventCurrencyReward");
            _itemsReward = transform.SearchForNamedChild("ItemsReward");
            _rarityReward = transform.SearchForNamedChild("RarityReward");

            // Each row's text and its LocalizedText component are looked up inside that row, so
            // every row needs its named text child carrying a LocalizedText.
            _scRewardText = _scReward.SearchForNamedChild<Text>("SCText");
            _localizedSCText = _scRewardText.GetComponent<LocalizedText>();

            _eventCurrencyText =_eventCurrencyReward.SearchForNamedChild<Text>("EventCurrencyText");
            _localizedEventCurrencyText = _eventCurrencyText.GetComponent<LocalizedText>();

            _itemsText = _itemsReward.SearchForNamedChild<Text>("ItemsText");
            _localizedItemsText = _itemsText.GetComponent<LocalizedText>();
            
            _rarityText = _rarityReward.SearchForNamedChild<Text>("RarityText");
            _localisedRarityText = _rarityText.GetComponent<LocalizedText>();
        }

        /// <summary>
        /// Applies one colour to every text on the panel, including the "contains" heading.
        /// </summary>
        public void SetTextColor(Color color)
        {
            _rarityText.color = color;
            _itemsText.color = color;
            _eventCurrencyText.color = color;
            _scRewardText.color = color;
            _contains.color = color;
        }
        
        public void SetSCTextMaxWidth(float width)
        {
            //When resizing text. we need to modify the position so the size change is origined from the center outwards, not the left edge.
            float widthDelta = _scRewardText.rectTransform.sizeDelta.x;
            // Example: a current width of 200 and a requested width of 260 give an expectedDelta
            // of 60.
            float expectedDelta = width - widthDelta;
            
            //We also need to apply the width delta to both the sizeDelta AND the pos

            _scRewardText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

            var anchoredPos = _scRewardText.rectTransform.anchoredPosition;
            // Moves the anchored x by half the width change: with a change of 60, x grows by 30,
            // and a narrower width gives a negative change that moves it the other way.
            anchoredPos.x = anchoredPos.x + (expectedDelta * 0.5f);
            _scRewardText.rectTransform.anchoredPosition = anchoredPos;
        }

        public void SetDeliverySlotFieldsForDeliveryID(string deliveryID)
        {
            // deliveryID must match an entry in DeliveryItemsDB, because every row below is built
            // from this record.
            var data = _dataManager.DeliveryItemsDB.GetByID(deliveryID);

            _localizedSCText.SetKeyAndUpdate("FISH");
            _scRewardText.text = data.Contents[0].Remove(0, 3) + " " + _scRewardText.text;

            _localizedSCText.SetKeyAndUpdate("FISH");
            // The text after the first three characters of the first contents entry is used as the
            // fish amount and is placed in front of the localized label.
            var fishAmount = data.Contents[0].Remove(0, 3);
            _scRewardText.text = fishAmount + " " + _scRewardText.text;

            //Currency
            EnableEventCurrencyField(false);

            // The currency row is hidden first and shown only when an event is active and names a
            // currency, so the row is off whenever either condition fails.
            if(_igEventManager.EventIsActive && _igEventManager.ActiveIGEvent.EventCurrencyName != null)
            {
                EnableEventCurrencyField(true);

                // Convert.ToInt32 throws on text that is not a whole number, so the fish amount
                // must parse here. The row then shows the minimum event currency gained for that
                // many fish, followed by the localized currency name.
                var convertedFishAmount = Convert.ToInt32(fishAmount);
                var currencyAmount = _igEventManager.GetMinimumEventCurrencyGainForSC(convertedFishAmount);
                var currencyKey = _localizationManager.GetString(_igEventManager.ActiveIGEvent.EventCurrencyName);

                _eventCurrencyText.text = currencyAmount + " " + currencyKey;
            }

            //Items
            _localizedItemsText.SetKeyAndUpdate("ITEM_PLURAL");
            // The "n0" format writes the item total with group separators and no decimals, for
            // example 1500 as 1,500 in an English culture.
            _itemsText.text = _deliveryManager.GetTotalItemsInDelivery(data).ToString("n0") + " " + _itemsText.text;

            //Rarity
            var cardString = _deliveryManager.GetStringOfHighestRarityCards(data);
            // The rarity and the count shown both come from the same highest-rarity card string.
            var rarity = _deliveryManager.GetRarityOfCard(cardString);
            
            // A common rarity leaves the text empty, which the check below turns into a hidden
            // row.
            if (rarity == ItemRarity.Common)
            {
                _rarityText.text = string.Empty;
            }
            else
            {
                var amount = _deliveryManager.GetAmountOfCard(cardString);
                
                _rarityText.text = amount + " " + _localizationManager.GetString(_resourceManager.GetLocalizationKeyFromRarity(rarity));
            }

            if (_rarityText.text == string.Empty)
            {
                _rarityReward.gameObject.SetActive(false);
            }
            else
            {
                _rarityReward.gameObject.SetActive(true);
            }

            // Runs after every row's visibility is set, since the padding depends on all four
            // rows.
            CheckPadding();
        }
        
        private void CheckPadding()
        {
            // Padding shows unless all four rows are active. For example, with the rarity row
            // hidden, shouldPadd is false and the padding element is enabled.
            bool shouldPadd = _scReward.gameObject.activeSelf &&
                              _eventCurrencyReward.gameObject.activeSelf &&
                              _itemsReward.gameObject.activeSelf &&
                              _rarityReward.gameObject.activeSelf;

            _padding.gameObject.SetActive(!shouldPadd);
        }

        private void EnableEventCurrencyField(bool fieldEnabled)
        {
            _eventCurrencyReward.gameObject.SetActive(fieldEnabled);
        }
    }
}
