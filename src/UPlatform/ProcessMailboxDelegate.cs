/*
 * Callback signature that receives a MailboxData value.
 */
namespace UPlatform {
	public delegate void ProcessMailboxDelegate (MailboxData mailbox);
}
