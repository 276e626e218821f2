/*
 * Drives the game start-up sequence: fetch platform settings, check the build number against
 * minimum and recommended versions, optionally download DLC, log in, load game data, ask for
 * privacy consent if needed, then load the main scene. Each stage hands the next stage to a
 * service as a completion callback, so the chain advances asynchronously and stops at any stage
 * that fails or needs the player. Events are raised as stages begin or block so UI can show
 * progress or prompts; blocking events for settings errors and consent carry the callback that
 * resumes the chain. Scene loads are kept as AsyncOperation fields so their progress can be read.
 */
using System;
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Events;
using CatCafe.Instances;
using CatCafe.Injection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UPlatform;
using Zenject;
using CatCafe.Enums;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;

namespace CatCafe.Managers
{
    // Essentially a state machine that transitions between the various stages of game load.
    public class GameLoadManager
    {
        /// <summary>
        /// Names passed to SceneManager; they must match scene names in the build settings.
        /// </summary>
        private const string MAIN_SCENE_NAME = "MainScene";
        private const string LOGIN_SCENE_NAME = "LoginScene";

        // We have custom progress bars for loading scenes, hence having our own references to ASyncOperations.
        private AsyncOperation _gameSceneLoad;
        private AsyncOperation _loginSceneLoad;

		private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;

        private DLCManager _dlcManager;
        private GlobalSettings _globalSettings;
        private LoginManager _loginManager;
        private PlayerAccountManager _playerAccountManager;
        private PersistenceManager _persistenceManager;
        private DataManager _dataManager;
        private PlatformSettingsManager _platformSettingsManager;
        private AnalyticsManager _analyticsManager;

        public event EventHandler OnGameLoadStarted;
        public event EventHandler OnDownloadingPlatformSettings;
        public event EventHandler OnLoggingIn;
        public event EventHandler OnDownloadingDLC;
        public event EventHandler OnDownloadingDLCComplete;
        public event EventHandler OnRetrievingAccountsForDevice;
        public event EventHandler OnGameDataDownloading;
        public event EventHandler OnValidatingGameData;
        public event EventHandler OnGameSceneLoading;
        public event EventHandler OnGameVersionInvalid;
        public event EventHandler OnGameVersionBehind;
        public event EventHandler<GDPRAcceptanceRequiredEventArgs> OnGDPRAcceptanceRequired;
        public event EventHandler<PlatformSettingsErrorEventArgs> OnGetPlatformSettingsError;
        public event EventHandler OnAccountsFoundForDevice;

        /// <summary>
        /// Progress reads 0 until a load has been started.
        /// </summary>
        public float GameSceneLoadProgress { get { return _gameSceneLoad != null ? _gameSceneLoad.progress : 0f; } }
        public float LoginSceneLoadProgress { get { return _loginSceneLoad != null ? _loginSceneLoad.progress : 0f; } }
        public bool GameSceneLoading { get { return _gameSceneLoad != null; } }

        [Inject]
		private void Initialize(DLCManager dlcManager, GlobalSettings globalSettings, LoginManager loginManager, PlayerAccountManager playerAccountManager, PersistenceManager persistenceManager, PlatformServer<WorldInstance, CatCafePublicData> platformServer, DataManager dataManager, PlatformSettingsManager platformSettingsManager, AnalyticsManager analyticsManager)
        {
            _dlcManager = dlcManager;
            _globalSettings = globalSettings;
            _loginManager = loginManager;
            _playerAccountManager = playerAccountManager;
            _persistenceManager = persistenceManager;
            _platformServer = platformServer;
            _dataManager = dataManager;
            _platformSettingsManager = platformSettingsManager;
            _analyticsManager = analyticsManager;
		}

        public void StartGameLoadSequence()
        {
            // Entry point; everything after settings retrieval runs through callbacks.
            GetPlatformSettings(HandleGetPlatformSettingsSuccess);
        }

        public void StartNewGame()
        {
            _loginManager.LoginNewUser(HandleLoggedIn);
        }

        public void StartFacebookGame()
        {
            OnLoggingIn?.Invoke(this, null);
            _loginManager.LoginFacebook(HandleLoggedIn);
        }

        public void RecoverAccount(AccountInformationInstance accountInformation)
        {
            _loginManager.Login(accountInformation, HandleLoggedIn);
        }

        public void Restart()
        {
            // Only reloads the login scene; login state is left as it is.
            _loginSceneLoad = SceneManager.LoadSceneAsync(LOGIN_SCENE_NAME);
        }

        public void Logout()
        {
            // Logging out happens before the scene reload, so the new login scene starts logged
            // out.
            _loginManager.Logout();
            _loginSceneLoad = SceneManager.LoadSceneAsync(LOGIN_SCENE_NAME);
        }

        private void HandleGetPlatformSettingsSuccess()
        {
            var validBuildNumber = IsBuildNumberValid();

            // A build below the minimum ends the sequence here; no DLC or login follows.
            if (!validBuildNumber)
            {
                OnGameVersionInvalid?.Invoke(this, new EventArgs());
                return;
            }

            // Example: build 40 with minimum 38 and recommended 45 passes the first check but
            // stops here with OnGameVersionBehind.
            var buildNumberUpToDate = IsBuildNumberUpToDate();

            if (!buildNumberUpToDate)
            {
                OnGameVersionBehind?.Invoke(this, new EventArgs());
                return;
            }

            StartDLCDownload();
        }

