/*
 * Runs the login screen's UI. Awake binds child widgets by name and subscribes to game-load and
 * login events, and Start hides everything and begins the load sequence. From then on, manager
 * events and button taps swap between a few screen states: status text with a loading bar, the
 * new-game/load choice, the Facebook/recover/back choice, and a list of device accounts to
 * recover. Modal dialogs cover errors, forced and optional updates, and GDPR consent.
 * _showingLoadProgress holds the single progress coroutine, and every code path that starts a new
 * one stops the previous one first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using CatCafe.Managers;
using CatCafe.Instances;
using CatCafe.Events;
using CatCafe.Data;
using CatCafe.UI.ModalDialogue;
using CatCafe.UI.UIButton;
using UPlatform;
using Runaway.Extensions;

using LCAT = CatCafe.Localization.LocalizedText;

namespace CatCafe.UI
{
	/// <summary>
	/// Every widget field is bound in Awake by looking up a named child under this transform, not
	/// through the inspector, so renaming a child object in the scene breaks its lookup.
	/// </summary>
	public class LoginUI : MonoBehaviour
	{
		/// <summary>
		/// These keys are passed either to LocalizationManager.GetString for modal text or to
		/// LocalizedText.SetKeyAndUpdate for on-screen labels.
		/// </summary>
		private const string HELP_BUTTON_LOCALIZATION_KEY = "LOGIN_HELP";
		private const string HELP_TROUBLE_LOCALIZATION_KEY = "LOGIN_HELP_PROMPT";
		private const string NEW_GAME_LOCALIZATION_KEY = "NEW_GAME_LABEL";
		private const string LOGIN_BUTTON_LOCALIZATION_KEY = "LOAD_GAME_LABEL";
		private const string LOGIN_FACEBOOK_LOCALIZATION_KEY = "LOGIN_FACEBOOK";
		private const string RECOVER_LABEL_LOCALIZATION_KEY = "RECOVER_LABEL";
		private const string BACK_BUTTON_LOCALIZATION_KEY = "LOGIN_BACK_LABEL";
		private const string UPDATE_REQUIRED_LOCALIZATION_KEY = "UPDATE_REQUIRED";
		private const string UPDATE_REQUIRED_DESCRIPTION_LOCALIZATION_KEY = "UPDATE_REQUIRED_DESCRIPTION";
		private const string CHECKING_FOR_UPDATES_LOCALIZATION_KEY = "LOGIN_CHECKING_FOR_UPDATES";
		private const string LOGGING_IN_LOCALIZATION_KEY = "LOGIN_LOGGING_IN";
		private const string GETTING_ACCOUNTS_LOCALIZATION_KEY = "LOGIN_RETRIEVE_ACCOUNT";
		private const string LOADING_GAME_LOCALIZATION_KEY = "LOGIN_LOAD_GAME_DATA";
		private const string DOWNLOADING_GAME_DATA_LOCALIZATION_KEY = "LOGIN_DOWNLOADING_GAME_DATA";
		private const string UPDATE_RECOMMENDED_LOCALIZATION_KEY = "UPDATE_RECOMMENDED";
		private const string UPDATE_RECOMMENDED_DESCRIPTION_LOCALIZATION_KEY = "UPDATE_RECOMMENDED_DESCRIPTION";

		/// <summary>
		/// Set by Initialize. Awake dereferences _loginManager, _gameLoadManager and
		/// _localizationManager, so it relies on injection having happened before Awake runs.
		/// </summary>
		private LoginManager _loginManager;
		private PlayerAccountManager _playerAccountManager;
		private DeviceAccountCard.Factory _deviceAccountCardFactory;
		private DLCManager _dlcManager;
		private GameLoadManager _gameLoadManager;
		private PersistenceManager _persistanceManager;
		private LocalizationManager _localizationManager;
		private RemoteErrorHandler _remoteErrorHandler;
		private UIManager _uiManager;
		private PlatformSettingsManager _platformSettingsManager;


		/// <summary>
		/// Filled by the lookups in Awake. The Show* methods use these without null checks, unlike
		/// DisableAll and RegisterOnClickEvents.
		/// </summary>
		private Button _newGameButton;
		private Button _loginButton;
		private Button _facebookButton;
		private Button _recoverButton;
		private Button _backButton;
		private Button _helpButton;
		private LoadingBar _loadingBar;

		private LCAT _localizedLoadingGameDataText;
		private LCAT _localizedHelpText;
		private LCAT _localizedHelpTroubleText;
		private LCAT _localizedNewGameText;
		private LCAT _localizedLoginText;
		private LCAT _localizedFacebookText;
		private LCAT _localizedRecoverText;
		private LCAT _localizedBackText;

		private ModalDialogueLoginScreen _modalDialogueLoginError;
		private ModalDialogueGDPR _modalDialogueGDPR;

		private Image _logoImage;
		private GameObject _deviceAccountsPanel;
		private RectTransform _deviceAccountsContentPanel;
		private Text _idText;
		/// <summary>
		/// Replaced wholesale by CreateDeviceAccountCards each time the device account list is
		/// fetched.
		/// </summary>
		private List<UserData<CatCafePublicData>> _userAccounts = new List<UserData<CatCafePublicData>>();
		/// <summary>
		/// Holds whichever progress coroutine is running, either DLC download progress or scene
		/// load progress. Both loops run until stopped, so each code path that starts one stops the
		/// old one first to avoid two loops writing to the same bar.
		/// </summary>
		private Coroutine _showingLoadProgress;
		/// <summary>
		/// Holds the cards currently parented under the scroll content. They are destroyed and
		/// rebuilt on every refresh so that stale accounts do not linger.
		/// </summary>
		private List<DeviceAccountCard> _cards = new List<DeviceAccountCard>();

		/// <summary>
		/// Zenject injection entry point. Only the persistence ID-change and remote-error handlers
		/// are subscribed here; the load and login events are subscribed in Awake, and OnDestroy
		/// removes all of them.
		/// </summary>
		[Inject]
		private void Initialize(LoginManager loginManager
								, PlayerAccountManager playerAccountManager
								, DeviceAccountCard.Factory deviceAccountCardFactory
								, DLCManager dlcManager
								, GameLoadManager gameLoadManager
								, PersistenceManager persistenceManager
								, LocalizationManager localizationManager
								, RemoteErrorHandler remoteErrorHandler
								, UIManager uiManager
								, PlatformSettingsManager platformSettingsManager)
		{
			_loginManager = loginManager;
			_playerAccountManager = playerAccountManager;
			_deviceAccountCardFactory = deviceAccountCardFactory;
			_dlcManager = dlcManager;
			_gameLoadManager = gameLoadManager;
			_persistanceManager = persistenceManager;
			_persistanceManager.OnGameUserIDChanged += SetIDData;
			_localizationManager = localizationManager;
			_remoteErrorHandler = remoteErrorHandler;
			_uiManager = uiManager;
			_platformSettingsManager = platformSettingsManager;
			_remoteErrorHandler.OnErrorWithAction += _remoteErrorHandler_OnErrorWithAction;

		}

		/// <summary>
		/// Hides every screen element, with each access null-guarded so a missing child is skipped
		/// rather than throwing. The help button is not touched here. The GDPR check uses Unity's
		/// bool conversion, which also treats a destroyed object as absent.
		/// </summary>
		private void DisableAll()
		{
			if(_newGameButton != null)
				_newGameButton.gameObject.SetActive(false);
			if(_loginButton != null)
				_loginButton.gameObject.SetActive(false);
			if(_facebookButton != null)
				_facebookButton.gameObject.SetActive(false);
			if(_recoverButton != null)
				_recoverButton.gameObject.SetActive(false);
			if(_backButton != null)
				_backButton.gameObject.SetActive(false);
			if(_loadingBar != null)
				_loadingBar.gameObject.SetActive(false);
			if(_localizedLoadingGameDataText != null)
				_localizedLoadingGameDataText.gameObject.SetActive(false);
			if(_deviceAccountsPanel != null)
				_deviceAccountsPanel.SetActive(false);
			if(_modalDialogueLoginError != null)
				_modalDialogueLoginError.gameObject.SetActive(false);
			if(_idText != null)
				_idText.gameObject.SetActive(false);
			if (_modalDialogueGDPR)
				_modalDialogueGDPR.gameObject.SetActive(false);
		}

		// Use this for initialization
		private void Awake()
		{
			// Names containing a slash, such as "HelpButton/HelpText", address a nested child
			// under that parent.
			_newGameButton = transform.SearchForNamedChild<Button>("NewGameButton");
			_loginButton = transform.SearchForNamedChild<Button>("LoginButton");
			_facebookButton = transform.SearchForNamedChild<Button>("FacebookButton");
			_recoverButton = transform.SearchForNamedChild<Button>("RecoverButton");
			_backButton = transform.SearchForNamedChild<Button>("BackButton");
			_helpButton = transform.SearchForNamedChild<Button>("HelpButton");
			_idText = transform.SearchForNamedChild<Text>("IDText");

			// Listeners are added as soon as the buttons are found; the buttons are the only
			// fields this call reads.
			RegisterOnClickEvents(true);

			_loadingBar = transform.SearchForNamedChild<LoadingBar>("LoadingBar");

			_localizedHelpTroubleText = transform.SearchForNamedChild<LCAT>("TroubleText");
			_localizedHelpText = transform.SearchForNamedChild<LCAT>("HelpButton/HelpText");
			_localizedLoadingGameDataText = transform.SearchForNamedChild<LCAT>("LoadingGameText");
			_localizedNewGameText = transform.SearchForNamedChild<LCAT>("NewGameButton/Text");
			_localizedLoginText = transform.SearchForNamedChild<LCAT>("LoginButton/Text");
			_localizedRecoverText = transform.SearchForNamedChild<LCAT>("RecoverButton/Text");
			_localizedFacebookText = transform.SearchForNamedChild<LCAT>("FacebookButton/Text");
			_localizedBackText = transform.SearchForNamedChild<LCAT>("BackButton/Text");

			_modalDialogueLoginError = transform.SearchForNamedChild<ModalDialogueLoginScreen>("ModalLoginErrorDialoguePanel");
			_modalDialogueGDPR = transform.SearchForNamedChild<ModalDialogueGDPR>("GDPRPrivacyPanel");
			// The content RectTransform of the panel's ScrollRect is the parent that
			// CreateDeviceAccountCards attaches account cards to.
			_deviceAccountsPanel = transform.SearchForNamedChild("DeviceAccounts").gameObject;
			_deviceAccountsContentPanel = _deviceAccountsPanel.GetComponentInChildren<ScrollRect>().content;
			// Each of these subscriptions is mirrored by an unsubscribe in OnDestroy, so a
			// destroyed login screen stops receiving manager events.
			_loginManager.OnFacebookLoginCancelled += _loginManager_FacebookLoginCancelled;
			_gameLoadManager.OnDownloadingPlatformSettings += _gameLoadManager_OnDownloadingPlatformSettings;
			_gameLoadManager.OnRetrievingAccountsForDevice += _gameLoadManager_OnRetrievingAccountsForDevice;
			_gameLoadManager.OnLoggingIn += _gameLoadManager_OnLoggingIn;
			_gameLoadManager.OnGDPRAcceptanceRequired += _gameLoadManager_OnGDPRAcceptanceRequired;
			_gameLoadManager.OnAccountsFoundForDevice += _gameLoadManager_OnAccountsFoundForDevice;
			_gameLoadManager.OnGameVersionInvalid += _gameLoadManager_OnGameVersionInvalid;
			_gameLoadManager.OnGameVersionBehind += _gameLoadManager_OnGameVersionBehind;
			_gameLoadManager.OnDownloadingDLC += _gameLoadManager_OnDownloadingDLC;
			_gameLoadManager.OnDownloadingDLCComplete += _gameLoadManager_OnDownloadingDLCComplete;
			_gameLoadManager.OnGameSceneLoading += _gameLoadManager_OnGameSceneLoading;
			

			// Help starts hidden and only appears once ShowNewGameAndLoginButtons enables it.
			EnableHelpItems(false);
			_logoImage = transform.SearchForNamedChild<Image>("Logo");
			// If the localization table contains SPRITE_LOGO, its value is used as a Resources
			// path for a locale-specific logo; otherwise the scene's sprite is kept.
			if(_localizationManager.DoesKeyExisit("SPRITE_LOGO"))
			{
				_logoImage.sprite = Resources.Load<Sprite>(_localizationManager.GetString("SPRITE_LOGO"));
			}
		}

		// Use this for initialization
		private void Start()
		{
			// DisableAll runs before StartGameLoadSequence, so the first load event reveals its
			// element on an empty screen rather than over the scene's default layout.
			_uiManager.ResizeCanvases();
			DisableAll();
			_gameLoadManager.StartGameLoadSequence();
		}

		/// <summary>
		/// Single-callback form of the login error modal, shared by remote errors and the
		/// forced-update case. The trailing bools are passed as false, true here.
		/// </summary>
		public void DisplayErrorModal(string errorTitle, string errorDesc, System.Action actionOnComplete)
		{
			_modalDialogueLoginError.Show(errorTitle, errorDesc, actionOnComplete, false, true);
		}

		/// <summary>
		/// Optional-update modal with two callbacks: the first opens the platform store page, the
		/// second continues loading by starting the DLC download, so the player can skip the
		/// update.
		/// </summary>
		public void DisplaySoftUpgradeModal()
		{
			string title = _localizationManager.GetString(UPDATE_RECOMMENDED_LOCALIZATION_KEY);
			string desc = _localizationManager.GetString(UPDATE_RECOMMENDED_DESCRIPTION_LOCALIZATION_KEY);

			_modalDialogueLoginError.Show(title, desc, () =>
			{
				string link = _platformSettingsManager.StoreURL;
				Application.OpenURL(link);
			}, () =>
			{
				_gameLoadManager.StartDLCDownload();
			}, true, false);
		}

		/// <summary>
		/// Fired by PersistenceManager when the game user ID changes, but the text reads
		/// PlayerAccountManager.AccountID. An ID of 12345 would display as "ID: 12345".
		/// </summary>
		public void SetIDData()
		{
			_idText.gameObject.SetActive(true);
			_idText.text = string.Format("ID: {0}", _playerAccountManager.AccountID);
		}

		/// <summary>
		/// Unhooks everything hooked in Initialize and Awake, so the managers hold no delegates
		/// into this destroyed object.
		/// </summary>
		private void OnDestroy()
		{
			RegisterOnClickEvents(false);
			_persistanceManager.OnGameUserIDChanged -= SetIDData;
			_remoteErrorHandler.OnErrorWithAction -= _remoteErrorHandler_OnErrorWithAction;
			_loginManager.OnFacebookLoginCancelled -= _loginManager_FacebookLoginCancelled;
			_gameLoadManager.OnDownloadingPlatformSettings -= _gameLoadManager_OnDownloadingPlatformSettings;
			_gameLoadManager.OnRetrievingAccountsForDevice -= _gameLoadManager_OnRetrievingAccountsForDevice;
			_gameLoadManager.OnLoggingIn -= _gameLoadManager_OnLoggingIn;
			_gameLoadManager.OnGDPRAcceptanceRequired -= _gameLoadManager_OnGDPRAcceptanceRequired;
			_gameLoadManager.OnAccountsFoundForDevice -= _gameLoadManager_OnAccountsFoundForDevice;
			_gameLoadManager.OnGameVersionInvalid -= _gameLoadManager_OnGameVersionInvalid;
			_gameLoadManager.OnGameVersionBehind -= _gameLoadManager_OnGameVersionBehind;
			_gameLoadManager.OnDownloadingDLC -= _gameLoadManager_OnDownloadingDLC;
			_gameLoadManager.OnDownloadingDLCComplete -= _gameLoadManager_OnDownloadingDLCComplete;
			_gameLoadManager.OnGameSceneLoading -= _gameLoadManager_OnGameSceneLoading;
		}

		/// <summary>
		/// Passing true adds one listener per button and logs any button that was not found.
		/// Passing false removes listeners from five of the buttons; the help button's listener is
		/// not removed in that branch.
		/// </summary>
		private void RegisterOnClickEvents(bool subscribe)
		{
			if(subscribe)
			{
				if(_newGameButton != null)
					_newGameButton.onClick.AddListener(OnNewGameTapped);
				else
					Debug.Log("REGISTER NEWGAME ONCLICK ERROR: New Game button is null.");
				
				if(_loginButton != null)
					_loginButton.onClick.AddListener(OnLoginTapped);
				else
					Debug.Log("REGISTER LOGIN ONCLICK ERROR: Login button is null.");

				if(_facebookButton != null)
					_facebookButton.onClick.AddListener(OnFacebookTapped);
				else
					Debug.Log("REGISTER FACEBOOK ONCLICK ERROR: Facebook button is null.");

				if(_recoverButton != null)
					_recoverButton.onClick.AddListener(OnRecoverTapped);
				else
					Debug.Log("REGISTER RECOVER ONCLICK ERROR: Recover button is null.");
				
				if(_backButton != null)
					_backButton.onClick.AddListener(OnBackTapped);
				else
					Debug.Log("REGISTER BACK ONCLICK ERROR: Back button is null.");

				if(_helpButton != null)
					_helpButton.onClick.AddListener(OnHelpTapped);
				else
					Debug.Log("REGISTER HELP ONCLICK ERROR: Help button is null");
			}
			else
			{
				if(_newGameButton != null)
					_newGameButton.onClick.RemoveListener(OnNewGameTapped);
				if(_loginButton != null)
					_loginButton.onClick.RemoveListener(OnLoginTapped);
				if(_facebookButton != null)
					_facebookButton.onClick.RemoveListener(OnFacebookTapped);
				if(_recoverButton != null)
					_recoverButton.onClick.RemoveListener(OnRecoverTapped);
				if(_backButton != null)
					_backButton.onClick.RemoveListener(OnBackTapped);
			}
		}

		/// <summary>
		/// ShowLoadingItems hides the buttons but turns the bar and text on, and the next two lines
		/// turn those off again. The screen stays blank until a later load event shows progress.
		/// </summary>
		public void OnNewGameTapped()
		{
			ShowLoadingItems();
			_localizedLoadingGameDataText.gameObject.SetActive(false);
			_loadingBar.gameObject.SetActive(false);
			_gameLoadManager.StartNewGame();
		}

		/// <summary>
		/// Forwards a remote error, together with the action to run once the player dismisses it,
		/// into the error modal.
		/// </summary>
		private void _remoteErrorHandler_OnErrorWithAction(object sender, RemoteErrorWithActionEventArgs e)
		{
			DisplayErrorModal(e.ErrorTitle, e.ErrorDescription, e.OnHandledAction);
		}

		/// <summary>
		/// Forced update: the only callback opens the store, and unlike the soft upgrade there is
		/// no path that continues loading.
		/// </summary>
		private void _gameLoadManager_OnGameVersionInvalid(object sender, System.EventArgs e)
		{
			string title = _localizationManager.GetString(UPDATE_REQUIRED_LOCALIZATION_KEY);
			string desc = _localizationManager.GetString(UPDATE_REQUIRED_DESCRIPTION_LOCALIZATION_KEY);
			DisplayErrorModal(title, desc, () => {
				string link = _platformSettingsManager.StoreURL;
				Application.OpenURL(link);
			});
		}

		private void _gameLoadManager_OnGameVersionBehind(object sender, System.EventArgs eventArgs)
		{
			DisplaySoftUpgradeModal();
		}

		/// <summary>
		/// A cancelled Facebook login returns the player to the first choice screen.
		/// </summary>
		private void _loginManager_FacebookLoginCancelled(object sender, System.EventArgs e)
		{
			ShowNewGameAndLoginButtons();
		}

		/// <summary>
		/// Once the load sequence has found accounts for the device, the player picks between a new
		/// game and loading.
		/// </summary>
		private void _gameLoadManager_OnAccountsFoundForDevice(object sender, System.EventArgs e)
		{
			ShowNewGameAndLoginButtons();
		}

		private void _gameLoadManager_OnDownloadingPlatformSettings(object sender, System.EventArgs e)
		{
			_localizedLoadingGameDataText.gameObject.SetActive(true);
			_localizedLoadingGameDataText.SetKeyAndUpdate(CHECKING_FOR_UPDATES_LOCALIZATION_KEY);
		}

		/// <summary>
		/// Hides the bar so only the status text shows while accounts are fetched.
		/// </summary>
		private void _gameLoadManager_OnRetrievingAccountsForDevice(object sender, System.EventArgs e)
		{
			_localizedLoadingGameDataText.gameObject.SetActive(true);
			_loadingBar.gameObject.SetActive(false);
			_localizedLoadingGameDataText.SetKeyAndUpdate(GETTING_ACCOUNTS_LOCALIZATION_KEY);
		}

		private void _gameLoadManager_OnLoggingIn(object sender, System.EventArgs e)
		{
			_localizedLoadingGameDataText.gameObject.SetActive(true);
			_localizedLoadingGameDataText.SetKeyAndUpdate(LOGGING_IN_LOCALIZATION_KEY);
		}

		/// <summary>
		/// The GDPR acceptance callback is passed straight to the dialog, so loading resumes only
		/// when the dialog invokes it.
		/// </summary>
		private void _gameLoadManager_OnGDPRAcceptanceRequired(object sender, GDPRAcceptanceRequiredEventArgs e)
		{
			_modalDialogueGDPR.ShowGDPRWindow(e.OnGDPRAcceptance);
		}

		/// <summary>
		/// Shows the bar and text, then swaps in the DLC progress loop in place of any loop already
		/// running.
		/// </summary>
		private void _gameLoadManager_OnDownloadingDLC(object sender, System.EventArgs e)
		{
			ShowLoadingItems();
			if(_showingLoadProgress != null)
				StopCoroutine(_showingLoadProgress);
			_showingLoadProgress = StartCoroutine(ShowDLCDownloadProgress());
		}

		/// <summary>
		/// Stops updating the bar; the bar keeps its last fill until the scene-load loop takes
		/// over.
		/// </summary>
		private void _gameLoadManager_OnDownloadingDLCComplete(object sender, System.EventArgs e)
		{
			if(_showingLoadProgress != null)
				StopCoroutine(_showingLoadProgress);
		}

		/// <summary>
		/// Swaps the DLC loop for the scene-load loop, which resets the fill to zero.
		/// </summary>
		private void _gameLoadManager_OnGameSceneLoading(object sender, System.EventArgs e)
		{
			if (_showingLoadProgress != null)
				StopCoroutine(_showingLoadProgress);
			_showingLoadProgress = StartCoroutine(DoShowLoadProgress());
		}

		/// <summary>
		/// Advances to the second choice screen: Facebook, recover, or back.
		/// </summary>
		public void OnLoginTapped()
		{
			ShowFacebookAndRetrieveButtons();
		}

		public void OnFacebookTapped()
		{
			ShowLoadingItems();
			_gameLoadManager.StartFacebookGame();
		}

		public void OnRecoverTapped()
		{
			ShowDeviceAccountsScrollView();
		}

		public void OnBackTapped()
		{
			ShowNewGameAndLoginButtons();
		}

		public void OnHelpTapped()
		{
			ShowHelpInfo();
		}

		/// <summary>
		/// Callback for GetAccountsRegisteredToDevice. Old cards are destroyed first, then one card
		/// is created per account. SetParent with false keeps each card's local layout relative to
		/// the scroll content instead of preserving its world position. An empty list leaves the
		/// panel empty.
		/// </summary>
		private void CreateDeviceAccountCards(List<UserData<CatCafePublicData>> userAccounts)
		{
			_userAccounts = userAccounts;

			foreach (var card in _cards)
			{
				GameObject.Destroy(card.gameObject);
			}
			_cards.Clear();

			foreach (UserData<CatCafePublicData> user in _userAccounts)
			{
				DeviceAccountCard card = _deviceAccountCardFactory.Create(user);
				card.transform.SetParent(_deviceAccountsContentPanel, false);
				card.OnButtonTapped += Card_OnButtonTapped;
				_cards.Add(card);
			}
		}

		/// <summary>
		/// The sender is cast to DeviceAccountCard, so this handler must only be attached to cards.
		/// The recovered account is always tagged GUEST, using the card's user data and ID.
		/// </summary>
		private void Card_OnButtonTapped(object sender, System.EventArgs e)
		{
			DeviceAccountCard card = (DeviceAccountCard)sender;
			AccountInformationInstance info = new AccountInformationInstance();
			info.GameUserData = card.GameUserData;
			info.AccountType = Constants.AccountTypes.GUEST;
			info.AccountID = card.AccountID;
			
			// Everything is hidden before recovery begins; the load events raised afterwards bring
			// back the status text.
			DisableAll();

			_gameLoadManager.RecoverAccount(info);
		}

		/// <summary>
		/// Loading state: all buttons and the account list are hidden, while the bar and status
		/// text are shown.
		/// </summary>
		private void ShowLoadingItems()
		{
			_newGameButton.gameObject.SetActive(false);
			_loginButton.gameObject.SetActive(false);
			_facebookButton.gameObject.SetActive(false);
			_recoverButton.gameObject.SetActive(false);
			_backButton.gameObject.SetActive(false);
			_deviceAccountsPanel.SetActive(false);
			_loadingBar.gameObject.SetActive(true);
			_localizedLoadingGameDataText.gameObject.SetActive(true);
			EnableHelpItems(false);
		}

		/// <summary>
		/// Toggles the visibility of the help button and the trouble text, and re-applies both keys
		/// on every call, whether help is being shown or hidden.
		/// </summary>
		private void EnableHelpItems(bool enable)
		{
			_helpButton.gameObject.SetActive(enable);
			_localizedHelpTroubleText.gameObject.SetActive(enable);
            _localizedHelpText.SetKeyAndUpdate(HELP_BUTTON_LOCALIZATION_KEY);
			_localizedHelpTroubleText.SetKeyAndUpdate(HELP_TROUBLE_LOCALIZATION_KEY);
        }

		/// <summary>
		/// Hides help, every button and the account list, but leaves the bar and status text as
		/// they were.
		/// </summary>
		private void ShowRetrievingAccountsText()
		{
            EnableHelpItems(false);
            _newGameButton.gameObject.SetActive(false);
			_loginButton.gameObject.SetActive(false);
			_facebookButton.gameObject.SetActive(false);
			_recoverButton.gameObject.SetActive(false);
			_backButton.gameObject.SetActive(false);
			_deviceAccountsPanel.SetActive(false);
		}

		/// <summary>
		/// First choice screen. The labels are refreshed each time the screen is shown, so they
		/// reflect the current language.
		/// </summary>
		public void ShowNewGameAndLoginButtons()
		{
            EnableHelpItems(true);
            _newGameButton.gameObject.SetActive(true);
			_loginButton.gameObject.SetActive(true);
			_facebookButton.gameObject.SetActive(false);
			_recoverButton.gameObject.SetActive(false);
			_backButton.gameObject.SetActive(false);
			_deviceAccountsPanel.SetActive(false);
			_localizedLoadingGameDataText.gameObject.SetActive(false);
			_loadingBar.gameObject.SetActive(false);

			_localizedNewGameText.SetKeyAndUpdate(NEW_GAME_LOCALIZATION_KEY);
			_localizedLoginText.SetKeyAndUpdate(LOGIN_BUTTON_LOCALIZATION_KEY);
		}

		/// <summary>
		/// Second choice screen. Back is shown so that OnBackTapped can return to the first screen.
		/// </summary>
		private void ShowFacebookAndRetrieveButtons()
		{
            EnableHelpItems(false);
            _newGameButton.gameObject.SetActive(false);
			_loginButton.gameObject.SetActive(false);
			_facebookButton.gameObject.SetActive(true);
			_recoverButton.gameObject.SetActive(true);
			_backButton.gameObject.SetActive(true);
			_loadingBar.gameObject.SetActive(false);
			_deviceAccountsPanel.SetActive(false);
			_localizedLoadingGameDataText.gameObject.SetActive(false);

			_localizedFacebookText.SetKeyAndUpdate(LOGIN_FACEBOOK_LOCALIZATION_KEY);
			_localizedRecoverText.SetKeyAndUpdate(RECOVER_LABEL_LOCALIZATION_KEY);
			_localizedBackText.SetKeyAndUpdate(BACK_BUTTON_LOCALIZATION_KEY);
		}

		/// <summary>
		/// Shows the account panel immediately; its cards fill in when the account request calls
		/// CreateDeviceAccountCards.
		/// </summary>
		private void ShowDeviceAccountsScrollView()
		{
            EnableHelpItems(false);
            _newGameButton.gameObject.SetActive(false);
			_loginButton.gameObject.SetActive(false);
			_facebookButton.gameObject.SetActive(false);
			_recoverButton.gameObject.SetActive(false);
			_backButton.gameObject.SetActive(true);
			_loadingBar.gameObject.SetActive(false);
			_deviceAccountsPanel.SetActive(true);
			_localizedLoadingGameDataText.gameObject.SetActive(false);

			_localizedBackText.SetKeyAndUpdate(BACK_BUTTON_LOCALIZATION_KEY);
			_playerAccountManager.GetAccountsRegisteredToDevice(CreateDeviceAccountCards);
		}

		/// <summary>
		/// Needs a StandaloneHelpButton component on the same object as the help button.
		/// </summary>
		private void ShowHelpInfo()
		{
			_helpButton.GetComponent<StandaloneHelpButton>().OpenFAQ();
		}

		/// <summary>
		/// Resets the bar to zero with no text, then loops once per frame. The fill follows
		/// GameSceneLoadProgress only while GameSceneLoading is true; the loop ends only when the
		/// coroutine is stopped.
		/// </summary>
		private IEnumerator DoShowLoadProgress()
		{
			_loadingBar.gameObject.SetActive(true);
			_localizedLoadingGameDataText.SetKeyAndUpdate(LOADING_GAME_LOCALIZATION_KEY);
			_localizedLoadingGameDataText.gameObject.SetActive(true);
			_loadingBar.EnableText(false);
			_loadingBar.SetFillPercent(0.0f);
			while (true)
			{
				if (_gameLoadManager.GameSceneLoading)
				{
					_loadingBar.SetFillPercent(_gameLoadManager.GameSceneLoadProgress);
				}
				yield return null;
			}
		}

		/// <summary>
		/// Runs once per frame until stopped. With files to download, the fill equals completed
		/// files over the total plus the current file's share. For example, with 4 files,
		/// CurrentDLCIndex 3 and GetDLCProgress 0.5, the count is 2, the share is 0.25, and the
		/// fill is 0.5 + 0.125 = 0.625.
		/// </summary>
		private IEnumerator ShowDLCDownloadProgress()
		{
			_localizedLoadingGameDataText.SetKeyAndUpdate(DOWNLOADING_GAME_DATA_LOCALIZATION_KEY);
			float previousProgress = 0.0f;
			while (true)
			{

				if (_dlcManager.TotalFilesToDownload > 0)
				{
					_loadingBar.EnableText(true);
					// Subtracts one to get the number of finished files, clamped so an index of 0
					// cannot yield -1.
					int invalidSafeGuard = Mathf.Max(0, _dlcManager.CurrentDLCIndex - 1);
					_loadingBar.SetText(invalidSafeGuard, _dlcManager.TotalFilesToDownload);

					// The division is reached only inside the branch where the total is above
					// zero.
					float filePortion = 1f / _dlcManager.TotalFilesToDownload;
					float downloadProgress = (invalidSafeGuard / (float)_dlcManager.TotalFilesToDownload) + (filePortion * _dlcManager.GetDLCProgress);
					// Keeping the maximum stops the bar from moving backwards when the index or
					// per-file progress resets between files.
					float progress = Mathf.Max(previousProgress, downloadProgress);
					previousProgress = progress;
					_loadingBar.SetFillPercent(progress);
				}
				else
				{
					// With nothing to download, the count text is hidden and the bar is shown
					// full.
					_loadingBar.EnableText(false);
					_loadingBar.SetFillPercent(1.0f);;
				}
				yield return null;
			}
		}

	}
}
