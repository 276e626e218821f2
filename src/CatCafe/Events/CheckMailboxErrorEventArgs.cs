using System;
using UPlatform;

namespace CatCafe.Events
{
	public class CheckMailboxErrorEventArgs : RemoteErrorEventArgs<MailboxData>
	{
		public CheckMailboxErrorEventArgs(MailboxData mailboxData) : base(mailboxData)
		{
		}
	}

	/// <summary>
	/// Base for error events that wrap a server reply; T must be a ReturnedData, which supplies the
	/// status and error list.
	/// </summary>
	public class RemoteErrorEventArgs<T> : EventArgs where T : ReturnedData
	{
		public RemoteErrorEventArgs(T remoteData)
		{
			RemoteData = remoteData;
		}

		/// <summary>
		/// InterruptedAction is left null unless this overload is used.
		/// </summary>
		public RemoteErrorEventArgs(T remoteData, Action interruptedAction) : this(remoteData)
		{
			InterruptedAction = interruptedAction;
		}

		/// <summary>
		/// Checks whether there are any errors in the data to determine if failed
		/// </summary>
		public bool HasErrors
		{
			// True for a failed status or any error codes, even when the HTTP status was a
			// success.
			get
			{
				return RemoteData.HasErrors();
			}
		}

		/// <summary>
		/// Checks request success status code
		/// </summary>
		public bool IsSuccessStatusCode
		{
			get
			{
				return RemoteData.IsSuccessStatusCode;
			}
		}

		/// <summary>
		/// Gets Http request status code
		/// </summary>
		public System.Net.HttpStatusCode StatusCode
		{
			get
			{
				return RemoteData.StatusCode;
			}
		}

		/// <summary>
		/// List of errors
		/// </summary>
		public System.Collections.Generic.IList<int> Errors
		{
			// Returns the reply's own list, so changes made through it change RemoteData.
			get
			{
				return RemoteData.errors;
			}
		}

		/// <summary>
		/// The remote data sent from the server
		/// </summary>
		/// <value>The remote data.</value>
		public T RemoteData { get; protected set; }

		/// <summary>
		/// The action if the remote error event is ignored
		/// </summary>
		public Action InterruptedAction { get; protected set; }
	}
}
