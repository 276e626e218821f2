using CatCafe.Data;
using CatCafe.Localization;
using CatCafe.Managers;
using CatCafe.UI.ToolTip;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI
{
    /// <summary>
    /// One upgrade item a cat needs for its next level: the item's icon and owned/required count,
    /// coloured once enough are owned. Tapping it shows the item in the requirement tooltip.
    /// </summary>
    public class CatLevelUpRequirement : MonoBehaviour, IPointerClickHandler
    {
        public class Factory : Factory<CatLevelUpRequirement>
        {
            public CatLevelUpRequirement Create(Transform parent, int siblingIndex)
            {
                CatLevelUpRequirement requirement = base.Create();
                requirement.transform.SetParent(parent, false);
                requirement.transform.SetSiblingIndex(siblingIndex);
                return requirement;
            }
        }

        private Image _icon;
        private Text _amountText;
        private Text _nameText;
        private LocalizedText _localizedName;
        private string _itemID;

        private RequirementTooltip _tooltip;
        private UpgradeItemProxy _item;

        private ResourceManager _resourceManager;
        private DataManager _dataManager;
        private TooltipController _tooltipController;

        [Inject]
        private void Initialise(ResourceManager resourceManager, DataManager dataManager, TooltipController tooltipController)
        {
            _resourceManager = resourceManager;
            _dataManager = dataManager;
            _tooltipController = tooltipController;

            _icon = transform.SearchForNamedChild<Image>("Icon");
            _amountText = transform.SearchForNamedChild<Text>("Amount");
            _nameText = transform.SearchForNamedChild<Text>("Name");
            _localizedName = _nameText.GetComponent<LocalizedText>();
            _nameText.gameObject.SetActive(false);
        }

        public void SetTooltip(RequirementTooltip tooltip, UpgradeItemProxy item)
        {
            _tooltip = tooltip;
            _item = item;
        }

        /// <summary>
        /// The count is capped at the requirement, so 7 owned of 5 needed reads 5/5.
        /// </summary>
        public void SetItemRequirement(string itemID, long currentAmount, long requiredAmount)
        {
            _itemID = itemID;
            _resourceManager.GetSpriteFromUpgradeItemIntoImage(itemID, _icon);
            _amountText.text = System.Math.Min(currentAmount, requiredAmount) + "/" + requiredAmount;
            _amountText.color = ColourReference.GetColour(currentAmount >= requiredAmount ? ColourEnum.CompleteBar : ColourEnum.IncompleteBar);
        }

        /// <summary>
        /// The detail view (the cat info panel) also names the item under its icon.
        /// </summary>
        public void SetDetailView()
        {
            _nameText.gameObject.SetActive(true);
            _localizedName.SetKeyAndUpdate(_dataManager.CatUpgradeItemDB.GetByID(_itemID).Name);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _tooltip.UpdateWithItem(_item);
            _tooltipController.ShowMenu(_tooltip, transform.position);
        }
    }
}
