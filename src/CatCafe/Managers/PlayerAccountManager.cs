/*
 * Tracks the current account and drives it through the platform server. Login stores the given
 * AccountInformationInstance and signs in either directly or, for Facebook accounts, after a
 * Facebook login supplies the user ID and token. Guests can be linked to Facebook through
 * AddAccount, accounts tied to this device can be recovered, and an email address can be
 * subscribed to the newsletter. Server results come back to the private Handle methods: successes
 * run the caller's callback, while errors are mostly raised through the public error events. Most
 * members dereference AccountInformation, so Login must run first; LogOut sets it back to null.
 */
using System;
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Events;
using CatCafe.Injection;
using CatCafe.Instances;
using UnityEngine;
using Zenject;
using UPlatform;

//Designed to manage an Accounts current status no matter what the situation: logged in, not connected to facebook etc
namespace CatCafe.Managers
{
	public class PlayerAccountManager
	{
		/// <summary>
		/// The error events are null-checked before raising, so with no subscribers they are simply
		/// not raised.
		/// </summary>
		public event EventHandler<AddAccountErrorEventArgs> OnErrorDuringAddAccount;
		public event EventHandler<LoginErrorEventArgs> OnErrorDuringLogin;
		public event EventHandler<RecoverUserErrorEventArgs> OnErrorDuringRecoverUser;
		public event EventHandler<RemoteErrorEventArgs<SubscriptionData>> OnErrorDuringEmailSubscribe;

		public delegate void FacebookLoginCancelled();
		/// <summary>
		/// Raised only when a Facebook login started by Login is cancelled; cancelling while
		/// linking a guest just logs out of Facebook.
		/// </summary>
		public event FacebookLoginCancelled OnFacebookLoginCancelled;

		/// <summary>
		/// Null until Login, and null again after LogOut.
		/// </summary>
		public AccountInformationInstance AccountInformation { get; private set; }

		private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;
		private static readonly List<string> facebookPermissions = new List<string> { "public_profile", "email" };
		private FacebookManager _facebookManager;
		private GlobalSettings _globalSettings;
		private DeviceManager _deviceManager;

		/// <summary>
		/// There is no null check, so reading or setting this before Login dereferences a null
		/// AccountInformation.
		/// </summary>
		public UserGame<CatCafePublicData> UserGameData {
			get { return AccountInformation.GameUserData; }
			set { AccountInformation.GameUserData = value;}
		}

		public bool PrivacyTermsAccepted {
			get { return AccountInformation.GameUserData.gdpr_acceptance; }
		}

		/// <summary>
		/// Usable before Login: returns an empty string when no account or game data exists. This
		/// is the platform user ID from GameUserData, not AccountInformation.AccountID, which holds
		/// the login account's own ID.
		/// </summary>
		public string AccountID {
			get { return AccountInformation != null && AccountInformation.GameUserData != null ? AccountInformation.GameUserData.id.ToString() : string.Empty; }
		}

		[Inject]
		void Initialize(PlatformServer<WorldInstance, CatCafePublicData> platformServer, FacebookManager facebookManager, GlobalSettings globalSettings, DeviceManager deviceManager) {
			_platformServer = platformServer;
			_facebookManager = facebookManager;
			_globalSettings = globalSettings;
			_deviceManager = deviceManager;
		}

		/// <summary>
		/// Changes only the local game data flag; no server request is made here.
		/// </summary>
		public void AcceptPrivacyTerms() {
			UserGameData.gdpr_acceptance = true;
		}

		public void RegisterEmail(string emailAddress, Action onSuccesCallback, Action onFailedCallback) {
			_platformServer.SubcribeToNewsletter(emailAddress, _deviceManager.GetCurrentLanguageCode(),
				(data) => {
					HandleEmailSubscribeResult(data, onSuccesCallback, onFailedCallback);
				});
		}

