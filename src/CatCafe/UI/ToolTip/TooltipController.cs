/*
 * Opens and closes generic tooltips, remembering each tooltip it has shown so HideAllTooltips can
 * play the hide effect on all of them. ShowMenu acts as a toggle. An already active tooltip is
 * hidden. Otherwise the tooltip becomes the current UI behaviour and is placed at the given
 * position, and the shared close-all container is enabled on the requested sorting layer and
 * order.
 */
using System;
using System.Collections.Generic;
using CatCafe.Managers;
using CatCafe.UIControllers;
using UnityEngine;
using Zenject;

namespace CatCafe.UI.ToolTip
{
    public class TooltipController : UIMenuController
    {
        private CloseAllTooltipsContainer _closeAllTooltipsContainer;

        private List<Tooltip> _tooltips;

        [Inject]
        private void Initialize(CloseAllTooltipsContainer closeAllTooltipsContainer)
        {
            this._closeAllTooltipsContainer = closeAllTooltipsContainer;

            this._tooltips = new List<Tooltip>();
        }
        
        /// <summary>
        /// With the defaults, the close-all container goes on the HUD sorting layer at order 805.
        /// </summary>
        public void ShowMenu(Tooltip tooltip, Vector2 position, string blockerLayer = "HUD", int orderInLayer = 805)
        {
            if (tooltip.gameObject.activeSelf)
            {
                this.HideTooltip(tooltip);
            }
            else
            {
                this.AppendNewTooltip(tooltip);
                SetUIBehaviour(tooltip);
                base.ShowMenu();
                this.ShowTooltip(tooltip, position);

                this._closeAllTooltipsContainer.gameObject.SetActive(true);
                
                this._closeAllTooltipsContainer.ParentCanvas.sortingLayerName = blockerLayer;
                this._closeAllTooltipsContainer.ParentCanvas.sortingOrder = orderInLayer;
            }
        }

        public void ShowTooltip(Tooltip tooltip, Vector2 position)
        {
            tooltip.ShowTooltip(position);
        }

        public void HideTooltip(Tooltip tooltip)
        {
            tooltip.DoHideTooltipEffect();
        }

        public void HideAllTooltips()
        {
            // Covers every tooltip registered so far, including ones already hidden, since nothing
            // in this class removes entries.
            foreach(Tooltip tooltip in this._tooltips)
            {
                this.HideTooltip(tooltip);
            }
        }
        
        private void AppendNewTooltip(Tooltip tooltip)
        {
            // The Contains check keeps each tooltip in the list once, however often it is shown.
            if (!this._tooltips.Contains(tooltip))
            {
                this._tooltips.Add(tooltip);
            }
        }
    }
}
