/*
 * Turns failures reported by the DLC, game-load, account and persistence managers into silent
 * retries or player prompts. Prompts go out through OnErrorWithAction as a title, a description
 * and an action for the listener to run once the player responds. Initialize subscribes every
 * handler to its manager's error event. Several handlers share one retries counter and escalate in
 * three steps: silent retries while it is under SILENT_RETRIES, then prompts whose action retries,
 * then, at RETRIES_BEFORE_RESET or on a restart-worthy reply, a counter reset and a prompt that
 * restarts, reloads or logs out. Prompt text is looked up by error code in the localization
 * manager.
 */
using UnityEngine;
using System;
using System.Text;
using UPlatform;
using CatCafe.Events;
using Zenject;
using Runaway.Extensions;
using CatCafe.Managers;
using System.Linq;
using CatCafe.Data;
using CatCafe.Instances;

public class RemoteErrorHandler
{
	//##### EVENTS #####
	public event EventHandler<RemoteErrorWithActionEventArgs> OnErrorWithAction;

	//##### Managers #####
	PersistenceManager _persistenceManager;
	PlayerAccountManager _playerAccountManager;
	GameLoadManager _gameLoadManager;
	LocalizationManager _localizationManager;
	LoginManager _loginManager;
	DLCManager _dlcManager;
	PlatformSettingsManager _platformSettingsManager;

	//##### Variables #####
	const int SILENT_RETRIES = 3;
	/// <summary>
	/// With SILENT_RETRIES at 3, counts 0 to 2 retry silently, 3 to 5 prompt with a retry, and 6
	/// triggers the reset branch.
	/// </summary>
	const int RETRIES_BEFORE_RESET = 6;
	/// <summary>
	/// One counter for all operations, so failures in different operations add up toward the same
	/// thresholds.
	/// </summary>
	int retries = 0;

	/// <summary>
	/// Built from the injected server URL; the connection check requests this address.
	/// </summary>
	Uri _connectionTestUri;
	/// <summary>
	/// Set while a connection check is in flight, so overlapping checks are refused.
	/// </summary>
	bool _checkingInternetConnection;

	[Inject]
	public void Initialize(
		PersistenceManager persistenceManager,
		PlayerAccountManager playerAccountManager,
		LoginManager loginManager,
		GameLoadManager gameLoadManager,
		LocalizationManager localizationManager,
		DLCManager dlcManager,
		PlatformSettingsManager platformSettingsManager,
		[Inject(Id = "ServerURL")] string serverUrl)
	{
		_persistenceManager = persistenceManager;
		_playerAccountManager = playerAccountManager;
		_loginManager = loginManager;
		_gameLoadManager = gameLoadManager;
		_localizationManager = localizationManager;
		_dlcManager = dlcManager;
		_platformSettingsManager = platformSettingsManager;

		// Each subscription routes one manager's error event to the matching handler below.
		_gameLoadManager.OnGetPlatformSettingsError += _gameLoadManager_OnGetPlatformSettingsError;

		_playerAccountManager.OnErrorDuringLogin += _playerAccountManager_OnErrorDuringLogin;
		_playerAccountManager.OnErrorDuringAddAccount += _playerAccountManager_OnErrorDuringAddAccount;
		_playerAccountManager.OnErrorDuringEmailSubscribe += _playerAccountManager_OnErrorDuringEmailSubscribe;
		_playerAccountManager.OnErrorDuringRecoverUser += _playerAccountManager_OnErrorDuringRecoverUser;

		_persistenceManager.OnErrorDuringLoad += _persistenceManager_OnErrorDuringLoad;
		_persistenceManager.OnErrorDuringSave += _persistenceManager_OnErrorDuringSave;

		_dlcManager.OnRetrieveManifestError += _dlcManager_OnRetrieveManifestError;
		_dlcManager.OnRetrieveFileError += _dlcManager_OnRetrieveFileError;


		_connectionTestUri = new Uri(serverUrl);
	}

	void _dlcManager_OnRetrieveManifestError(object sender, DLCRetrievalErrorEventArgs e)
	{
		Debug.Log("Error during get manifest");
		// The manifest path has two steps only: three silent retries, then a reset and a prompt.
		if (retries < SILENT_RETRIES) {
			retries++;
			_dlcManager.RetrieveManifestAndRequiredDLC(false, e.InterruptedAction);
		} else {
			retries = 0;

			ShowErrorWithAction("Retry Update", "Oops! There was an error retrieving updates.\nTap the button to try again.",
				() => {
					// The retry from the prompt passes true where the silent retry passes false.
					_dlcManager.RetrieveManifestAndRequiredDLC(true, e.InterruptedAction);
				});
		}
	}