		/// <summary>
		/// Example: a Facebook-linked account shows the Facebook profile name unless the game saves
		/// locally; in that case it shows "Guest", like any unlinked account.
		/// </summary>
		public string UserName {
			get { return !_globalSettings.SaveLocally && IsAccountLinkedToFacebook ? _facebookManager.ProfileName : "Guest"; }
		}

		public bool IsAccountLinkedToFacebook {
			get { return AccountInformation != null && AccountInformation.AccountType == Constants.AccountTypes.FACEBOOK; }
		}

		/// <summary>
		/// Uses the same device identifier that LoginServer sends at login.
		/// </summary>
		public void GetAccountsRegisteredToDevice(Action<List<UserData<CatCafePublicData>>> onAccountsRetrievedCallback) {
			string deviceID = SystemInfo.deviceUniqueIdentifier;
			_platformServer.RecoverUser(deviceID, data => {
				HandleRecoverUserResult(data, onAccountsRetrievedCallback);
			});
		}

		/// <summary>
		/// Facebook cancel and failure both only log out of Facebook, so neither caller callback
		/// runs. On success the Facebook user ID is added to the current account, which must
		/// already be logged in.
		/// </summary>
		public void LoginCurrentGuestWithFacebook(Action loginSuccessful, Action loginFailed) {
			_facebookManager.Login(
				(userID, accessToken) => { AddAccount(userID, accessToken, loginSuccessful, loginFailed); }, 
				_facebookManager.Logout,
				_facebookManager.Logout
			);
		}

		public void Login(AccountInformationInstance accountInformation, Action loginSuccessfulCallback) {
			AccountInformation = accountInformation;

			// Facebook accounts authenticate with Facebook before the server login, and the
			// Facebook user ID and token then replace the stored ones.
			if (AccountInformation.AccountType == Constants.AccountTypes.FACEBOOK) {
				_facebookManager.Login(
					(userID, accessToken) => { LoginServerWithFacebookAuth(userID, accessToken, loginSuccessfulCallback); }, 
					HandleFacebookLoginCancelled,
					() => { HandleFacebookLoginFailed(loginSuccessfulCallback); }
				);
			}  else {
				LoginServer(loginSuccessfulCallback);
			}
		}

		private void HandleFacebookLoginCancelled() {
			if (OnFacebookLoginCancelled != null) {
				OnFacebookLoginCancelled.Invoke();
			}
		}

		private void HandleFacebookLoginFailed(Action loginSuccessfulCallback) {
			//Passonto LM to handle (every error triggered, not just fb)
			if (OnErrorDuringLogin != null) {
				// Null data marks a failure that came from Facebook rather than from the server;
				// the success callback is passed along with the event.
				OnErrorDuringLogin(this, new LoginErrorEventArgs(null, loginSuccessfulCallback));
			}
		}

		public void LogOut() {
			// The Facebook logout happens before the account is cleared, because the check needs
			// AccountInformation.
			if (AccountInformation != null && AccountInformation.AccountType == Constants.AccountTypes.FACEBOOK) {
				LogOutFacebook();
			}
			AccountInformation = null;
		}

		private void AddAccount(string facebookUserID, string accessToken, Action onAddAccountSuccess, Action onAccountAddFailed) {
			// user_id is the current account's ID, which a successful server login has replaced
			// with the server's account_id; account_id is the Facebook user ID being linked.
			UserAccountStruct userAccount = new UserAccountStruct {
				user_id = AccountInformation.AccountID,
				account_type = (int) Constants.AccountTypes.FACEBOOK,
				account_id = facebookUserID
			};

			_platformServer.AddAccount(userAccount, data => {
				HandleAddAccountDelegate(data, facebookUserID, accessToken, onAddAccountSuccess, onAccountAddFailed);
			});
		}

