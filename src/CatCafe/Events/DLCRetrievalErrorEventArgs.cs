using System;
using CatCafe.Data;

namespace CatCafe.Events
{
	/// <summary>
	/// Raised when a content item cannot be fetched; InterruptedAction holds the step to resume.
	/// </summary>
	public class DLCRetrievalErrorEventArgs : EventArgs
	{
		public ManifestItemData Item;

		/// <summary>
		/// The action if the remote error event is ignored
		/// </summary>				
		public Action InterruptedAction;
		public DLCRetrievalErrorEventArgs(ManifestItemData item, Action interruptedAction)
		{
			Item = item;
			InterruptedAction = interruptedAction;
		}
	}
}