	void _dlcManager_OnRetrieveFileError(object sender, DLCRetrievalErrorEventArgs e)
	{
		Debug.Log("Error during get DLC file");
		if (retries < SILENT_RETRIES)
		{
			Debug.Log("DLC file failed to be retrieved - try it again");

			retries++;
			// The failed file is put back on the retrieval stack before retrying, so the retry
			// fetches it again.
			_dlcManager.AddFileToRetrievalStack(e.Item);
			_dlcManager.RetrieveRequiredDLC(false, e.InterruptedAction);
		} else {
			retries = 0;

			Debug.Log("DLC file failed to be retrieved - start again from the top");
			ShowErrorWithAction("Retry Update", "Oops! There was an error retrieving updates.\nTap the button to try again.",
				() => {
					// After the silent retries, the prompt restarts from the manifest instead of
					// retrying the single file.
					_dlcManager.RetrieveManifestAndRequiredDLC(true, e.InterruptedAction);
				});
		}
	}

	//Helper method to look up the localized title and description for errors in Constants
	void ShowLocalizedErrorWithAction(Constants.errors errorID, Action actionOnComplete)
	{
		// The enum name gives the keys: ERROR_RELOAD becomes "ERROR_RELOAD_TITLE" and
		// "ERROR_RELOAD_DESC".
		string titleKey = string.Format("{0}_TITLE", errorID.ToString("f"));
		string descriptionKey = string.Format("{0}_DESC", errorID.ToString("f"));
		ShowLocalizedErrorWithAction(titleKey, descriptionKey, actionOnComplete);
	}

	void ShowLocalizedErrorWithAction(string titleKey, string descriptionKey, Action onHandledAction) {
		string title = _localizationManager.GetString(titleKey);
		string description = _localizationManager.GetString(descriptionKey);
		// With no subscriber, nothing is shown and the action is never run.
		if(OnErrorWithAction != null) {
			OnErrorWithAction(this, new RemoteErrorWithActionEventArgs(title, description, onHandledAction));
		}
	}

	/// <summary>
	/// The prompt of the first error code. A reply without codes (the backend or the network failed)
	/// gets the unknown-error prompt, as a save does.
	/// </summary>
	void ShowFirstErrorWithAction(ReturnedData data, Action onHandledAction) {
		if (data.errors.Count > 0) {
			// The first code is cast straight to the enum, so its localization keys come from that
			// enum's name.
			ShowLocalizedErrorWithAction((Constants.errors)data.errors[0], onHandledAction);
		} else {
			ShowLocalizedErrorWithAction("ERROR_UNKNOWN_TITLE", "ERROR_UNKNOWN_DESC", onHandledAction);
		}
	}

	void ShowErrorWithAction(string title, string description, Action onHandledAction) {
		if(OnErrorWithAction != null) {
			OnErrorWithAction(this, new RemoteErrorWithActionEventArgs(title, description, onHandledAction));
		}
	}

	/// <summary>
	/// Error codes that make a reply restart-worthy through ContainsRestartWorthyError.
	/// </summary>
	static readonly int[] RestartableErrors = new int[]
	{
		(int)Constants.errors.ERROR_SESSION_REGAINED,
		(int)Constants.errors.ERROR_GAME_SETTINGS_NOT_FOUND,
		(int)Constants.errors.ERROR_GAME_IN_MAINTENANCE,
		(int)Constants.errors.ERROR_USER_MAINTENANCE,
		(int)Constants.errors.ERROR_RELOAD,
		(int)Constants.errors.ERROR_USERGAME_MAINTENANCE,
		(int)Constants.errors.ERROR_SAVING_CERT,
		(int)Constants.errors.ERROR_LOADING_CERT,
		(int)Constants.errors.ERROR_FACEBOOK_LOGIN_FAILED
	};

