/*
 * Shows the panel that describes an active double-reward event and animates it in and out by
 * scale. RefreshPanel chooses the localized title, subtitle and description keys and the currency
 * images to show from the active event's type, and does nothing when no event is running. The fake
 * close button routes to IGEventController.HideMenu. AnimateOut shrinks the panel and afterwards
 * calls HideEventMenu on the controller it receives. Localized texts and images are found by name
 * in Awake.
 */
using System.Collections;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.Localization;
using CatCafe.UI;
using CatCafe.UI.UIButton;
using CatCafe.UIControllers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
namespace CatCafe.UI.InGameEvent
{
    public class DoubleRewardEventPanel : UIBehaviour
    {
        /// <summary>
        /// Scale used before animating in and as the target when animating out; it is zero unless
        /// set in the inspector.
        /// </summary>
        public float OffScreenScale;
        public float OnScreenScale = 1.0f;
        public float AnimationSpeed = 5.0f;

        private CustomButton _fakeCloseButton;

        private AudioManager _audioManager;
        private IGEventController _igEventController;
        private IGEventManager _igEventManager;

        private Text _title;
        private LocalizedText _localizedTitle;
        private Text _subtitle;
        private LocalizedText _localizedSubtitle;
        private Text _description;
        private LocalizedText _localizedDescription;
        private Image _tokenImage;
        private Image _fishImage;

        [Inject]
        private void Initialize(
            AudioManager audioManager,
            IGEventController iGEventController,
            IGEventManager igEventManager)
        {
            _audioManager = audioManager;
            _igEventController = iGEventController;
            _igEventManager = igEventManager;
        }

        private void Awake()
        {
            GetReferences();
        }

        private void GetReferences()
        {
            Transform _container = transform.SearchForNamedChild("Container");
            _fakeCloseButton = transform.SearchForNamedChild<CustomButton>("FakeCloseButton");
            _title = _container.SearchForNamedChild<Text>("Title");
            _localizedTitle = _title.GetComponent<LocalizedText>();
            _subtitle = _container.SearchForNamedChild<Text>("Subtitle");
            _localizedSubtitle = _subtitle.GetComponent<LocalizedText>();
            _description = _container.SearchForNamedChild<Text>("Description");
            _localizedDescription = _description.GetComponent<LocalizedText>();
            // Both images sit under ImageHolder; RefreshPanel treats CurrencyImage1 as the token
            // image and CurrencyImage2 as the fish image.
            _tokenImage = _container.SearchForNamedChild<Image>("ImageHolder/CurrencyImage1");
            _fishImage = _container.SearchForNamedChild<Image>("ImageHolder/CurrencyImage2");

            // The handler is registered once here, so it is not added again each time the panel
            // refreshes.
            _fakeCloseButton.RegisterEvent(HandleCloseEventPanel);
        }

        public override void RefreshPanel()
        {
            if (!_igEventManager.EventIsActive)
            {
                return;
            }

            // Each listed case sets all three texts and both image states, so switching between
            // these event types leaves nothing from the previous one; an unlisted type keeps
            // whatever was shown before.
            switch (_igEventManager.ActiveIGEvent.EventType)
            {
                case IGEventType.DoubleCurrencyEvent:
                    _localizedTitle.SetKeyAndUpdate("EVENT_NAME_DOUBLE_CURRENCY");
                    _localizedDescription.SetKeyAndUpdate("EVENT_DECS_DOUBLE_CURRENCY");
                    _localizedSubtitle.SetKeyAndUpdate("EVENT_SUBTITLE_DOUBLE_CURRENCY");
                    // The double currency event shows both the token and the fish image.
                    _tokenImage.gameObject.SetActive(true);
                    _fishImage.gameObject.SetActive(true);
                    break;
                case IGEventType.DoubleFishEvent:
                    _localizedTitle.SetKeyAndUpdate("EVENT_NAME_DOUBLE_FISH");
                    _localizedDescription.SetKeyAndUpdate("EVENT_DESC_DOUBLE_FISH");
                    _localizedSubtitle.SetKeyAndUpdate("EVENT_SUBTITLE_DOUBLE_FISH");
                    _tokenImage.gameObject.SetActive(false);
                    _fishImage.gameObject.SetActive(true);
                    break;
                case IGEventType.DoubleTokensEvent:
                    _localizedTitle.SetKeyAndUpdate("EVENT_NAME_DOUBLE_TOKENS");
                    _localizedDescription.SetKeyAndUpdate("EVENT_DESC_DOUBLE_TOKENS");
                    _localizedSubtitle.SetKeyAndUpdate("EVENT_SUBTITLE_DOUBLE_TOKENS");
                    _tokenImage.gameObject.SetActive(true);
                    _fishImage.gameObject.SetActive(false);
                    break;
            }
        }

        public void HandleCloseEventPanel()
        {
            _igEventController.HideMenu();
        }

        public override IEnumerator AnimateIn(UIMenuController igEventController)
        {
            _audioManager.PlaySFX(AudioEvent.SwooshIn);
            // Starting from OffScreenScale every time means a panel left at full size still plays
            // the grow animation.
            transform.localScale = new Vector3(OffScreenScale, OffScreenScale, OffScreenScale);
            // The grow lasts 0.3 seconds with an OutQuad ease, slowing as it reaches
            // OnScreenScale.
            yield return transform.DOScale(new Vector3(OnScreenScale, OnScreenScale, OnScreenScale), 0.3f).SetEase(Ease.OutQuad);
        }

        public override IEnumerator AnimateOut(UIMenuController igEventController)
        {
            _audioManager.PlaySFX(AudioEvent.SwooshOut);
            transform.DOScale(new Vector3(OffScreenScale, OffScreenScale, OffScreenScale), 0.3f).SetEase(Ease.InQuad);
            // The 0.6 second wait is twice the 0.3 second shrink, so the tween has ended before
            // the controller hides the menu.
            yield return new WaitForSeconds(0.6f);
            (igEventController as IGEventController).HideEventMenu();
        }
    }
}
