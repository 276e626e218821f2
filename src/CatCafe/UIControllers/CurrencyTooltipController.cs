/*
 * Shows the single currency tooltip, registered with the back-button manager as "CurrencyTooltip"
 * with value 100. Tapping the same currency while the tooltip is visible hides it. Any other
 * currency re-targets the tooltip, shows it and enables the close-all container.
 */
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UI.ToolTip;
using UnityEngine;
using Zenject;

namespace CatCafe.UIControllers
{
	public class CurrencyTooltipController : UIMenuController
	{
		private CurrencyTooltip _currencyTooltip;
		private CloseAllTooltipsContainer _closeAllTooltipsContainer;
		private ItemSelectionScrollViewManager _itemSelectionScrollViewManager;


		[Inject]
		private void Initialize(CurrencyTooltip currencyTooltip, CloseAllTooltipsContainer closeAllTooltipsContainer, ItemSelectionScrollViewManager itemSelectionScrollViewManager, BackButtonManager backButtonManager)
		{
			this._currencyTooltip = currencyTooltip;
			this._closeAllTooltipsContainer = closeAllTooltipsContainer;
			this._itemSelectionScrollViewManager = itemSelectionScrollViewManager;

			SetUIBehaviour(_currencyTooltip);
			InitialiseBackButton(backButtonManager, "CurrencyTooltip", 100);
		}

		public void ShowMenu(Currency currency, Vector2 position)
		{
			// Tooltips are suppressed entirely while the item selection scroll view is open.
			if (_itemSelectionScrollViewManager.IsItemSelectionScrollviewOpen())
				return;

			if(currency == _currencyTooltip.CurrentCurrency && this._currencyTooltip.gameObject.activeSelf)
			{
				HideMenu();
			}
			else
			{
				base.ShowMenu();
				_currencyTooltip.ShowTooltip(currency, position);
				_closeAllTooltipsContainer.gameObject.SetActive(true);
			}
		}

		public override void HideMenu()
		{
			// Only clears IsShowing and plays the tooltip's hide effect; the base hide is not
			// called.
			IsShowing = false;
			_currencyTooltip.DoHideTooltipEffect();
		}
	}
}
