/*
 * Passes the EmptyData response of a failed add-account request to event handlers.
 */
using System;
using CatCafe.Data;

namespace CatCafe.Events
{
	public class AddAccountErrorEventArgs : EventArgs
	{
		public AddAccountErrorEventArgs(UPlatform.EmptyData addAccountData)
		{
			AddAccountData = addAccountData;
		}

		public UPlatform.EmptyData AddAccountData { get; private set; }
	}
}
