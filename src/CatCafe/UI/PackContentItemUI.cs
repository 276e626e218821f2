/*
 * Shows one entry of a pack's contents: a localised item or currency name, a quantity prefix when
 * there is more than one, and a matching sprite. The nested factory stores the item info and calls
 * Refresh straight away, so the child references that Awake looks up must already be set by then.
 */
using CatCafe.Instances;
using CatCafe.Localization;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using Zenject;
using UnityEngine.UI;

namespace CatCafe.UI
{
    public class PackContentItemUI : MonoBehaviour
    {
        #region Inspector

        #endregion
        #region Variables
        private Text _itemDescription;
        private LocalizedText _localizedItemDescription;
        private Image _currenyImage;

        public ItemInfoInstance ItemInfoInstance { get; set; }
        #endregion
        #region Cache
        // zenject
        private ResourceManager _resourceManager;

        #endregion

        #region Unity
        [Inject]
        void Initialize(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
        }
        void Awake()
        {
            _itemDescription = transform.SearchForNamedChild<Text>("QuantityText");
            _localizedItemDescription = _itemDescription.GetComponent<LocalizedText>();
            _currenyImage = transform.SearchForNamedChild<Image>("Image");
        }

        public void Refresh()
        {
            // The localisation key depends on item ID, type and currency together.
            string itemIDForText = _resourceManager.GetLocalizationKeyForItemOrCurrency(ItemInfoInstance.ItemID, ItemInfoInstance.ItemType, ItemInfoInstance.Currency);
            _localizedItemDescription.SetKeyAndUpdate(itemIDForText);

            // Example: quantity 2500 gives a prefix such as "2,500 " using the current culture's
            // group separator; a quantity of 1 or less adds nothing.
            string descriptionText = ItemInfoInstance.Quantity > 1 ? ItemInfoInstance.Quantity.ToString("n0") + " " : string.Empty;
            // Prepends to the label's current text rather than replacing it.
            _itemDescription.text = descriptionText + _itemDescription.text;

            // The sprite lookup receives a fresh instance built from the same four fields.
            ItemInfoInstance item = new ItemInfoInstance(ItemInfoInstance.ItemType, ItemInfoInstance.ItemID, ItemInfoInstance.Currency, ItemInfoInstance.Quantity);

            _currenyImage.sprite = _resourceManager.GetSpriteForInfoItem(item);
        }
        #endregion

        public class Factory : Factory<PackContentItemUI>
        {
            public PackContentItemUI Create(ItemInfoInstance itemInfoInstance)
            {
                PackContentItemUI packContentItem = base.Create();
                packContentItem.ItemInfoInstance = itemInfoInstance;
                packContentItem.Refresh();
                return packContentItem;
            }
        }
    }
}
