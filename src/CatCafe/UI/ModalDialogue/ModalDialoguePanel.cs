using System.Collections;
using CatCafe.Enums;
using CatCafe.Localization;
using CatCafe.Managers;
using CatCafe.UI.UIButton;
using CatCafe.UIControllers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.ModalDialogue
{
    /// <summary>
    /// Base of the pop-up dialogs: a title, up to two descriptions, a dismiss and a deny button,
    /// filled from a ModalDialogueBase and scaled in and out. References are gathered at injection,
    /// because the controller fills the fields before it activates the panel.
    /// </summary>
    public class ModalDialoguePanel : MonoBehaviour
    {
        public float OffScreenScale = 0f;
        public float OnScreenScale = 1f;

        /// <summary>
        /// Scalings per second: 5 scales in over 0.2 s, the default animation duration of a
        /// dialog.
        /// </summary>
        public float AnimationSpeed = 5f;

        public AudioEvent SoundEventIn = AudioEvent.SwooshIn;

        protected AudioManager _audioManager;
        protected Text _titleText;
        protected Text _genericDescriptionText;
        protected LocalizedText _localizedGenericDescriptionText;
        protected GameObject _denyButton;
        protected CustomButton _dismissButton;

        private Text _secondDescriptionText;
        private LocalizationManager _localizationManager;
        private ModalDialogueController _modalDialogueController;

        [Inject]
        private void InitialiseModalDialoguePanel(AudioManager audioManager, LocalizationManager localizationManager, ModalDialogueController modalDialogueController)
        {
            _audioManager = audioManager;
            _localizationManager = localizationManager;
            _modalDialogueController = modalDialogueController;
            GetReferences();
        }

        /// <summary>
        /// Each child is optional, since the panels differ; a dismiss button closes the dialog as
        /// accepted and a deny button as declined.
        /// </summary>
        protected virtual void GetReferences()
        {
            _titleText = transform.SearchForNamedChild<Text>("Title", false);
            _genericDescriptionText = transform.SearchForNamedChild<Text>("Description", false);
            _secondDescriptionText = transform.SearchForNamedChild<Text>("Description2", false);
            if (_genericDescriptionText != null)
            {
                _localizedGenericDescriptionText = _genericDescriptionText.GetComponent<LocalizedText>();
            }

            _dismissButton = transform.SearchForNamedChild<CustomButton>("DismissButton", false);
            if (_dismissButton != null)
            {
                _dismissButton.RegisterEvent(HandleCloseDialogue);
            }

            CustomButton denyButton = transform.SearchForNamedChild<CustomButton>("DenyButton", false);
            if (denyButton != null)
            {
                _denyButton = denyButton.gameObject;
                denyButton.RegisterEvent(() => _modalDialogueController.TriggerCloseOfCurrentDialogue(false));
            }
        }

        public virtual void SetModalDialogueFields(ModalDialogueBase modalDialogue)
        {
            SetText(_titleText, modalDialogue.Title);
            SetText(_genericDescriptionText, modalDialogue.Description);
            SetText(_secondDescriptionText, modalDialogue.Description2);
            if (_denyButton != null)
            {
                _denyButton.SetActive(modalDialogue.CanDeny);
            }
        }

        /// <summary>
        /// A localisation key is shown translated and any other string as it is; an empty string
        /// hides the text.
        /// </summary>
        protected void SetText(Text text, string value)
        {
            if (text == null)
            {
                return;
            }

            bool hasValue = !string.IsNullOrEmpty(value);
            text.gameObject.SetActive(hasValue);
            text.text = hasValue && _localizationManager.DoesKeyExisit(value) ? _localizationManager.GetString(value) : value;
        }

        public virtual IEnumerator AnimateIn()
        {
            _audioManager.PlaySFX(SoundEventIn);
            transform.DOKill();
            transform.localScale = new Vector3(OffScreenScale, OffScreenScale, OffScreenScale);
            yield return transform.DOScale(OnScreenScale, 1f / AnimationSpeed).SetEase(Ease.OutBack).WaitForCompletion();
        }

        /// <summary>
        /// The panel is deactivated once it has shrunk, unless the controller has shown it again
        /// meanwhile (StopAllCoroutines ends this routine).
        /// </summary>
        public virtual IEnumerator AnimateOut(ModalDialogueController modalDialogueController)
        {
            _audioManager.PlaySFX(AudioEvent.SwooshOut);
            transform.DOKill();
            yield return transform.DOScale(OffScreenScale, 1f / AnimationSpeed).SetEase(Ease.InQuad).WaitForCompletion();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The back button declines the dialog while one is showing on this panel.
        /// </summary>
        protected void InitialiseBackButton(BackButtonManager backButtonManager, string tag, int priority)
        {
            backButtonManager.AddBackButtonAction(tag, HandleBackButton, priority);
        }

        private bool HandleBackButton()
        {
            if (!isActiveAndEnabled || !_modalDialogueController.ContainsOrIsShowingDialogueOfType<ModalDialogueBase>())
            {
                return false;
            }

            _modalDialogueController.TriggerCloseOfCurrentDialogue(false);
            return true;
        }

        /// <summary>
        /// Closes the dialog as accepted, like a tap on its blocker.
        /// </summary>
        protected void HandleCloseDialogue()
        {
            _modalDialogueController.TriggerCloseOfCurrentDialogue();
        }
    }
}
