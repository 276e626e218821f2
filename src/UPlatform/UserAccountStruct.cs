/*
 * Account record with user and account id strings, an int account_type and a username.
 */
namespace UPlatform {
	public struct UserAccountStruct {
		public string user_id;
		public int account_type;
		public string account_id;
		public string username;
	}
}