        /// <summary>
        /// Public, so the chain can also be resumed at the DLC stage directly.
        /// </summary>
        public void StartDLCDownload()
		{
			if(_globalSettings.DownloadDLC) 
			{
				Debug.Log("Toggle 'DownloadDLC' set to true - downloading DLC");
				// forceAll is false, so only missing or changed files are fetched.
				_dlcManager.RetrieveManifestAndRequiredDLC(false, HandleDLCDownloadedSuccess);
				OnDownloadingDLC?.Invoke(this, new EventArgs());
			}
			else
			{
				Debug.Log("Toggle 'DownloadDLC' set to false - skipping DLC download");
				HandleDLCDownloadedSuccess();
			}
		}

		private void HandleDLCDownloadedSuccess()
        {
            OnDownloadingDLCComplete?.Invoke(this, EventArgs.Empty);

            // Runs after DLC so strings come from the newly downloaded files when they are listed
            // in the manifest.
            _dataManager.LoadDLCStringsIfExistsInManifest();

            // An already logged-in session skips account lookup and goes straight to loading game
            // data.
            if(!_loginManager.LoggedIn)
            {
                // Get information about saved account for device
                var localAccount = _loginManager.LoadLocalAccountInformation();

                // A saved account for this device logs in directly; otherwise the server is asked
                // which accounts belong to the device.
                if(_loginManager.LocalAccountInformationExists())
                {
                    OnLoggingIn?.Invoke(this, null);
                    _loginManager.Login(localAccount, HandleLoggedIn);
                }
                else
                {
                    OnRetrievingAccountsForDevice?.Invoke(this, null);

                    Debug.Log("Getting accounts registered to device.");
                    _playerAccountManager.GetAccountsRegisteredToDevice(HandleDeviceAccountsRetrieved);
                }
            }
            else
            {
                HandleLoggedIn();
            }
        }

        private void GDPRAccepted()
        {
            _playerAccountManager.AcceptPrivacyTerms();

            // Force persist current user consent choice in case the user
            // fails to move to any game screens.
            _persistenceManager.SaveUserGame(null);

            OnGameSceneLoading?.Invoke(this, new EventArgs());
            _gameSceneLoad = SceneManager.LoadSceneAsync(MAIN_SCENE_NAME);
        }

        private void GameDataValidated()
        {
            // Saving the account locally lets the next launch take the direct login branch in
            // HandleDLCDownloadedSuccess.
            _loginManager.SaveLocalAccountInformation(_playerAccountManager.AccountInformation);

            if(_playerAccountManager.PrivacyTermsAccepted)
            {
                GDPRAccepted();
            }
            else
            {
                // The event carries GDPRAccepted as its continuation, so the main scene loads only
                // once the prompt calls it back.
                OnGDPRAcceptanceRequired(this, new GDPRAcceptanceRequiredEventArgs(GDPRAccepted));
                _analyticsManager.LogAnalytic(TrackedEvent.PreGDPR, null);
            }
        }

        private void HandleGameDataLoaded()
        {
            OnValidatingGameData?.Invoke(this, new EventArgs());
            GameDataValidated();
        }

        private void HandleLoggedIn()
        {
            OnGameDataDownloading?.Invoke(this, new EventArgs());
            _persistenceManager.LoadGame(HandleGameDataLoaded);
        }

        private void HandleDeviceAccountsRetrieved(List<UserData<CatCafePublicData>> accounts)
        {
            // No accounts means a new user is created; otherwise the chain pauses until the player
            // picks an account, for example via RecoverAccount.
            if(accounts.Count == 0)
            {
                StartNewGame();
            }
            else
            {
                OnAccountsFoundForDevice?.Invoke(this, new EventArgs());
            }
        }

        private bool IsBuildNumberValid()
        {
			return _globalSettings.BuildNumber >= _platformSettingsManager.MinVersion;
        }

        private bool IsBuildNumberUpToDate()
		{
			return _globalSettings.BuildNumber >= _platformSettingsManager.RecommendedVersion;
        }

        private void GetPlatformSettings(Action onGetSettingsSuccessful)
        {
            Debug.Log("Get platform settings.");
            OnDownloadingPlatformSettings?.Invoke(this, null);

            _platformServer.GetSettings((jsonData) => HandleGetSettings(jsonData, onGetSettingsSuccessful));
        }

        private void HandleGetSettings(JsonData jsonData, Action onGetSettingsSuccessful)
        {
			// A missing response, a non-OK status or an empty body is a failure, and stored
			// settings are cleared.
			if(jsonData == null || jsonData.StatusCode != HttpStatusCode.OK || string.IsNullOrEmpty(jsonData.jsonString))
            {
                _platformSettingsManager.Data = null;

                OnGetPlatformSettingsError?.Invoke(this, new PlatformSettingsErrorEventArgs(jsonData, onGetSettingsSuccessful));
            }
            else 
            {
                // Settings are stored before the checks below because the version checks read
                // MinVersion and RecommendedVersion from them.
                var platformSettings = JsonUtility.FromJson<PlatformSettingsData>(jsonData.jsonString);
                _platformSettingsManager.Data = platformSettings;

                // Reported errors or maintenance mode block the sequence even though the settings
                // parsed and stay stored.
                if (platformSettings.errors.Count > 0 || platformSettings.maintenance)
                {
                    OnGetPlatformSettingsError?.Invoke(this, new PlatformSettingsErrorEventArgs(jsonData, onGetSettingsSuccessful));
                }
                else
                {
                    onGetSettingsSuccessful();
                }
            }
        }
	}
}
