/*
 * Tooltip that shows, for an event reward string, either a basket panel with fish and item counts
 * and a rarity sprite, or an item panel with a picture and description. The string overloads fill
 * a panel and then call the bool overloads, which activate one panel and switch the other off.
 * References are found in Start, so the Set methods depend on Start having run first.
 */
using CatCafe.UI.ToolTip;
using CatCafe.Instances;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Zenject;

namespace CatCafe.UI.InGameEvent
{
    public class EventRewardsTooltip : Tooltip
    {
        Transform _basketViewRoot, _itemViewRoot;
        Image _basketImage;
        Text _containsText, _fishText, _itemsText;
        Image _itemImage;
        Text _itemDescription;

        private DeliveryManager _deliveryManager;
        private ItemManager _itemManager;

        [Inject]
        public void Initialize(DeliveryManager deliveryManager, ItemManager itemManager) 
        {
            _deliveryManager = deliveryManager;
            _itemManager = itemManager;
        }

        public void Start()
        {
            GetReferences();
            SetColors();
        }

        public void GetReferences()
        {
            _basketViewRoot = transform.SearchForNamedChild("BasketView");
            _itemViewRoot = transform.SearchForNamedChild("ItemView");

            _basketImage = _basketViewRoot.SearchForNamedChild<Image>("BasketImage");
            _containsText = _basketViewRoot.SearchForNamedChild<Text>("Contains");
            _fishText = _basketViewRoot.SearchForNamedChild<Text>("Fish/FishValue");
            _itemsText = _basketViewRoot.SearchForNamedChild<Text>("Items/ItemsValue");

            _itemImage = _itemViewRoot.SearchForNamedChild<Image>("ItemImage");
            _itemDescription = _itemViewRoot.SearchForNamedChild<Text>("Description");
        }

        void SetColors()
        {
            var brownColor = ColourReference.GetColour(ColourEnum.BrownColourText);

            _itemDescription.color = brownColor;
            _itemsText.color = brownColor;
            _fishText.color = brownColor;
            _containsText.color = brownColor;

        }

        public void SetToBasketView(string reward)
		{
            // The basket type is the text after the last underscore: "A_B_C" gives index 4 and
            // type "C". With no underscore the index is 0 and the whole string is kept.
            int deliveryIndex = reward.LastIndexOfAny(new char[] { '_' }) + 1;
            string type = reward.Remove(0, deliveryIndex);

            var data = _deliveryManager.GetInstantBasket(type, false);
            var fish = _deliveryManager.GetAmountOfFishInDeliveryInstance(data);
            var items = _deliveryManager.GetTotalItemsInDelivery(data);

            _fishText.text = string.Format("{0} {1}", fish, _localizationManager.GetString("FISH"));
            _itemsText.text = string.Format("{0} {1}", items, _localizationManager.GetString("ITEM_PLURAL"));

            // Takes the second sprite of the array returned for the basket's rarity.
            _basketImage.sprite = _resourceManager.GetFrontAndBackSpritesFromBasketRarity(data.DeliveryItemData.Rarity)[1];

            SetToBasketView(true);
		}

		public void SetToItemView(string reward)
        {
            SetToItemView(true);

            // FURN is tested before CAT, so a string containing both is shown as furniture. A
            // string with neither keeps the previous picture but still sets the description.
            if (reward.Contains("FURN"))
            {
                _resourceManager.GetFurnitureSpriteIntoImage(reward, _itemImage);
            }
            else if (reward.Contains("CAT"))
            {
                // The cat name is the second underscore-separated part: "X_Y_Z" gives "Y".
                string catName = reward.Split('_')[1];
                _resourceManager.GetCatPortraitIntoImage(catName, _itemImage);
            }

            _itemDescription.text = _itemManager.GetItemDescFromItemID(reward);
        }

        /// <summary>
        /// Turning a panel on calls the other overload with false, which only hides that panel, so
        /// the pair never calls back and forth.
        /// </summary>
        public void SetToBasketView(bool active = true)
        {
            _basketViewRoot.gameObject.SetActive(active);

            if (active)
	            SetToItemView(false);
        }

        public void SetToItemView(bool active = true)
        {
            _itemViewRoot.gameObject.SetActive(active);

            if (active)
	            SetToBasketView(false);
        }
    }
}
