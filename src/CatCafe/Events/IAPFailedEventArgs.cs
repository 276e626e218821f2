/*
 * Shop event for a failed in-app purchase that adds the IAPErrors value to the pack ID.
 */
using System;
using UPlatform;

namespace CatCafe.Events
{
	public class IAPFailedEventArgs : ShopEventArgs
	{
		public IAPFailedEventArgs(String shopPackID, IAPErrors IAPError) : base(shopPackID)
		{
			this.IAPError = IAPError;
		}

		public IAPErrors IAPError { get; protected set; }
	}
}
