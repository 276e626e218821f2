/*
 * Drives the delivery menu button's icon, which shows one of three states (delivery ready,
 * delivery running, queue empty) in a normal or a highlighted form. Callers pick a state through
 * the Show methods; each compares it with _currentIcon and either starts a change or re-applies
 * the highlight from Controller.IsShowing. A change from a normal icon runs EraseChalk, where a
 * cat paw moves in, wiggles, swaps the sprite partway through and returns. StopFeedback cancels
 * that animation and snaps the paw back. The button also registers with MenuManager and passes
 * clicks to it.
 */
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Localization;
using CatCafe.Managers;
using CatCafe.UIControllers;
using DG.Tweening;
using Runaway.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CatCafe.UI
{
    public class DeliveryButton : MenuButtonBase
    {
        ResourceManager _resourceManager;
        HintsManager _hintManager;
        MenuManager _menuManager;
        DeliveryFeedback _deliveryFeedback;
        AudioManager _audioManager;

        IconSpriteType _deliveryReadyIcon = IconSpriteType.DeliveryReady;
        IconSpriteType _deliveryStartOpeningIcon = IconSpriteType.DeliveryStartOpening;
        IconSpriteType _deliveryQueueEmptyIcon = IconSpriteType.DeliveryQueueEmpty;
        IconSpriteType _deliveryQueueFullHighlightedIcon = IconSpriteType.DeliveryQueueFullHighlighted;
        IconSpriteType _deliveryStartOpeningHighlightedIcon = IconSpriteType.DeliveryStartOpeningHighlighted;
        IconSpriteType _deliveryQueueEmptyHighlightedIcon = IconSpriteType.DeliveryQueueEmptyHighlighted;

        Sprite _deliveryReadySprite;
        Sprite _deliveryStartOpeningSprite;
        Sprite _deliveryQueueEmptySprite;
        Sprite _deliveryQueueFullHighlightedSprite;
        Sprite _deliveryStartOpeningHighlightedSprite;
        Sprite _deliveryQueueEmptyHighlightedSprite;

        UnityEngine.UI.Image _deliveryImage;

        GameObject _catPaw;
        ParticleSystem _ps;

        /// <summary>
        /// The logical icon state, one of six values. It is set at the start of a change, before
        /// EraseChalk swaps the sprite, so for a while it can differ from what is on screen.
        /// </summary>
        IconSpriteType _currentIcon;

        private void Awake()
        {
            // Children are found by name, so the DeliveryImage, CatPaw and Particle System objects
            // must keep these names.
            _deliveryImage = transform.SearchForNamedChild<UnityEngine.UI.Image>("DeliveryImage");
            _catPaw = transform.SearchForNamedChild("CatPaw").gameObject;
            _ps = transform.SearchForNamedChild<ParticleSystem>("Particle System");

            // Because the state starts at queue empty, a first ShowDeliveryQueueEmpty only
            // re-applies the highlight, while ShowDeliveryArrived or ShowDeliveryRunning plays the
            // paw animation.
            _currentIcon = IconSpriteType.DeliveryQueueEmpty;
        }

        [Inject]
        void Initialise(ResourceManager resourceManager, HintsManager hintManager, MenuManager menuManager, DeliveryController deliveryController, DeliveryFeedback deliveryFeedback, AudioManager audioManager)
        {
            _resourceManager = resourceManager;
            _hintManager = hintManager;
            _menuManager = menuManager;

            // Controller is held by the base class; its IsShowing flag decides throughout whether
            // icons are shown highlighted.
            Controller = deliveryController;

            _menuManager.AddButtonToManagedMenuButtons(this);
            _deliveryFeedback = deliveryFeedback;
            _audioManager = audioManager;

            _deliveryReadySprite = _resourceManager.GetSpriteFromEnum(_deliveryReadyIcon);
            _deliveryStartOpeningSprite= _resourceManager.GetSpriteFromEnum(_deliveryStartOpeningIcon);
            _deliveryQueueEmptySprite = _resourceManager.GetSpriteFromEnum(_deliveryQueueEmptyIcon);
            _deliveryQueueFullHighlightedSprite = _resourceManager.GetSpriteFromEnum(_deliveryQueueFullHighlightedIcon);
            _deliveryStartOpeningHighlightedSprite = _resourceManager.GetSpriteFromEnum(_deliveryStartOpeningHighlightedIcon);
            _deliveryQueueEmptyHighlightedSprite = _resourceManager.GetSpriteFromEnum(_deliveryQueueEmptyHighlightedIcon);
        }

        public void OpenDeliveryContainer()
        {
            // Hands the click to MenuManager with this button as the one clicked.
            _menuManager.MenuButtonClicked(this);
        }

        /// <summary>
        /// Highlighted icons are drawn at 100x100 and normal ones at 60x60; each state maps to its
        /// counterpart, and any running paw animation is cut short, except by un-highlighting the
        /// ready icon.
        /// </summary>
        public override void SetButtonHighlightStatus(bool highlighted)
        {
            if (highlighted)
            {
                _deliveryImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 100);
                _deliveryImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100);

                // An icon that is already highlighted matches no branch here, so only its size
                // changes.
                if (_currentIcon == IconSpriteType.DeliveryReady)
                {
                    _currentIcon = IconSpriteType.DeliveryQueueFullHighlighted;
                    _deliveryImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                    StopFeedback();
                }
                else if (_currentIcon == IconSpriteType.DeliveryStartOpening)
                {
                    _currentIcon = IconSpriteType.DeliveryStartOpeningHighlighted;
                    _deliveryImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                    StopFeedback();
                }
                else if (_currentIcon == IconSpriteType.DeliveryQueueEmpty)
                {
                    _currentIcon = IconSpriteType.DeliveryQueueEmptyHighlighted;
                    _deliveryImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                    StopFeedback();
                }
            }
            else
            {
                _deliveryImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 60);
                _deliveryImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);

                if (_currentIcon == IconSpriteType.DeliveryQueueFullHighlighted)
                {
                    _currentIcon = IconSpriteType.DeliveryReady;
                    _deliveryImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                    StopFeedback();
                }
                else if (_currentIcon == IconSpriteType.DeliveryStartOpeningHighlighted)
                {
                    _currentIcon = IconSpriteType.DeliveryStartOpening;
                    _deliveryImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                    StopFeedback();
                }
                else if (_currentIcon == IconSpriteType.DeliveryQueueEmptyHighlighted)
                {
                    _currentIcon = IconSpriteType.DeliveryQueueEmpty;
                    _deliveryImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                    StopFeedback();
                }
                else if (_currentIcon == IconSpriteType.DeliveryQueueEmpty)
                {
                    // The same icon is kept, but StopFeedback still runs, so a wipe into the
                    // queue-empty or running icon ends early when EraseChalk calls this with
                    // false.
                    _currentIcon = IconSpriteType.DeliveryQueueEmpty;
                    _deliveryImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                    StopFeedback();
                }
                else if (_currentIcon == IconSpriteType.DeliveryStartOpening)
                {
                    _currentIcon = IconSpriteType.DeliveryStartOpening;
                    _deliveryImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                    StopFeedback();
                }
                else if (_currentIcon == IconSpriteType.DeliveryReady)
                {
                    // Only the sprite is set, so the wipe into the ready icon, which calls this
                    // itself, plays to its end.
                    _deliveryImage.sprite = _resourceManager.GetSpriteFromEnum(_currentIcon);
                }
            }
        }

        public void ShowDeliveryArrived()
        {
            // Either variant of the ready icon counts as already shown; otherwise the paw
            // animation runs and soft guidance is switched on with a delay value of 10.
            if (_currentIcon != IconSpriteType.DeliveryReady && _currentIcon != IconSpriteType.DeliveryQueueFullHighlighted)
            {
                this.ChangeIcon(IconSpriteType.DeliveryReady);
                float guidanceTimeDelay = 10.0f;
                _hintManager.SoftGuidance.SetDeliveryGuidanceActive(true, guidanceTimeDelay);
            }
            else
            {
                // Example: with the icon at DeliveryQueueFullHighlighted and the menu closed, this
                // passes false, which turns the icon back into DeliveryReady and stops feedback.
                this.SetButtonHighlightStatus(Controller.IsShowing);
            }
        }
        public void ShowDeliveryStartOpening()
        {
            if (_currentIcon != IconSpriteType.DeliveryReady && _currentIcon != IconSpriteType.DeliveryQueueFullHighlighted)
            {
                this.ChangeIcon(IconSpriteType.DeliveryReady);
                var guidanceTimeDelay = 10.0f;
                _hintManager.SoftGuidance.SetDeliveryGuidanceActive(true, guidanceTimeDelay);
            } else
            {
                this.SetButtonHighlightStatus(Controller.IsShowing);
            }

        }
        public void ShowDeliveryQueueEmpty()
        {
            // Both queue-empty variants count as already shown; a real change also switches soft
            // guidance off with zero delay.
            if (_currentIcon != IconSpriteType.DeliveryQueueEmpty && _currentIcon != IconSpriteType.DeliveryQueueEmptyHighlighted)
            {
                this.ChangeIcon(IconSpriteType.DeliveryQueueEmpty);
                _hintManager.SoftGuidance.SetDeliveryGuidanceActive(false, 0f);
            }
            else
            {
                this.SetButtonHighlightStatus(Controller.IsShowing);
            }
        }

        public void ShowDeliveryRunning()
        {
            // The running state uses the start-opening icons; as with queue empty, a real change
            // switches soft guidance off.
            if (_currentIcon != IconSpriteType.DeliveryStartOpening && _currentIcon != IconSpriteType.DeliveryStartOpeningHighlighted)
            {
                this.ChangeIcon(IconSpriteType.DeliveryStartOpening);
                _hintManager.SoftGuidance.SetDeliveryGuidanceActive(false, 0f);
            }
            else
            {
                this.SetButtonHighlightStatus(Controller.IsShowing);
            }
        }

        private void ChangeIcon(IconSpriteType icon)
        {
            bool animating = true;
            // Leaving a highlighted icon skips the animation: only _currentIcon changes, and the
            // sprite stays as it was until the next SetButtonHighlightStatus call maps it.
            if (_currentIcon == IconSpriteType.DeliveryQueueFullHighlighted || _currentIcon == IconSpriteType.DeliveryQueueEmptyHighlighted || _currentIcon == IconSpriteType.DeliveryStartOpeningHighlighted)
            {
                animating = false;
            }

            _currentIcon = icon;
            if (animating)
            {
                // Stopping first cancels any EraseChalk still running, so two paw animations never
                // overlap and the paw starts from rest.
                StopFeedback();
                Sprite iconSprite = _resourceManager.GetSpriteFromEnum(icon);
                StartCoroutine(this.EraseChalk(iconSprite));
            }
        }

        private void StopFeedback()
        {
            // This also ends an EraseChalk that led here through SetButtonHighlightStatus, since
            // all of this object's coroutines are stopped.
            StopAllCoroutines();

            // Zero-length tweens snap the paw straight to no rotation and to its rest position at
            // local y -175, the same place EraseChalk ends.
            _catPaw.transform.DOKill();
            _catPaw.transform.DORotate(Vector3.zero, 0.0f).WaitForCompletion();
            _catPaw.transform.DOLocalMove(new Vector3(0.0f, -175.0f, 0.0f), 0.00f);
        }

        /// <summary>
        /// Waits 0.1 s, then waits out any running DeliveryFeedback, moves the paw to y -110, plays
        /// particles and sound, and wiggles the paw 15 degrees either way about z. With no feedback
        /// to wait for, the sprite changes about 0.7 s in (0.1 + 4 × 0.15).
        /// </summary>
        IEnumerator EraseChalk(Sprite icon)
        {
            yield return new WaitForSeconds(0.1f);

            while (_deliveryFeedback.RunningFeedback)
            {
                yield return 0;
            }

            yield return _catPaw.transform.DOLocalMove(new Vector3(0.0f, -110.0f, 0.0f), 0.15f).WaitForCompletion();

            _ps.Play();
            _audioManager.PlaySFX(AudioEvent.DeliveryIconUpdate);

            Vector3 shakeRotation = new Vector3(0.0f, 0.0f, 15.0f);

            yield return _catPaw.transform.DORotate(shakeRotation, 0.15f).WaitForCompletion();
            yield return _catPaw.transform.DORotate(-shakeRotation, 0.15f).WaitForCompletion();
            yield return _catPaw.transform.DORotate(shakeRotation, 0.15f).WaitForCompletion();

            _deliveryImage.sprite = icon;

            // The image is set back to the normal 60x60 first, and the highlight check that
            // follows enlarges it again when the menu is showing.
            _deliveryImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 60);
            _deliveryImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
            // This call can end the animation here. If the menu is showing, or the new icon is
            // queue empty or running, the call reaches StopFeedback, which snaps the paw back.
            // Only a ready icon with the menu closed plays the last three tweens.
            this.SetButtonHighlightStatus(Controller.IsShowing);

            yield return _catPaw.transform.DORotate(-shakeRotation, 0.15f).WaitForCompletion();
            yield return _catPaw.transform.DORotate(Vector3.zero, 0.15f).WaitForCompletion();
            yield return _catPaw.transform.DOLocalMove(new Vector3(0.0f, -175.0f, 0.0f), 0.15f);
        }
    }
}