	void _gameLoadManager_OnGetPlatformSettingsError(object sender, PlatformSettingsErrorEventArgs e)
	{
		PrintError("get platform sttings", e.Data);
		// A restart-worthy reply counts only with an OK status; the same content under an error
		// status is treated as a failed request and retried.
		if (retries >= RETRIES_BEFORE_RESET || (e.Data.StatusCode == System.Net.HttpStatusCode.OK && ContainsRestartWorthyError(e.Data))) {
			retries = 0;
			// Prefers the first error code stored on the platform settings data, falling back to
			// fixed English text when there are none.
			if (_platformSettingsManager.Data != null && _platformSettingsManager.Data.errors != null && _platformSettingsManager.Data.errors.Count > 0) {
				ShowLocalizedErrorWithAction((Constants.errors)_platformSettingsManager.Data.errors[0], _gameLoadManager.StartGameLoadSequence);
			} else {
				ShowErrorWithAction("SERVER CONTACT ERROR", "UNABLE TO ESTABLISH CONTACT WITH THE SERVER", _gameLoadManager.StartGameLoadSequence);
			}
		} else if (retries >= SILENT_RETRIES) { //If we failed, try again one more time.
			// The noisy branch increments the counter, so after three prompted retries the next
			// failure reaches the reset branch.
			retries++;
			if (_platformSettingsManager.Data != null && _platformSettingsManager.Data.errors != null && _platformSettingsManager.Data.errors.Count > 0) {
				ShowLocalizedErrorWithAction((Constants.errors)_platformSettingsManager.Data.errors[0], _gameLoadManager.StartGameLoadSequence);
			} else {
				ShowErrorWithAction("SERVER CONTACT ERROR", "UNABLE TO ESTABLISH CONTACT WITH THE SERVER", _gameLoadManager.StartGameLoadSequence);
			}

		} else {
			retries++;
			// Silent retry: the whole load sequence runs again.
			_gameLoadManager.StartGameLoadSequence();
		}
	}

	/// <summary>
	/// Uses no retry counter: a restart-worthy reply prompts a restart, and any other failure shows
	/// the Facebook login prompt with no action.
	/// </summary>
	void _playerAccountManager_OnErrorDuringAddAccount(object sender, AddAccountErrorEventArgs e)
	{
		PrintError("add account", e.AddAccountData);
		//Give user something to do and set code to retry once they've done this something
		if (e.AddAccountData.StatusCode == System.Net.HttpStatusCode.OK && ContainsRestartWorthyError(e.AddAccountData))
		{
			ShowLocalizedErrorWithAction((Constants.errors)e.AddAccountData.errors[0], _gameLoadManager.Restart);
		}
		else {
			ShowLocalizedErrorWithAction(Constants.errors.ERROR_FACEBOOK_LOGIN_FAILED, null);
		}
	}

	void _playerAccountManager_OnErrorDuringLogin(object sender, LoginErrorEventArgs e)
	{
		PrintError("login", e.LoginData);
		//Give user something to do and set code to retry once they've done this something
		if (retries >= RETRIES_BEFORE_RESET || (e.LoginData.StatusCode == System.Net.HttpStatusCode.OK && ContainsRestartWorthyError(e.LoginData)))
		{
			retries = 0;
			// The reset branch logs out through the game load manager.
			ShowFirstErrorWithAction(e.LoginData, _gameLoadManager.Logout);
		} else if (e.LoginData.errors.Contains((int)Constants.errors.ERROR_FACEBOOK_LOGIN_FAILED))
		{
			// A Facebook login failure skips the retries and resets the counter.
			retries = 0;
			ShowLocalizedErrorWithAction(Constants.errors.ERROR_FACEBOOK_LOGIN_FAILED, _loginManager.Logout);
		} else if (retries >= SILENT_RETRIES)  {//If we failed SILENT_RETRIES, try again one more time.
			retries++;
			// The prompt's action repeats the login with the stored account information and the
			// interrupted action.
			ShowFirstErrorWithAction(e.LoginData, () => { _playerAccountManager.Login(_playerAccountManager.AccountInformation, e.InterruptedAction); });

		} else {
			//Silently retry a few times in case connection is bad
			retries++;
			_playerAccountManager.Login(_playerAccountManager.AccountInformation, e.InterruptedAction);
		}
	}

	/// <summary>
	/// Always prompts, with no retry count, and the player's response restarts the load sequence.
	/// </summary>
	void _playerAccountManager_OnErrorDuringRecoverUser(object sender, RecoverUserErrorEventArgs e)
	{
		PrintError("recover user", e.RecoveredUserData);
		ShowFirstErrorWithAction(e.RecoveredUserData, _gameLoadManager.StartGameLoadSequence);
	}

