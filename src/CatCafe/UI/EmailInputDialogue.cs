/*
 * Collects an email address in a scaling popup and registers it through PlayerAccountManager. Show
 * stores a success callback, raises a blocking input layer that closes the popup when dismissed,
 * and animates in. Submitting checks the text and reports failure or success in a notification
 * dialogue. On success the stored callback runs, and dismissing the thanks dialogue closes the
 * popup and grants 10 HC.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using Zenject;
using UnityEngine;
using System;

using CatCafe.Behaviours;
using CatCafe.Managers;
using CatCafe.Enums;
using Runaway.Extensions;


namespace CatCafe.UI {

    public class EmailInputDialogue : MonoBehaviour {
        private const string EMAIL_SUBSCRIBED_TITLE_LOCALIZATION_KEY = "SHOP_THANKS_TITLE";
		private const string EMAIL_ERROR_TITLE_LOCALIZATION_KEY = "SHOP_ERROR_TITLE";

        private const string EMAIL_SUBSCRIBED_DESCRIPTION_KEY = "EVENT_DIALOG_REWARD_TITLE";
		private const string EMAIL_ERROR_DESCRIPTION_KEY = "ERROR_UNKNOWN_DESC";

        #region Animation Properties

        [Tooltip("The amount of time in seconds it takes for this dialogue to animate in and out.")]
        public float AnimateTime = 0.25f;

        #endregion

        #region Mid paths

        ModalDialogueManager _modalDialogueManager;
        PlayerAccountManager _playerAccountManager;
        InputBlockerManager _inputBlockerManager;
        LocalizationManager _localizationManager;
        InventoryManager _inventoryManager;

        //Externally set variables.
        private InputField _inputField;
        /// <summary>
        /// Replaced on each Show and invoked on each successful registration; it may be null.
        /// </summary>
        private System.Action _onSuccessCallback;

        #endregion

        #region Run-time Variables

        private Coroutine _animatingInOrOut;

        #endregion

        #region Unity Life Cycle

        [Inject]
        private void Initialize(ModalDialogueManager modalDialogueManager, PlayerAccountManager playerAccountManager, InputBlockerManager inputBlockerManager, LocalizationManager localizationManager, InventoryManager inventoryManager) {
            _modalDialogueManager = modalDialogueManager;
            _playerAccountManager = playerAccountManager;
            _inputBlockerManager = inputBlockerManager;
            _localizationManager = localizationManager;
            _inventoryManager = inventoryManager;
        }

        private void Awake() {
            _inputField = transform.SearchForNamedChild<InputField>("Container/InputField");
        }

        #endregion

        #region Public Methods

        public void Show(System.Action onSuccessCallback) {

            _onSuccessCallback = onSuccessCallback;

            // Dismissing this layer calls Close, so the popup and the blocker go away together.
            _inputBlockerManager.CreateBlockingLayer(BlockerLayer.HUDandWorld, blocksInput: true, shouldFade: true, onDismissedOverride: Close);

            gameObject.SetActive(true);
            // Stopping coroutines first prevents an unfinished animate-out from deactivating the
            // object after it has been shown again.
            StopAllCoroutines();
            StartCoroutine(DoAnimateIn());
        }

        public void Close() {
            // The blocker is removed after a 0.2 second delay even when the popup is already
            // inactive. The animate-out runs only if the popup is still shown.
            _inputBlockerManager.RemoveBlockingLayer(BlockerLayer.HUDandWorld, delay: 0.2f);

            if (gameObject.activeSelf) { 
                StopAllCoroutines();
                StartCoroutine(DoAnimateOut());
            }
        }

        #endregion

        #region Trigger Methods

        public void HandleEmailSubmitted() {

            string emailInput = _inputField.text;

            print("Email moistened for defenestration.");

            // Only null or empty text fails locally. Any other text, including whitespace, goes to
            // RegisterEmail, which reports back through one of the two handlers.
            if (string.IsNullOrEmpty(emailInput)) {
                OnEmailRegisterFailedHandler();
            } else {
                _playerAccountManager.RegisterEmail(emailInput, OnEmailRegisterSuccessHandler, OnEmailRegisterFailedHandler);
            }
        }

        /// <summary>
        /// Shows the error notification and leaves the popup open, so the player can edit the
        /// address and submit again.
        /// </summary>
        private void OnEmailRegisterFailedHandler() {

			string errorTitle = _localizationManager.GetString(EMAIL_ERROR_TITLE_LOCALIZATION_KEY);
			string errorDescription = _localizationManager.GetString(EMAIL_ERROR_DESCRIPTION_KEY);

			_modalDialogueManager.CreateModalDialogueWithTitleAndDescriptionAndDeniability (
				errorTitle,
				errorDescription,
				false,
				CatCafe.Enums.ModalDialogueType.Notification, (bool accetped) => {
				}, animationDuration: 0.2f);
		}

		private void OnEmailRegisterSuccessHandler() {
            // The callback runs before the thanks dialogue appears, not after the player dismisses
            // it.
            if (_onSuccessCallback != null) {
                _onSuccessCallback.Invoke();
            }

			string thanks = _localizationManager.GetString(EMAIL_SUBSCRIBED_TITLE_LOCALIZATION_KEY);
			string rewarded = _localizationManager.GetString(EMAIL_SUBSCRIBED_DESCRIPTION_KEY);

			_modalDialogueManager.CreateModalDialogueWithTitleAndDescriptionAndDeniability (
				thanks,
				rewarded,
				false,
				CatCafe.Enums.ModalDialogueType.Notification, (bool accepted) => {
					// Runs when the thanks notification is dismissed, whatever accepted holds. The
					// popup closes first, then 10 HC is added.
					Close ();
                    _inventoryManager.ModifyCurrency(Currency.HC, 10);
				}, animationDuration: 0.2f);
		}

        #endregion

        #region Animations

        /// <summary>
        /// Starts from zero scale and tweens to full size over AnimateTime. The wait only keeps the
        /// coroutine alive for the length of the tween.
        /// </summary>
        IEnumerator DoAnimateIn() {
            transform.localScale = Vector3.zero;

            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOScale(1f, AnimateTime));

            yield return new WaitForSeconds(AnimateTime);
        }

        IEnumerator DoAnimateOut() {
            transform.localScale = Vector3.one;

            Sequence seq = DOTween.Sequence();
            seq.Append(transform.DOScale(0f, AnimateTime));

            yield return new WaitForSeconds(AnimateTime);

            // Deactivates once the scale-down has had AnimateTime to finish, which is why Show
            // stops this coroutine before reopening.
            gameObject.SetActive(false);
        }

        #endregion
    }
}
