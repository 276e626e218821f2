/*
 * Inbox change callbacks: an add passes the whole message, while image downloads, deletion, seen
 * and read pass only its identifier string.
 */
namespace Helpshift
{
	public interface IHelpshiftInboxDelegate
	{
		 void InboxMessageAdded(HelpshiftInboxMessage message);
		 void IconImageDownloaded (string messageIdentifier);
		 void CoverImageDownloaded (string messageIdentifier);		
		 void InboxMessageDeleted(string messageIdentifier);
		 void InboxMessageMarkedAsSeen(string messageIdentifier);
		 void InboxMessageMarkedAsRead(string messageIdentifier);
		 
	}
}
