/*
 * Handles a button that dismisses every open tooltip in one call. It hides the general tooltips,
 * hides the currency tooltip menu and then deactivates the container object that Zenject supplies.
 */
using CatCafe.UIControllers;
using UnityEngine;
using Zenject;

namespace CatCafe.UI.ToolTip
{
    public class CloseTooltipsButton : MonoBehaviour
    {
        private TooltipController _tooltipController;
        private CurrencyTooltipController _currencyTooltipController;
        private CloseAllTooltipsContainer _closeAllTooltipsContainer;

        /// <summary>
        /// Resolving the dependicies as per Zenject DI 
        /// </summary>
        [Inject]
        void Initialise(CurrencyTooltipController currencyTooltipController,CloseAllTooltipsContainer closeAllTooltipsContainer, TooltipController tooltipController)
        {
            _currencyTooltipController = currencyTooltipController;
            _closeAllTooltipsContainer = closeAllTooltipsContainer;
            _tooltipController = tooltipController;
        }
        /// <summary>
        /// Initialise must run first. Before injection all three fields are null, so this call
        /// would throw a NullReferenceException.
        /// </summary>
        public void CloseAllTooltips()
        {
            _tooltipController.HideAllTooltips();
            _currencyTooltipController.HideMenu();
            _closeAllTooltipsContainer.gameObject.SetActive(false);
        }
    }
}
