/*
 * Opens the currency tooltip when the player starts a tap on this object. It shows the tooltip for
 * the Currency set on this object, at the object's world position. Before showing it, the class
 * sends a statistics event through StatisticsManager.
 */
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CatCafe.UI.ToolTip
{
    public class CurrencyTooltipTarget : InteractableBehaviour
    {
        public Currency Currency;

        //Dependecies
        private CurrencyTooltipController _currencyTooltipController;
        private StatisticsManager _statsManager;


        /// <summary>
        /// Resolving the dependicies as per Zenject DI
        /// </summary>
        [Inject]
        void Initialize(CurrencyTooltipController currencyTooltipController, StatisticsManager statsManager)
        {
            _currencyTooltipController = currencyTooltipController;
            _statsManager = statsManager;
        }

        public override void OnTapStart(PointerEventData data)
        {
            // The same CheckHeartsPanel event is sent whatever Currency this target holds, and no
            // extra data goes with it.
            _statsManager.SendEvent(TrackedEvent.CheckHeartsPanel, null);
            _currencyTooltipController.ShowMenu(Currency, this.transform.position);
        }
    }
}
