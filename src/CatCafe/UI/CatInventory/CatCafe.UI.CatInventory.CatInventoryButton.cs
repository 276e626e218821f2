/*
 * A cat inventory menu button whose icon combines two states. The alert state is driven by the cat
 * manager's upgrade-availability event, and the highlighted state is set through
 * SetButtonHighlightStatus. A highlight change swaps the sprite at once. An alert change records
 * the new state first and then plays a paw-and-dust animation that reveals it; it also turns the
 * cat hint soft guidance on after a delay, or off. Tapping hides the cat info view and resets the
 * inventory menu if that view is showing; otherwise it reports the click to the menu manager.
 */
using System.Collections;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UI.CatInventory;
using CatCafe.UIControllers;
using Runaway.Extensions;
using UnityEngine;
using DG.Tweening;
using Zenject;

namespace CatCafe.UI.CatInventory
{
    public class CatInventoryButton : MenuButtonBase
    {
        //Used to define when we should start soft guidance.
        private const float CAT_INVENTORY_SOFT_GUIDANCE_DELAY = 5;

        #region Cat Inventory Icons
        /// <summary>
        /// The source of truth for both states; the four constants below name its possible values.
        /// </summary>
        private IconSpriteType _currentIcon = IconSpriteType.CatInventoryNormal;

        private const IconSpriteType _defaultNormalCatIcon = IconSpriteType.CatInventoryNormal;
        private const IconSpriteType _defaultHighlightedCatIcon = IconSpriteType.CatInventoryNormalHighlighted;
        private const IconSpriteType _alertNormalCatIcon = IconSpriteType.CatInventoryAlert;
        private const IconSpriteType _alertHighlightedCatIcon = IconSpriteType.CatInventoryAlertHighlighted;

        private Sprite _defaultNormalCatSprite;
        private Sprite _defaultHighlightedCatSprite;
        private Sprite _alertNormalCatSprite;
        private Sprite _alertHighlightedCatSprite;
        #endregion

        private GameObject _catPaw;
        private UnityEngine.UI.Image _catImage;
        private ParticleSystem _ps;

        private ResourceManager _resourceManager;
        private CatManager _catManager;
        private MenuManager _menuManager;
        private HintsManager _hintsManager;
        
        private CatInfoController _catInfoController;

        /// <summary>
        /// Zenject calls this with the dependencies. It subscribes to OnCatUpgradeStatusChanged, so
        /// each upgrade-status change runs SetButtonAlertStatus, and it caches one sprite per icon
        /// state.
        /// </summary>
        [Inject]
        private void Initialise(ResourceManager resourceManager, CatManager catManager, MenuManager menuManager, CatInventoryController catInventoryController, CatInfoController catInfoController, HintsManager hintsManager){
            _resourceManager = resourceManager;
            _catManager = catManager;
            _menuManager = menuManager;
            Controller = catInventoryController;
            _catInfoController = catInfoController;
            _hintsManager = hintsManager;

            _menuManager.AddButtonToManagedMenuButtons(this);
            _catManager.OnCatUpgradeStatusChanged += HandleCatUpgradeStatusChanged;

            _defaultNormalCatSprite = _resourceManager.GetSpriteFromEnum(_defaultNormalCatIcon);
            _defaultHighlightedCatSprite = _resourceManager.GetSpriteFromEnum(_defaultHighlightedCatIcon);
            _alertNormalCatSprite = _resourceManager.GetSpriteFromEnum(_alertNormalCatIcon);
            _alertHighlightedCatSprite = _resourceManager.GetSpriteFromEnum(_alertHighlightedCatIcon);
        }

        private void Awake()
        {
            _catImage = transform.SearchForNamedChild<UnityEngine.UI.Image>("CatInventoryIcon");
            _catPaw = transform.SearchForNamedChild("CatPaw").gameObject;
            _ps = transform.SearchForNamedChild<ParticleSystem>("Particle System");
        }
        
        /// <summary>
        /// While cat info is open, a tap acts as a back step: it hides that view and resets the
        /// inventory controller instead of reporting a menu click. The cast expects Controller to
        /// be a CatInventoryController; any other type gives null and the call throws.
        /// </summary>
        public void OpenCatInventory(){
            if (_catInfoController.IsShowing){
                _catInfoController.HideMenu();
                (Controller as CatInventoryController).ResetMenu();
            }
            else{
                _menuManager.MenuButtonClicked(this);
            }
        }

        /// <summary>
        /// Only switches the Highlighted variant and keeps the alert part. The image size then
        /// follows from the resulting icon through ResizeCatImage.
        /// </summary>
        public override void SetButtonHighlightStatus(bool highlighted)
        {
            if (highlighted){
                if (_currentIcon == IconSpriteType.CatInventoryNormal){
                    SetNewIcon(IconSpriteType.CatInventoryNormalHighlighted);
                }
                else if (_currentIcon == IconSpriteType.CatInventoryAlert){
                    SetNewIcon(IconSpriteType.CatInventoryAlertHighlighted);
                }
            }else{
                if (_currentIcon == IconSpriteType.CatInventoryNormalHighlighted){
                    SetNewIcon(IconSpriteType.CatInventoryNormal);
                }
                else if (_currentIcon == IconSpriteType.CatInventoryAlertHighlighted){
                    SetNewIcon(IconSpriteType.CatInventoryAlert);
                }
            }

            ResizeCatImage();
        }

