/*
 * Tooltip that explains either how to get an upgrade item or what hearts are. UpdateWithItem looks
 * up the item by the proxy's id in the upgrade database and uses its Name as the title's
 * localization key. SetupWithHearts sets the title by key but writes the description text straight
 * from the localization manager. Text colours are set once, in Awake.
 */
using CatCafe.Data;
using CatCafe.Localization;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI.ToolTip
{
    public class RequirementTooltip : Tooltip
    {
        private Text _titleText;
        private LocalizedText _localizedTitle;
        private Text _descriptionText;
        private LocalizedText _localizedDescription;

        void Awake()
        {
            Transform content = transform.SearchForNamedChild<Transform>("Content");

            _titleText = content.SearchForNamedChild<Text>("Title");
            _localizedTitle = _titleText.GetComponent<LocalizedText>();
            _descriptionText = content.SearchForNamedChild<Text>("Description");
            _localizedDescription = _descriptionText.GetComponent<LocalizedText>();

            // Colours are applied once here, since no later method changes them.
            SetColours();
        }


        private void SetColours()
        {
            var title = _titleText;
            var color = ColourReference.GetColour(ColourEnum.BrownColourText);
            _descriptionText.color = color;
            title.color = color;
        }

        public void UpdateWithItem(UpgradeItemProxy itemProxy)
        {
 
            var upgradeItem = _dataManager.CatUpgradeItemDB.GetByID(itemProxy.id);
            // The item's Name is passed as a localization key, not shown as literal text.
            _localizedTitle.SetKeyAndUpdate(upgradeItem.Name);
            _localizedDescription.SetKeyAndUpdate("ITEM_ACQUISITION_DESCRIPTION");
        }

        public void SetupWithHearts()
        {
            _localizedTitle.SetKeyAndUpdate("HEART_PLURAL");
            var heartsText = _localizationManager.GetString("CURRENCY_TOOLTIP_DEFAULT_HEARTS_POINT2");
            // The description is assigned as a finished string, not by setting a key on the
            // LocalizedText component.
            _descriptionText.text = heartsText;
        }
    }
}
