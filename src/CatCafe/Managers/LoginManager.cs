/*
 * Coordinates player sign-in on top of PlayerAccountManager and a JSON file of account details
 * kept under Application.persistentDataPath. New-user and Facebook logins build or load an
 * AccountInformationInstance and pass it to Login. Login goes through PlayerAccountManager unless
 * GlobalSettings.SaveLocally is set, then marks LoggedIn and runs the caller's callback. The local
 * file is written after a guest links Facebook, read back for Facebook logins, and deleted on
 * Logout.
 */
using System;
using System.IO;
using UnityEngine;
using Zenject;
using CatCafe.Instances;
using CatCafe.Enums;

namespace CatCafe.Managers
{
    public class LoginManager
    {
        const string SAVE_FILE_NAME = "PlayerAccountInstance.json";
        string SavePath => Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME);

        public bool LoggedIn { get; private set; }

        WorldManager _worldManager;
        PlayerAccountManager _playerAccountManager;
        Injection.GlobalSettings _globalSettings;
        AnalyticsManager _analyticsManager;

        public event EventHandler OnFacebookLoginCancelled;

        /// <summary>
        /// Called by Zenject after construction. Besides storing dependencies it turns off
        /// multi-touch input and re-raises PlayerAccountManager's Facebook cancellation as this
        /// class's OnFacebookLoginCancelled with empty EventArgs.
        /// </summary>
        [Inject]
        private void Initialise(WorldManager worldManager, PlayerAccountManager playerAccountManager, LocalizationManager localizationManager,
             PersistenceManager persistenceManager, Injection.GlobalSettings globalSettings, AnalyticsManager analyticsManager)
        {
            _worldManager = worldManager;
            _playerAccountManager = playerAccountManager;
            _globalSettings = globalSettings;
            Input.multiTouchEnabled = false;
            _analyticsManager = analyticsManager;


            _playerAccountManager.OnFacebookLoginCancelled += () =>
            {
                OnFacebookLoginCancelled?.Invoke(this, new EventArgs());
            };
        }

        public void Logout()
        {
            LoggedIn = false;
            // The local file is removed before PlayerAccountManager logs out, so a later
            // LoginFacebook starts from a new AccountInformationInstance unless the file is saved
            // again.
            DiscardLocalAccountInformation();
            _playerAccountManager.LogOut();
        }

        public void LoginNewUser(Action onLoginSuccessful)
        {
            // World state is reset and first-load analytics are recorded before the fresh account
            // is logged in.
            _worldManager.InitialiseState();
            var accountInfo = new AccountInformationInstance();
            _analyticsManager.SetItsTheFirstLoad();
            _analyticsManager.LogAnalytic(TrackedEvent.NewGameCreated, null);

            Login(accountInfo, onLoginSuccessful);
        }

        public void LoginFacebook(Action onLoginSuccessful)
        {
            var accountInfo = LoadLocalAccountInformation();
            // A missing or unusable local file, for example one with an empty UserID, counts as a
            // new game and logs the same analytics as LoginNewUser.
            if (accountInfo == null)
            {
                accountInfo = new AccountInformationInstance();
                _analyticsManager.SetItsTheFirstLoad();
                _analyticsManager.LogAnalytic(TrackedEvent.NewGameCreated, null);
            }
            accountInfo.AccountType = Constants.AccountTypes.FACEBOOK;

            Login(accountInfo, onLoginSuccessful);
        }

        public void LoginGuestWithFacebook(Action onLoginSuccessful, Action onFacebookAlreadyRegistered)
        {
            _playerAccountManager.LoginCurrentGuestWithFacebook(() =>
            {
                // The account details held by PlayerAccountManager after linking are saved locally
                // before the caller is notified; onFacebookAlreadyRegistered is passed straight
                // through.
                SaveLocalAccountInformation(_playerAccountManager.AccountInformation);
                onLoginSuccessful.Invoke();
            }, onFacebookAlreadyRegistered);
        }

        public void Login(AccountInformationInstance accountInformation, Action onLoginSuccessful)
        {
            // With SaveLocally set, no server login happens and the account information passed in
            // is not used.
            if (!_globalSettings.SaveLocally)
            {
                _playerAccountManager.Login(accountInformation, () =>
                {
                    HandleLoggedIn(onLoginSuccessful);
                });
            }
            else
            {
                HandleLoggedIn(onLoginSuccessful);
            }

        }

        private void HandleLoggedIn(Action onLoginSuccessful)
        {
            LoggedIn = true;
            onLoginSuccessful?.Invoke();
        }

        public bool LocalAccountInformationExists()
        {
            var accountInformationExists = false;
            try
            {
                if (File.Exists(SavePath))
                {
                    var json = File.ReadAllText(SavePath);
                    var loadedInformation = new AccountInformationInstance();
                    JsonUtility.FromJsonOverwrite(json, loadedInformation);
                    // A file only counts as an account when it parses and carries a non-empty
                    // UserID; read or parse exceptions are logged and yield false.
                    accountInformationExists = !string.IsNullOrEmpty(loadedInformation.UserID);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Error while retrieving local save information");
                Debug.Log(e.Message);
            }

            return accountInformationExists;
        }

        public AccountInformationInstance LoadLocalAccountInformation()
        {
            if (LocalAccountInformationExists())
            {
                Debug.Log("Account information exists locally");

                // The file is read and parsed a second time here, outside any try block, after the
                // check above has already parsed it once.
                var json = File.ReadAllText(SavePath);
                var information = new AccountInformationInstance();
                JsonUtility.FromJsonOverwrite(json, information);
                return information;
            }
            else
            {
                return null;
            }
        }

        public void SaveLocalAccountInformation(AccountInformationInstance accountInformation)
        {
            // Pretty-printed JSON replaces any existing file at the same path.
            var json = JsonUtility.ToJson(accountInformation, true);
            File.WriteAllText(SavePath, json);
        }

        public void DiscardLocalAccountInformation()
        {
            // File.Delete does not throw when the file is absent, so Logout also works when no
            // account was saved.
            File.Delete(SavePath);
        }
    }
}
