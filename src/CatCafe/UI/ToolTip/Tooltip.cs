/*
 * Base tooltip for the UI. Injection stores the shared managers that subclasses use to build their
 * text. ShowTooltip moves the tooltip to the given position, then grows it from scale 0.1 to 1
 * with an overshoot ease and plays a swoosh-in sound. DoHideTooltipEffect runs only on an active
 * tooltip: it shrinks the tooltip to zero with a swoosh-out sound and calls HideMenu once the
 * shrink ends.
 */
using CatCafe.Enums;
using CatCafe.Managers;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace CatCafe.UI.ToolTip
{
    public class Tooltip : UIBehaviour 
    {
        protected ResourceManager _resourceManager;
        protected InputBlockerManager _inputBlockerManager; 
        protected ItemSelectionScrollViewManager _scrollViewManager; 
        protected InventoryManager _inventoryManager; 
        protected WorldManager _worldManager;
        protected AudioManager _audioManager;
        protected LocalizationManager _localizationManager;
        protected DataManager _dataManager;

        [Inject]
        protected void Initialize(ResourceManager resourceManager, InputBlockerManager inputBlockerManager, 
            ItemSelectionScrollViewManager scrollViewManager,
            InventoryManager inventoryManager, WorldManager worldManager,
            AudioManager audioManager, LocalizationManager localizationManager,
            DataManager dataManager
        )
        {
            _resourceManager = resourceManager;
            _inputBlockerManager = inputBlockerManager;
            _scrollViewManager = scrollViewManager;
            _inventoryManager = inventoryManager;
            _worldManager = worldManager;
            _audioManager = audioManager;
            _localizationManager = localizationManager;
            _dataManager = dataManager;
        }

        public virtual void ShowTooltip(Vector2 position)
        {
            // The Vector2 converts to a Vector3 with z set to 0.
            transform.position = position;

            DoShowTooltipEffect();
        }

        public void DoShowTooltipEffect()
        {
            // The two-argument Vector3 leaves z at 0. DOScale with a single float then tweens all
            // three axes to 1 over 0.3 seconds.
            gameObject.transform.localScale = new Vector3(0.1f, 0.1f);
            _audioManager.PlaySFX(AudioEvent.SwooshIn);

            Sequence scaleSequence = DOTween.Sequence();
            scaleSequence.Append(gameObject.transform.DOScale(1.0f, 0.3f).SetEase(Ease.OutBack));
        }

        public void DoHideTooltipEffect()
        {
            // An inactive tooltip is skipped, so hiding it again plays no sound and starts no
            // tween.
            if (IsActive)
            {
            _audioManager.PlaySFX(AudioEvent.SwooshOut);
                Sequence scaleSequence = DOTween.Sequence();
                scaleSequence.Append(gameObject.transform.DOScale(0f, 0.3f).SetEase(Ease.InBack));
                // HideMenu runs only after the 0.3 second shrink finishes, so the tooltip stays on
                // screen while it animates out.
                scaleSequence.OnComplete(() => { HideMenu(); });
            }
        }
    }
}
