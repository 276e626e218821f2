/*
 * Serializable struct that combines account, user and per-game data, with the game data typed by
 * TPublicData.
 */
using System;

namespace UPlatform {
	[Serializable]
	public struct UserData<TPublicData> {
		public UserAccountStruct userAccount;
		public User user;
		public UserGame<TPublicData> userGame;
	}
}
