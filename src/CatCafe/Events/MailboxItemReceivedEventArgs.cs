using System;
using UPlatform;

namespace CatCafe.Events
{
	/// <summary>
	/// Exposes one received MailItem to handlers as read-only properties, reading the nested
	/// MailBody fields on each access.
	/// </summary>
	public class MailboxItemReceivedEventArgs : EventArgs
	{
		private readonly MailItem mailItem;

		public MailboxItemReceivedEventArgs (MailItem mailItem)
		{
			this.mailItem = mailItem;
		}

		public String Sender {
			get { return mailItem.sender; }
		}

		public int ID {
			get { return mailItem.id; }
		}

		public int CreatedOn {
			get { return mailItem.created_on; }
		}

		public int MailType {
			get { return mailItem.data.mailType; }
		}

		public string Message {
			get { return mailItem.data.message; }
		}

		/// <summary>
		/// ItemType returns the body's data field; there is no separate type field behind it.
		/// </summary>
		public string ItemType {
			get { return mailItem.data.data; }
		}
        
		public int Amount {
			get { return mailItem.data.amount; }
		}
	}
}