		private void HandleAddAccountDelegate(EmptyData data, string facebookUserID, string accessToken, Action onAddAccountSuccess, Action onAccountAddFailed) {
			//Note: 9 = account already assigned
			if (data.HasErrors()) {
				// For the account-exists error on a successful HTTP status, the Facebook session
				// is closed and onAccountAddFailed runs, and the error event is still raised
				// afterwards. Any other error only raises the event, and onAccountAddFailed is not
				// called.
				if (data.IsSuccessStatusCode && data.errors.Contains((int)Constants.errors.ERROR_SOCIAL_ACCOUNT_EXISTS)) {
					LogOutFacebook();
					onAccountAddFailed();
				}
				if (OnErrorDuringAddAccount != null) {
					OnErrorDuringAddAccount(this, new AddAccountErrorEventArgs(data));
				}
			} else {
				// Only the local account type changes; AccountID and AccessToken keep their
				// current values.
				AccountInformation.AccountType = Constants.AccountTypes.FACEBOOK;
				if (onAddAccountSuccess != null) {
					onAddAccountSuccess();
				}
			}
		}

		private void LoginServer(Action loginSuccessfulCallback) {
			string deviceID = SystemInfo.deviceUniqueIdentifier;
			// The device identifier doubles as the device name sent to the server.
			string deviceName = deviceID;

            Debug.Log("Sending login request to server.");

            // An account with no ID gets a new random GUID on every call. It is not stored until a
            // successful result replaces AccountID with the server's value.
            string accountID = !string.IsNullOrEmpty(AccountInformation.AccountID) ? AccountInformation.AccountID : Guid.NewGuid().ToString();

            _platformServer.Login(deviceID, accountID, deviceName, 
				(int) AccountInformation.AccountType, AccountInformation.AccessToken, 
				data => { HandleServerLoginResult(data, loginSuccessfulCallback); });
		}

		private void LoginServerWithFacebookAuth(string userID, string accessToken, Action loginSuccessfulCallback) {
			AccountInformation.AccountID = userID;
			AccountInformation.AccessToken = accessToken;
			LoginServer(loginSuccessfulCallback);
		}

		private void LogOutFacebook() {
			_facebookManager.Logout();
		}

		private void HandleServerLoginResult(LoginData data, Action loginSuccessfulCallback) {
			if (data.HasErrors()) {
				if (OnErrorDuringLogin != null) {
					OnErrorDuringLogin(this, new LoginErrorEventArgs(data, loginSuccessfulCallback));
				}
			} else {
				// The server's account ID, token and type overwrite the local ones, and the token
				// is also handed to the shared platform server instance.
				AccountInformation.AccountID = data.userAccount.account_id;
				AccountInformation.AccessToken = data.access_token;
				AccountInformation.AccountType = (Constants.AccountTypes) data.userAccount.account_type;
				_platformServer.AccessToken = data.access_token;

				Debug.Log("Login successful");
				loginSuccessfulCallback();
			}
		}

		private void HandleRecoverUserResult(RecoveredUserData<CatCafePublicData> data, Action<List<UserData<CatCafePublicData>>> onAccountsRetrievedCallback) {
			if (data.HasErrors()) {
				if (OnErrorDuringRecoverUser != null) {
					OnErrorDuringRecoverUser(this, new RecoverUserErrorEventArgs(data));
				}
			} else {
				if (onAccountsRetrievedCallback != null) {
					// Passes the server's list of users straight to the caller.
					onAccountsRetrievedCallback(data.users);
				}
			}
		}

		private void HandleEmailSubscribeResult(SubscriptionData data, Action onSuccessCallback, Action onFailedCallback) {
			// There are two failure paths. Server errors raise the event and then call
			// onFailedCallback, while a response without errors but with success false calls only
			// onFailedCallback.
			if (data.HasErrors()) {
				if (OnErrorDuringEmailSubscribe != null) {
					OnErrorDuringEmailSubscribe(this, new RemoteErrorEventArgs<SubscriptionData>(data));
				}

				if (onFailedCallback != null) {
					onFailedCallback();
				}
			} else {
				if (data.success) {
					if (onSuccessCallback != null) {
						onSuccessCallback();
					}
				} else {
					if (onFailedCallback != null) {
						onFailedCallback();
					}
				}
			}
		}
	}
}
