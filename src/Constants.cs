/*
 * Global constants for the platform backend: the API name, named REST endpoint paths built from
 * it, account types and server error codes. The static dictionary is built once, when the class is
 * first used. Each path has the form /catcafe/api/..., so LOGIN, for example, maps to
 * /catcafe/api/loginNative. GETUSER and SAVEUSER resolve to the same path.
 */
using System.Collections.Generic;
using CatCafe.Data;
using UnityEngine;

public static class Constants
{
	public const string APINAME = "catcafe";
	
	/// <summary>
	/// A mutable public static dictionary keyed by lookup name; reading a missing key through the
	/// indexer throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<string,string> UrlEndpoints = new Dictionary<string, string>()
	{
		{"SETTINGS", string.Format("/{0}/api/settings",APINAME) },
		{"LOGIN", string.Format("/{0}/api/loginNative",APINAME) },
		{"GETUSER", string.Format("/{0}/api/user",APINAME) },
		{"SAVEUSER", string.Format("/{0}/api/user",APINAME) },
		{"CONFIRM_IAP", string.Format("/{0}/api/bank/confirmTransaction",APINAME) },
		{"CLOSE_IAP", string.Format("/{0}/api/bank/closeTransaction",APINAME) },
		{"LOG", string.Format("/{0}/api/log",APINAME) },
		{"ADD_ACCOUNT", string.Format("/{0}/api/account/add",APINAME) },
		{"SPEND_HC", string.Format("/{0}/api/hc/spend",APINAME) },
		{"ADD_HC", string.Format("/{0}/api/hc/earn",APINAME) },
		{"INIT_HC", string.Format("/{0}/api/hc/initialise",APINAME) },
		{"CHECK_MAILBOX", string.Format("/{0}/api/mailbox",APINAME) },
		{"SUBSCRIBE", string.Format("/{0}/api/subscribe",APINAME) },
		{"SESSION", string.Format("/{0}/api/session",APINAME) },
		{"RECOVER_USER", string.Format("/{0}/api/user/findByDeviceId",APINAME) }
	};

	/// <summary>
	/// Explicit values starting at 1; AccountInformationInstance defaults to GUEST, value 6.
	/// </summary>
	public enum AccountTypes
	{
		MOBAGE = 1,
		FACEBOOK = 2,
		GOOGLE_PLAY = 3,
		GAME_CENTER = 4,
		LCD = 5,
		GUEST = 6,
		AMAZON = 7,
		TWITTER =8
	}

	/// <summary>
	/// Numbered 0 to 39 in order, with ERROR_UNKNOWN as 0, which is also the default value of an
	/// unset field of this enum.
	/// </summary>
	public enum errors
	{
		ERROR_UNKNOWN = 0,
		ERROR_SESSION_REGAINED = 1,
		ERROR_OAUTH_TOKEN_CLIENT_ERROR= 2,
		ERROR_GAME_SETTINGS_NOT_FOUND= 3,
		ERROR_MAILIBOX_NOT_FOUND= 4,
		ERROR_MAILITEM_NOT_FOUND=5,
		ERROR_USER_NOT_FOUND_IN_OUATH=6,
		ERROR_SOCIAL_ACCOUNT_COULD_NOT_BE_REMOVED=7,
		ERROR_MAILITEM_RECEPIENT_NOT_FOUND=8,
		ERROR_SOCIAL_ACCOUNT_EXISTS=9,
		ERROR_ACCOUNT_TYPE_NOT_SPECIFIED=10,
		ERROR_OAUTH_CLIENT_NOT_FOUND=11,
		ERROR_ACCOUNT_NOT_FOUND_TO_CLAIM=12,
		ERROR_BANK_PARAMS_NOT_FOUND=13,
		ERROR_BANK_TRANS_NOT_FOUND=14,
		ERROR_CREATING_NEW_USER_ACCOUNT=15,
		ERROR_PARAMS_INCORRECT=16,
		ERROR_UPDATING_SESSION=17,
		ERROR_UPDATING_USER=18,
		ERROR_CREATING_LOG=19,
		ERROR_CREATING_MAILITEM=20,
		ERROR_UPDATING_FRIENDS=21,
		ERROR_CURRENCY_NOT_FOUND=22,
		ERROR_GAME_IN_MAINTENANCE=23,
		ERROR_USER_MAINTENANCE=24,
		ERROR_RELOAD=25,
		ERROR_SAVING_CERT=26,
		ERROR_LOADING_CERT=27,
		ERROR_BANK_TRANS_NOT_SAVED=28,
		ERROR_INCORRECT_SEQUENCE=29,
		ERROR_USERGAME_MAINTENANCE=30,
		ERROR_LOGGING_API_CALL=31,
		ERROR_SAVE_DATA_EMPTY=32,
		ERROR_FACEBOOK_LOGIN_FAILED=33,
		ERROR_MIGRATION_FAILED=34,
		ERROR_BANK_TRANS_CONFIRM_FAILED=35,
		ERROR_SOCIAL_ACCOUNT_EXISTS_UNMOVABLE=36,
		ERROR_INVALID_COUPON=37,
		ERROR_AUTH_DATA_UPDATE_REQUIRED=38,
		ERROR_BANK_TRANS_ALREADY_CONSUMED=39
		
	}
}
