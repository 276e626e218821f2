/*
 * Runs the settings panel: account details, community and legal links, music and sound-effect
 * volume, notification and graphics toggles, and logout. Awake finds every child widget by name
 * and attaches the button listeners once. Setup runs from Start and again from each AnimateIn and
 * refreshes the level, sliders, toggles and developer areas, while OnEnable fills in the account
 * fields whenever the panel is enabled. The close button goes through
 * SettingsController.ToggleSettingsMenu, and AnimateOut shrinks the window before calling
 * HideSettingsMenu on the controller it is given.
 */
using CatCafe.Enums;
using CatCafe.Injection;
using CatCafe.Instances;
using CatCafe.Localization;
using CatCafe.Managers;
using CatCafe.UI.UIButton;
using CatCafe.UIControllers;
using DG.Tweening;
using Facebook.Unity;
using Runaway.Extensions;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Settings
{
    public class SettingsContainer : UIBehaviour
    {
        /// <summary>
        /// Localisation key shown in place of a name when the account is not linked to Facebook.
        /// </summary>
        private const string GUEST_LOCALISATION_KEY = "GUEST_PASS_TITLE_1";

        private WorldManager _worldManager;
        private SettingsController _settingsController;
        private GlobalSettings _globalSettings;
        private AudioManager _audioManager;
        private PushNotificationManager _pushNotificationManager;
        private PlayerAccountManager _playerAccountManager;
        private GameLoadManager _gameLoadManager;
        private LoginManager _loginManager;
        private ModalDialogueManager _modalDialogueManager;
        private LocalizationManager _localizationManager;
        private SupportManager _supportManager;

        private Transform _window;
        private Transform _accountSettings;
        private Transform _communityAndSoundSettings;
        private Transform _notificationSettings;
        private Transform _termsOfServiceSettings;

        private FacebookManager _facebookManager;
        private CustomButton _fakeCloseButton;
        private Text _userIDText;
        private Text _nameText;
        private LocalizedText _localizedNameText;
        private Text _levelText;
        private Text _startedText;
        private Text _updatedText;
        private CustomButton _logoutButton;
        private Button _helpButton;
        private CustomButton _facebookButton;
        private CustomButton _twitterButton;
        private GameObject _registerButton;

        private Toggle _customersDoneToggle;
        private Toggle _DeliveryReadyToggle;
        private Toggle _FreeDeliveryReadyToggle;
        private Toggle _highGraphicsModeToggle;
        private Slider _musicVolumeSlider;
        private Slider _SFXVolumeSlider;
        private CustomButton _TOSButton;
        private CustomButton _PrivacyButton;

        /// <summary>
        /// Developer areas, hidden unless GlobalSettings.DevMenuEnabled is set.
        /// </summary>
        private GameObject _devMenu1;
        private GameObject _devMenu2;
        private GameObject _devMenu3;

        /// <summary>
        /// Window scale when open and when closed. OffScreenScale defaults to 0, so by default the
        /// window grows from nothing and shrinks to nothing.
        /// </summary>
        public float OnScreenScale = 1f;
        public float OffScreenScale;

        /// <summary>
        /// Zenject calls this with every manager and controller the panel reads or drives.
        /// </summary>
        [Inject]
        public void Initialise(WorldManager worldManager,
        GlobalSettings globalSettings,
        AudioManager audioManager,
        PushNotificationManager pushnotificationManager,
        PlayerAccountManager playerAccountManager,
        GameLoadManager gameLoadManager,
        LoginManager loginManager,
        ModalDialogueManager modalDialogueManager,
        LocalizationManager localizationManager,
        FacebookManager facebookManager,
        SettingsController settingsController,
        SupportManager supportManager)
        {
            _worldManager = worldManager;
            _globalSettings = globalSettings;
            _audioManager = audioManager;
            _pushNotificationManager = pushnotificationManager;
            _playerAccountManager = playerAccountManager;
            _gameLoadManager = gameLoadManager;
            _loginManager = loginManager;
            _modalDialogueManager = modalDialogueManager;
            _localizationManager = localizationManager;
            _facebookManager = facebookManager;
            _settingsController = settingsController;
            _supportManager = supportManager;
        }

        private void Awake()
        {
            FindReferences();
        }

        /// <summary>
        /// Content and the four section roots are found first because later lookups search under
        /// them. Button listeners are attached here, once for the object's lifetime, rather than in
        /// Setup, which runs on every open.
        /// </summary>
        private void FindReferences()
        {
            var _content = transform.SearchForNamedChild("Window/ScrollView/Viewport/Content", false);
            _window = transform.SearchForNamedChild("Window", false);
            _accountSettings = _content.SearchForNamedChild("AccountDataSettings", false);
            _communityAndSoundSettings = _content.SearchForNamedChild("CommunityAndSoundSettings", false);
            _notificationSettings = _content.SearchForNamedChild("NotificationSettings", false);
            _termsOfServiceSettings = _content.SearchForNamedChild("TermsOfService", false);

            _userIDText = _accountSettings.SearchForNamedChild<Text>("UserIDText", false);
            _nameText = _accountSettings.SearchForNamedChild<Text>("NameText", false);
            _localizedNameText = _nameText.GetComponent<LocalizedText>();
            _levelText = _accountSettings.SearchForNamedChild<Text>("LevelText", false);
            _startedText = _accountSettings.SearchForNamedChild<Text>("StartedText", false);
            _updatedText = _accountSettings.SearchForNamedChild<Text>("UpdatedText", false);
            _logoutButton = _accountSettings.SearchForNamedChild<CustomButton>("LogoutButton/LogoutImage", false);

            _helpButton = _communityAndSoundSettings.SearchForNamedChild<Button>("Community/Help", false);
            _helpButton.onClick.AddListener(OnHelpButtonTapped);
            
            _facebookButton = _communityAndSoundSettings.SearchForNamedChild<CustomButton>("Community/Facebook", false);
            _facebookButton._event.AddListener(OnFacebookButtonTapped);
            _twitterButton = _communityAndSoundSettings.SearchForNamedChild<CustomButton>("Community/Twitter", false);
            _twitterButton._event.AddListener(OnTwitterButtonTapped);

            _registerButton = _accountSettings.SearchForNamedChild("RegisterButton", false).gameObject;
            _TOSButton = _termsOfServiceSettings.SearchForNamedChild<CustomButton>("ButtonHolder/TermsOfService", false);
            _TOSButton._event.AddListener(OnTOSButtonTapped);
            _PrivacyButton = _termsOfServiceSettings.SearchForNamedChild<CustomButton>("ButtonHolder/PrivacyPolicy", false);
            _PrivacyButton._event.AddListener(OnPrivacyButtonTapped);

            _musicVolumeSlider = _communityAndSoundSettings.SearchForNamedChild<Slider>("Sound/MusicSlider", false);
            _SFXVolumeSlider = _communityAndSoundSettings.SearchForNamedChild<Slider>("Sound/SFXSlider", false);

            _customersDoneToggle = _notificationSettings.SearchForNamedChild<Toggle>("CustomersDoneToggle", false);
            _DeliveryReadyToggle = _notificationSettings.SearchForNamedChild<Toggle>("DeliveryReadyToggle", false);
            // The free-delivery toggle is the child named BonusChestReadyToggle.
            _FreeDeliveryReadyToggle = _notificationSettings.SearchForNamedChild<Toggle>("BonusChestReadyToggle", false);
            // The graphics toggle sits under the terms-of-service section, not the notification
            // section.
            _highGraphicsModeToggle = _termsOfServiceSettings.SearchForNamedChild<Toggle>("HighGraphicsModeToggle", false);

            _fakeCloseButton = _window.SearchForNamedChild<CustomButton>("FakeCloseButton", false);
            // The close button goes through the controller rather than AnimateOut.
            _fakeCloseButton.RegisterEvent(HandleCloseSettings);

            _devMenu1 = _content.SearchForNamedChild("DevMenuArea1", false).gameObject;
            _devMenu2 = _content.SearchForNamedChild("DevMenuArea2", false).gameObject;
            _devMenu3 = _content.SearchForNamedChild("DevMenuArea3", false).gameObject;
        }

        private void Start()
        {
            Setup();
        }

        private void SetDevMenusActive(bool active)
        {
            _devMenu1.SetActive(active);
            _devMenu2.SetActive(active);
            _devMenu3.SetActive(active);
        }

        /// <summary>
        /// Reapplies current state to the widgets; it runs on Start and on every AnimateIn.
        /// </summary>
        private void Setup()
        {
            _levelText.text = _worldManager.GetInventory().Level.ToString();
            // RegisterEvent replaces the button's event, so the logout handler stays single. Each
            // toggle listener below is removed before it is added, so a toggle change fires once
            // however often the panel opens.
            _logoutButton.RegisterEvent(HandleLogoutButton);

            // The areas are hidden first and shown again only when the setting is on, so each
            // Setup leaves them matching DevMenuEnabled.
            SetDevMenusActive(false);
            if (_globalSettings.DevMenuEnabled)
            {
                SetDevMenusActive(true);
            }

            // The sliders start at the audio manager's current volumes.
            _musicVolumeSlider.value = _audioManager.MusicVolume;
            _SFXVolumeSlider.value = _audioManager.SFXVolume;

            // Each toggle gets its listener before isOn is assigned. Toggle fires onValueChanged
            // only when isOn actually changes, and in that case it passes the manager the value
            // the manager already reported.
            _FreeDeliveryReadyToggle.onValueChanged.RemoveListener(_pushNotificationManager.ToggleFreeBasketNotifications);
            _FreeDeliveryReadyToggle.onValueChanged.AddListener(_pushNotificationManager.ToggleFreeBasketNotifications);
            _FreeDeliveryReadyToggle.isOn = _pushNotificationManager.AllowFreeBasketNotifications;

            _DeliveryReadyToggle.onValueChanged.RemoveListener(_pushNotificationManager.ToggleBasketNotifications);
            _DeliveryReadyToggle.onValueChanged.AddListener(_pushNotificationManager.ToggleBasketNotifications);
            _DeliveryReadyToggle.isOn = _pushNotificationManager.AllowBasketNotifications;

            _customersDoneToggle.onValueChanged.RemoveListener(_pushNotificationManager.ToggleCustomerNotifications);
            _customersDoneToggle.onValueChanged.AddListener(_pushNotificationManager.ToggleCustomerNotifications);
            _customersDoneToggle.isOn = _pushNotificationManager.AllowCustomerNotifications;

            _highGraphicsModeToggle.onValueChanged.RemoveListener(ToggleGraphicsSetting);
            _highGraphicsModeToggle.onValueChanged.AddListener(ToggleGraphicsSetting);
            // A missing LowGraphicsMode key reads as 0, so high graphics shows as on until the
            // player turns it off.
            _highGraphicsModeToggle.isOn = PlayerPrefs.GetInt("LowGraphicsMode") == 0;
        }

        /// <summary>
        /// Stores the inverse of the toggle: on, meaning high graphics, writes LowGraphicsMode 0
        /// and off writes 1. Save writes the prefs to disk right away.
        /// </summary>
        private void ToggleGraphicsSetting(bool off)
        {
            PlayerPrefs.SetInt("LowGraphicsMode", off ? 0 : 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Setup runs first so the panel opens with current values. The window then snaps to
        /// OffScreenScale and eases out to OnScreenScale over 0.3 s.
        /// </summary>
        public IEnumerator AnimateIn()
        {
            Setup();
            _audioManager.PlaySFX(AudioEvent.SwooshIn);
            _window.transform.localScale = new Vector3(OffScreenScale, OffScreenScale, OffScreenScale);
            yield return _window.transform.DOScale(new Vector3(OnScreenScale, OnScreenScale, OnScreenScale), 0.3f).SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// The shrink takes 0.3 s but the coroutine waits 0.6 s, so the window has already reached
        /// OffScreenScale when HideSettingsMenu runs.
        /// </summary>
        public IEnumerator AnimateOut(SettingsController settingsController)
        {
            _audioManager.PlaySFX(AudioEvent.SwooshOut);
            _window.transform.DOScale(new Vector3(OffScreenScale, OffScreenScale, OffScreenScale), 0.3f).SetEase(Ease.InQuad);
            yield return new WaitForSeconds(0.6f);
            settingsController.HideSettingsMenu();
        }

        /// <summary>
        /// Reads the slider's current value and passes it to the audio manager.
        /// </summary>
        public void OnMusicValueChanged()
        {
            AdjustMusicSlider(_musicVolumeSlider.value);
        }

        /// <summary>
        /// Same as the music handler, but for sound-effect volume.
        /// </summary>
        public void OnSFXValueChanged()
        {
            AdjustSFXSlider(_SFXVolumeSlider.value);
        }

        private void AdjustMusicSlider(float newValue)
        {
            _audioManager.ChangeMusicVolume(newValue);
        }

        private void AdjustSFXSlider(float newValue)
        {
            _audioManager.ChangeSFXVolume(newValue);
        }

        /// <summary>
        /// Plays the button's logout animation, then logs the game out, then logs the player out of
        /// the support service, in that order.
        /// </summary>
        private void HandleLogoutButton()
        {
            //play logout animation
            _logoutButton.GetComponent<LogoutButton>().OnTapLogout();

            //peform logout logic
            _gameLoadManager.Logout();
            _supportManager.LogoutPlayer();
        }

        /// <summary>
        /// Does nothing when progress is saved locally. On success, OnEnable runs before the
        /// success dialogue so that the account fields and the register button reflect the linked
        /// account. FacebookAccountAlreadyConnected is passed as the second callback.
        /// </summary>
        public void OnRegisterButtonTapped()
        {
            if (!_globalSettings.SaveLocally)
            {
                _loginManager.LoginGuestWithFacebook(() =>
                {
                    OnEnable();
                    FacebookLoggedInSucessfully();

                }, FacebookAccountAlreadyConnected);
            }
        }

        private void OnHelpButtonTapped()
        {
            _supportManager.OpenFAQ();
        }

        /// <summary>
        /// Each link button hands its page to Application.OpenURL, which leaves the game for the
        /// platform's URL handler.
        /// </summary>
        private void OnFacebookButtonTapped()
        {
            Application.OpenURL("https://www.facebook.com/examplegamepage/");
        }

        private void OnTwitterButtonTapped()
        {
            Application.OpenURL("https://www.twitter.com/examplegamepage");
        }

        private void OnTOSButtonTapped()
        {
            Application.OpenURL("http://www.studio.example/termsofservice/");
        }

        private void OnPrivacyButtonTapped()
        {
            Application.OpenURL("http://www.studio.example/privacypolicy/");
        }

        /// <summary>
        /// Success dialogue built from localised title and description keys.
        /// </summary>
        public void FacebookLoggedInSucessfully()
        {
            _modalDialogueManager.CreateNotificationDialogue(_localizationManager.GetString("FACEBOOK_LOGIN_SUCCESSFUL_TITLE"),
            _localizationManager.GetString("FACEBOOK_LOGIN_SUCCESSFUL_DESC"), false, null, string.Empty);
        }

        /// <summary>
        /// Logs out of Facebook, refreshes the account fields through OnEnable, then shows an alert
        /// with the duplicate-account texts.
        /// </summary>
        public void FacebookAccountAlreadyConnected()
        {
            _facebookManager.Logout();
            OnEnable();
            _modalDialogueManager.CreateAlertDialogue(_localizationManager.GetString("FACEBOOK_LOGIN_FAILED_DUPLICATE_TITLE"),
            _localizationManager.GetString("FACEBOOK_LOGIN_FAILED_DUPLICATE_DESC"), null);
        }

        /// <summary>
        /// Public so that the register callbacks can rerun it after the link state changes. The
        /// register button shows only for unlinked accounts, and those accounts show the localised
        /// guest title instead of a user name.
        /// </summary>
        public void OnEnable()
        {
            _userIDText.text = _playerAccountManager.AccountID;
            _registerButton.SetActive(!_playerAccountManager.IsAccountLinkedToFacebook);

            if (_playerAccountManager.IsAccountLinkedToFacebook)
            {
                _nameText.text = _playerAccountManager.UserName;
            }
            else
            {
                _localizedNameText.SetKeyAndUpdate(GUEST_LOCALISATION_KEY);
            }
            if (_playerAccountManager.AccountInformation != null)
            {
                // The created and updated values are Unix seconds. Each is added to the UTC epoch,
                // converted to local time and printed as month/day/two-digit year with no padding,
                // so a year ending in 05 prints as 5.
                DateTime startedTime = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(_playerAccountManager.UserGameData.created_on).ToLocalTime();
                _startedText.text = string.Format("{0}/{1}/{2}", startedTime.Month, startedTime.Day, startedTime.Year % 100);
                DateTime updatedTime = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(_playerAccountManager.UserGameData.updated_on).ToLocalTime();
                _updatedText.text = string.Format("{0}/{1}/{2}", updatedTime.Month, updatedTime.Day, updatedTime.Year % 100);
            }
            else
            {
                // Without account information, both fields show the epoch date in the same format.
                _startedText.text = "1/1/70";
                _updatedText.text = "1/1/70";
            }
        }

        /// <summary>
        /// Same path as any other toggle of the settings menu.
        /// </summary>
        private void HandleCloseSettings()
        {
            _settingsController.ToggleSettingsMenu();
        }
    }
}
