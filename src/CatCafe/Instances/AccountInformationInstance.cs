/*
 * Plain serializable record of the player's account: server user-game data, access token, ids and
 * account type.
 */
using System;
using UnityEngine;
using UPlatform;
using CatCafe.Data;
using static Constants;

namespace CatCafe.Instances
{
    [System.Serializable]
    public class AccountInformationInstance  	
	{
		/// <summary>
		/// Each new instance starts with a freshly generated GUID string until something overwrites
		/// it.
		/// </summary>
		public string UserID = Guid.NewGuid().ToString();
		public UserGame<CatCafePublicData> GameUserData;
        public string AccessToken;
        public string AccountID;
		public AccountTypes AccountType = AccountTypes.GUEST;
	}
}