	void _playerAccountManager_OnErrorDuringEmailSubscribe(object sender, RemoteErrorEventArgs<SubscriptionData> e)
	{
		PrintError("email subscribe", e.RemoteData);
		//Give user something to do and set code to retry once they've done this something
		if (e.IsSuccessStatusCode && ContainsRestartWorthyError(e.RemoteData))
		{
			retries = 0;
			ShowLocalizedErrorWithAction((Constants.errors)e.RemoteData.errors[0], _gameLoadManager.Restart);
		}
	}

	void PrintError(string stage, ReturnedData data)
	{
		var sb = new StringBuilder("Remote error during ");
		sb.Append(stage);
		// A null reply logs the stage alone.
		if (data != null)
		{
			sb.Append(" with StatusCode: ");
			sb.Append(data.StatusCode);
			// Error codes are logged when present; only a UserData reply without codes gets the
			// version or flag detail.
			if(data.errors.Count > 0){
				sb.Append(" and ErrorCodes: ");
				sb.Append(data.errors.ToString(","));
			}
			else if(data is UserData<WorldInstance, CatCafePublicData>){
				UserData<WorldInstance, CatCafePublicData> ud = data as UserData<WorldInstance, CatCafePublicData>;
				if (ud.serverVersion != _platformSettingsManager.ServerVersion){
					sb.Append(" and ServerVerion: ");
					sb.Append(ud.serverVersion);
					sb.Append(", but expected ServerVerion: ");
					sb.Append(_platformSettingsManager.ServerVersion);
				} else if(ud.user.maintenance || ud.userGame.maintenance || ud.userGame.reset){
					sb.Append(" and maintenance or reset flag triggered in userData");
				}
			}
		}
		Debug.LogWarning(sb);
	}

	/// <summary>
	/// True when a UserData reply disagrees on server version or carries a maintenance or reset
	/// flag, or when any error code is in RestartableErrors.
	/// </summary>
	bool ContainsRestartWorthyError(ReturnedData data)
	{
		bool introduceProblems = false;
		if(data is UserData<WorldInstance, CatCafePublicData>){
			var ud = data as UserData<WorldInstance, CatCafePublicData>;
			// Versions are compared only when both are set: reply 5 against settings 6 qualifies,
			// while reply 0 against settings 6 does not.
			if (ud.serverVersion > 0 && _platformSettingsManager.ServerVersionHasValue && ud.serverVersion != _platformSettingsManager.ServerVersion)
			{
				introduceProblems = true;
			}
			else if (ud.user.maintenance || ud.userGame.maintenance || ud.userGame.reset)
			{
				introduceProblems = true;
			}
		}
		if (data.errors.Any(e => RestartableErrors.Contains(e)))
		{
			introduceProblems = true;
		}
		return introduceProblems;
	}

	void _persistenceManager_OnErrorDuringLoad(object sender, PersistenceErrorEventArgs e)
	{
		PrintError("load", e.UserData);
		// Same three-step order as platform settings: reset first, then prompted retry, then
		// silent retry.
		if (retries >= RETRIES_BEFORE_RESET || (e.UserData.StatusCode == System.Net.HttpStatusCode.OK && ContainsRestartWorthyError(e.UserData)))
		{
			retries = 0;
			// Without error codes a version mismatch asks to reload, as a save does.
			if (e.UserData.errors.Count == 0 && e.UserData.serverVersion != _platformSettingsManager.ServerVersion) {
				ShowLocalizedErrorWithAction(Constants.errors.ERROR_RELOAD, _gameLoadManager.Restart);
			} else {
				ShowFirstErrorWithAction(e.UserData, _gameLoadManager.Restart);
			}
		} else if (retries >= SILENT_RETRIES) { //If we failed SILENT_RETRIES, try again one more time.
			retries++;
			// The prompt's action repeats the load with the interrupted action.
			ShowFirstErrorWithAction(e.UserData, () => { _persistenceManager.LoadGame(e.InterruptedAction); });
		} else {//Silently retry a few times in case connection is bad
			retries++;
			_persistenceManager.LoadGame(e.InterruptedAction);
		}
	}

