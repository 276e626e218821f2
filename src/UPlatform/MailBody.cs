/*
 * Mail payload with message and data strings and an int type and amount.
 */
namespace UPlatform {
	public struct MailBody {
		public string message;
		public string data;
		public int mailType;
		public int amount;
	}
}
