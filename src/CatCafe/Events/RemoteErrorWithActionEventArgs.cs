using System;

namespace CatCafe.Events
{
	public class RemoteErrorWithActionEventArgs : EventArgs
	{
		/// <summary>
		/// Only ErrorDescription is documented as possibly null.
		/// </summary>
		public RemoteErrorWithActionEventArgs(string errorTitle, string errorDescription, Action onHandledAction)
		{
			ErrorTitle = errorTitle;
			ErrorDescription = errorDescription;
			OnHandledAction = onHandledAction;
		}

		/// <summary>
		/// Gets the name of the error.
		/// </summary>
		/// <value>The name of the error.</value>
		public string ErrorTitle { get; private set; }

		/// <summary>
		/// Gets the description of the error. Can be null
		/// </summary>
		/// <value>The description of the error.</value>
		public string ErrorDescription { get; private set; }

		/// <summary>
		/// Gets the action that generated the remote error.
		/// </summary>
		/// <value>The action that generated the remote error.</value>
		public Action OnHandledAction { get; private set; }
	}
}