	void _persistenceManager_OnErrorDuringSave(object sender, PersistenceErrorEventArgs e)
	{
		PrintError("save", e.UserData);
		// UserData is tested for null before its status is read, since a save may fail with no
		// reply at all.
		if (retries >= RETRIES_BEFORE_RESET || (e.UserData != null && e.UserData.StatusCode == System.Net.HttpStatusCode.OK && ContainsRestartWorthyError(e.UserData)))
		{
			Debug.Log("Save: Restart triggered");
			retries = 0;

			//If we don't get any user data, not only are we not connected to the internet, but save fails
			if(e.UserData == null) {
				ShowLocalizedErrorWithAction("ERROR_NO_USER_DATA_TITLE", "ERROR_NO_USER_DATA_DESC", _gameLoadManager.Restart);
			} else if (e.UserData.errors == null || e.UserData.errors.Count == 0) {
				// With no error codes and matching versions, the unknown-error prompt is used.
				if (e.UserData.serverVersion != _platformSettingsManager.ServerVersion)
				{
					ShowLocalizedErrorWithAction(Constants.errors.ERROR_RELOAD, _gameLoadManager.Restart);
				}
				else
				{
					ShowLocalizedErrorWithAction("ERROR_UNKNOWN_TITLE", "ERROR_UNKNOWN_DESC", _gameLoadManager.Restart);
				}
			} else {
				ShowLocalizedErrorWithAction((Constants.errors)e.UserData.errors[0], _gameLoadManager.Restart);
			}
		} else if (retries >= SILENT_RETRIES) { //If we failed SILENT_RETRIES, try again one more time
			retries++;
			// The logged count already includes this retry.
			Debug.LogFormat("Save: Noisy retry triggered ({0} retries)", retries);
			//If we don't see any user data, we probably haven't connected to the server, check if we have internet
			//access and resave when we do
			if (e.UserData == null)
			{
				// Each noisy prompt's action saves again with the interrupted action, whatever the
				// message.
				ShowLocalizedErrorWithAction("ERROR_NO_USER_DATA_TITLE", "ERROR_NO_USER_DATA_DESC", delegate() {
					_persistenceManager.SaveGame(e.InterruptedAction);
				});
			} else if (e.UserData.errors == null || e.UserData.errors.Count == 0) {
				ShowLocalizedErrorWithAction("ERROR_UNKNOWN_TITLE", "ERROR_UNKNOWN_DESC", delegate() {
					_persistenceManager.SaveGame(e.InterruptedAction);
				});
			} else {
				ShowLocalizedErrorWithAction((Constants.errors)e.UserData.errors[0], delegate() {
					_persistenceManager.SaveGame(e.InterruptedAction);
				});
			}
		} else {//Silently retry a few times in case connection is bad
			Debug.Log("Save: Silent retry triggered");
			// Only silent retries check the connection; the counter rises only when a connection
			// is found.
			CheckInternetAvailable(delegate(bool connected) {
				if (connected)
				{
					Debug.LogFormat("OnErrorDuringSave Retry - Connection detected");
					retries++;
					_persistenceManager.SaveGame(e.InterruptedAction);
				}
				else
				{
					Debug.LogFormat("OnErrorDuringSave Retry - *NO* Connection detected");
					// With no connection the counter is unchanged, so the next failure is again a
					// silent retry.
					ShowLocalizedErrorWithAction("ERROR_NO_CONNECTION_TITLE", "ERROR_NO_CONNECTION_DESC", delegate () {
						_persistenceManager.SaveGame(e.InterruptedAction);
					});
				}
			});
		}
	}


	/// <summary>
	/// Reports through the callback whether the server can be reached; a call made while a check is
	/// pending does nothing, and its callback never runs.
	/// </summary>
	void CheckInternetAvailable(Action<bool> onConnectionCheckedCallback)
	{
		if (!_checkingInternetConnection)
		{
			_checkingInternetConnection = true;
			// When the device reports no network at all, the answer is false at once without a
			// request.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Debug.LogFormat("CheckInternetAvailable - Internet connection appears to be turned off");
				onConnectionCheckedCallback(false);
				_checkingInternetConnection = false;
			}
			else
			{
				var httpClient = new CI.HttpClient.HttpClient();
				httpClient.GetString(_connectionTestUri, delegate (CI.HttpClient.HttpResponseMessage<string> response) {
					Debug.LogFormat("CheckInternetAvailable returned with status: {0} ({1}) at {2}", response.StatusCode, response.IsSuccessStatusCode ? "Success" : "Failed", DateTime.Now.ToString());
					// Any success status counts as connected; the guard is cleared after the
					// callback returns.
					onConnectionCheckedCallback(response.IsSuccessStatusCode);
					_checkingInternetConnection = false;
				});
			}
		}
	}
}
