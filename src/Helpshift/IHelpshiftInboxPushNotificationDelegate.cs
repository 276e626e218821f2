/*
 * A single callback given the identifier of the clicked inbox message.
 */
namespace Helpshift
{
	public interface IHelpshiftInboxPushNotificationDelegate
	{		
		void OnInboxMessagePushNotificationClicked(string messageIdentifier);
	}
}