        /// <summary>
        /// Unlike a highlight change, this records the state at once but sets the sprite only when
        /// EraseChalk reaches its swap. Soft guidance is set on every call, even when the icon
        /// already matches. Example: icon NormalHighlighted and alert true gives the state
        /// AlertHighlighted and guidance on after 5. EraseChalk then takes its else branch and sets
        /// the sprite at once.
        /// </summary>
        public void SetButtonAlertStatus(bool alert){
            if (alert){
                if (_currentIcon == IconSpriteType.CatInventoryNormal){
                    AnimateIconChange(IconSpriteType.CatInventoryAlert);
                }
                else if (_currentIcon == IconSpriteType.CatInventoryNormalHighlighted){
                    AnimateIconChange(IconSpriteType.CatInventoryAlertHighlighted);
                }
                _hintsManager.SoftGuidance.SetCatHintGuidanceActive(true, CAT_INVENTORY_SOFT_GUIDANCE_DELAY);
            }
            else{
                if (_currentIcon == IconSpriteType.CatInventoryAlert){
                    AnimateIconChange(IconSpriteType.CatInventoryNormal);
                }
                else if (_currentIcon == IconSpriteType.CatInventoryAlertHighlighted){
                    AnimateIconChange(IconSpriteType.CatInventoryNormalHighlighted);
                }
                _hintsManager.SoftGuidance.SetCatHintGuidanceActive(false, 0);
            }

            ResizeCatImage();
        }

        private void HandleCatUpgradeStatusChanged(bool catsAvailableForUpgrade){
            SetButtonAlertStatus(catsAvailableForUpgrade);
        }

        /// <summary>
        /// Plain icons are 60 square and highlighted icons 100.
        /// </summary>
        private void ResizeCatImage()
        {
            if (_currentIcon == IconSpriteType.CatInventoryNormal || _currentIcon == IconSpriteType.CatInventoryAlert)
            {
                _catImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 60);
                _catImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
            }
            else if (_currentIcon == IconSpriteType.CatInventoryNormalHighlighted || _currentIcon == IconSpriteType.CatInventoryAlertHighlighted)
            {
                _catImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
                _catImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100);
            }
        }

        private void SetNewIcon(IconSpriteType newIcon)
        {
            _currentIcon = newIcon;
            _catImage.sprite = _resourceManager.GetSpriteFromEnum(newIcon);
        }

        /// <summary>
        /// Stopping coroutines first cancels an unfinished EraseChalk, so only the latest state is
        /// drawn. EraseChalk reads _currentIcon when it runs, not when it was queued.
        /// </summary>
        private void AnimateIconChange(IconSpriteType newIcon)
        {
            _currentIcon = newIcon;
            StopAllCoroutines();
            StartCoroutine(EraseChalk());
        }

        /// <summary>
        /// Only plain, non-highlighted targets get the paw animation; highlighted targets are set
        /// at once through SetNewIcon.
        /// </summary>
        private IEnumerator EraseChalk()
        {
            if (_currentIcon == IconSpriteType.CatInventoryNormal || _currentIcon == IconSpriteType.CatInventoryAlert)
            {
                yield return _catPaw.transform.DOLocalMove(new Vector3(0f, -110f, 0f), 0.15f).WaitForCompletion();
                _ps.Play();

                var shakeRotation = new Vector3(0f, 0f, 15f);
                yield return _catPaw.transform.DORotate(shakeRotation, 0.15f, RotateMode.LocalAxisAdd).WaitForCompletion();
                yield return _catPaw.transform.DORotate(-shakeRotation, 0.15f, RotateMode.LocalAxisAdd).WaitForCompletion();
                yield return _catPaw.transform.DORotate(shakeRotation, 0.15f, RotateMode.LocalAxisAdd).WaitForCompletion();

                // After the swap, the size is forced to 60 and the highlight is reapplied from
                // Controller.IsShowing. If the menu opened while the paw was moving, the icon
                // switches to its highlighted variant here.
                _catImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                _catImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 60);
                _catImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
                SetButtonHighlightStatus(Controller.IsShowing);

                yield return _catPaw.transform.DORotate(-shakeRotation, 0.15f, RotateMode.LocalAxisAdd).WaitForCompletion();
                yield return _catPaw.transform.DORotate(Vector3.zero, 0.15f, RotateMode.LocalAxisAdd).WaitForCompletion();
                yield return _catPaw.transform.DOLocalMove(new Vector3(0f, -175f, 0f), 0.15f);
            }
            else
            {
                SetNewIcon(_currentIcon);
            }
        }
    }
}
