/*
 * A shop menu button whose icon is one of four states, built from two flags: pressed (highlighted)
 * and attention (delivery alert). A highlight change swaps the sprite and resizes the image at
 * once. An attention change on an unpressed button plays a paw-and-dust animation that swaps the
 * sprite partway through. Tapping reports the click to the menu manager and, when the player is
 * eligible, tries to claim the next free delivery.
 */
using System.Collections;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UIControllers;
using Runaway.Extensions;
using UnityEngine;
using DG.Tweening;
using Zenject;

namespace CatCafe.UI
{
    public class ShopButton : MenuButtonBase
    {
        private MenuManager _menuManager;
        private ResourceManager _resourceManager;
        private DeliveryManager _deliveryManager;

        private UnityEngine.UI.Image _buttonImage;
        
        private GameObject _catPaw;
        private ParticleSystem _dustCloud;

        /// <summary>
        /// These mirror the last values given to SetButtonHighlightStatus and
        /// ShowDeliveryAttentionIcon. The setters compare against them, so a repeated call with the
        /// same value does nothing.
        /// </summary>
        private bool pressed;
        private bool attention;

        /// <summary>
        /// Encodes both flags: Normal or Alert for attention, each with a Highlighted variant for
        /// pressed.
        /// </summary>
        private IconSpriteType _currentIcon;

        /// <summary>
        /// Zenject calls this with the dependencies. Besides storing them, it registers the button
        /// with the menu manager and sets the shop controller as this button's Controller.
        /// </summary>
        [Inject]
        private void Initialize(MenuManager menuManager, ShopController shopController, ResourceManager resourceManager, DeliveryManager deliveryManager){
            _menuManager = menuManager;
            _resourceManager = resourceManager;
            _deliveryManager = deliveryManager;
            _menuManager.AddButtonToManagedMenuButtons(this);
            Controller = shopController;
        }

        private void Awake()
        {
            _buttonImage = transform.SearchForNamedChild<UnityEngine.UI.Image>("ShopIcon");
            _catPaw = transform.SearchForNamedChild("CatPaw").gameObject;
            _dustCloud = transform.SearchForNamedChild<ParticleSystem>("DustCloud");

            // Assumes the button starts unpressed and without an alert.
            _currentIcon = IconSpriteType.ShopIconNormal;
        }

        public void OnTap()
        {
            _menuManager.MenuButtonClicked(this);
            // A waiting free delivery lights this button's delivery attention icon (MenuPanel),
            // so the tap that follows the icon opens it.
            if (_deliveryManager.IsPlayerEligibleForFreeDeliveries)
            {
                _deliveryManager.AttemptToClaimNextFreeDelivery();
            }
        }

        public override void SetButtonHighlightStatus(bool highlighted)
        {
            if (pressed != highlighted){
                pressed = highlighted;
                UpdatePressed();
            }
        }

        public void ShowDeliveryAttentionIcon(bool visible){
            if (visible != attention){
                attention = visible;
                UpdateAttentionIcon();
            }
        }

        /// <summary>
        /// Moves between Normal and Alert and keeps the highlighted variant. Only a non-highlighted
        /// result is animated. While the button is pressed, the shown sprite stays as it is, and
        /// the new icon appears when UpdatePressed runs. Example: pressed with NormalHighlighted,
        /// attention turns on, and the state becomes AlertHighlighted. On release, UpdatePressed
        /// maps it to ShopIconAlert and sets that sprite.
        /// </summary>
        private void UpdateAttentionIcon(){
            if (attention){
                if (_currentIcon == IconSpriteType.ShopIconNormal){
                    _currentIcon = IconSpriteType.ShopIconAlert;
                }
                else if (_currentIcon == IconSpriteType.ShopIconNormalHighlighted){
                    _currentIcon = IconSpriteType.ShopIconAlertHighlighted;
                }
            }
            else{
                if (_currentIcon == IconSpriteType.ShopIconAlert){
                    _currentIcon = IconSpriteType.ShopIconNormal;
                }
                else if (_currentIcon == IconSpriteType.ShopIconAlertHighlighted){
                    _currentIcon = IconSpriteType.ShopIconNormalHighlighted;
                }
            }

            if (_currentIcon != IconSpriteType.ShopIconAlertHighlighted && _currentIcon != IconSpriteType.ShopIconNormalHighlighted){
                ChangeIcon(_resourceManager.GetSpriteFromEnum(_currentIcon));
            }
        }

        /// <summary>
        /// First cancels any running chalk animation through HurryPawAnimation. It then sizes the
        /// image to 100 when pressed or 60 when not, and assigns the sprite at once with no
        /// animation.
        /// </summary>
        private void UpdatePressed(){
            HurryPawAnimation();
            if (pressed){
                _buttonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
                _buttonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100);

                if (_currentIcon == IconSpriteType.ShopIconNormal){
                    _currentIcon = IconSpriteType.ShopIconNormalHighlighted;
                }
                else if (_currentIcon == IconSpriteType.ShopIconAlert){
                    _currentIcon = IconSpriteType.ShopIconAlertHighlighted;
                }
            }
            else{
                _buttonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 60);
                _buttonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);

                if (_currentIcon == IconSpriteType.ShopIconNormalHighlighted){
                    _currentIcon = IconSpriteType.ShopIconNormal;
                }
                else if (_currentIcon == IconSpriteType.ShopIconAlertHighlighted){
                    _currentIcon = IconSpriteType.ShopIconAlert;
                }
            }

            _buttonImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
        }

        /// <summary>
        /// Stopping coroutines first lets a newer icon change replace an unfinished one instead of
        /// both running.
        /// </summary>
        private void ChangeIcon(Sprite icon){
            StopAllCoroutines();
            StartCoroutine(eraseChalk(icon));
        }

        /// <summary>
        /// Stops the coroutine, sends the paw back to its rest position at y -175 and stops the
        /// dust. An interrupted eraseChalk never sets its sprite if it had not yet reached that
        /// step.
        /// </summary>
        public void HurryPawAnimation(){
            StopAllCoroutines();

            _catPaw.transform.DOLocalMove(new Vector3(0f, -175f, 0f), .15f);
            _dustCloud.Stop();
        }

        /// <summary>
        /// Each step waits for its 0.15 second tween. The paw drops to y -110, the dust starts and
        /// the paw wiggles by 15 degrees. The sprite is swapped after the third wiggle, about 0.6
        /// seconds in (0.15 + 3 × 0.15). The paw then returns to y -175.
        /// </summary>
        private IEnumerator eraseChalk(Sprite icon){
            yield return _catPaw.transform.DOLocalMove(new Vector3(0f, -110f, 0f), .15f).WaitForCompletion();
            _dustCloud.Play();

            var shakeRotation = new Vector3(0f, 0f, 15f);
            yield return _catPaw.transform.DORotate(shakeRotation, .15f, RotateMode.LocalAxisAdd).WaitForCompletion();
            yield return _catPaw.transform.DORotate(-shakeRotation, .15f, RotateMode.LocalAxisAdd).WaitForCompletion();
            yield return _catPaw.transform.DORotate(shakeRotation, .15f, RotateMode.LocalAxisAdd).WaitForCompletion();

            _buttonImage.sprite = icon;

            yield return _catPaw.transform.DORotate(-shakeRotation, .15f, RotateMode.LocalAxisAdd).WaitForCompletion();
            yield return _catPaw.transform.DORotate(Vector3.zero, .15f, RotateMode.LocalAxisAdd).WaitForCompletion();
            yield return _catPaw.transform.DOLocalMove(new Vector3(0f, -175f, 0f), .15f);
        }
    }
}
