/*
 * Passes the RecoveredUserData response of a failed user-recovery request, typed to this game's
 * CatCafePublicData, to handlers.
 */
using System;
using CatCafe.Data;
using UPlatform;

namespace CatCafe.Events
{
	public class RecoverUserErrorEventArgs : EventArgs
	{

		public RecoverUserErrorEventArgs(RecoveredUserData<CatCafePublicData> recoveredUserData)
		{
			RecoveredUserData = recoveredUserData;
		}

		public RecoveredUserData<CatCafePublicData> RecoveredUserData { get; private set; }
	}
}
