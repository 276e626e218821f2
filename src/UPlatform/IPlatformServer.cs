/*
 * Server contract that reports the store platform, confirms a purchase through a callback, closes
 * a transaction and logs errors.
 */
using CI.HttpClient;

namespace UPlatform {
	public interface IPlatformServer  {
		bool IsAndroid();
		bool IsAmazon();
		
		void ConfirmIAP(IAPConfirmationData data, ConfirmIAPDelegate iAPDelegate);
		void CloseIAPTransaction(string transactionId);
		void LogError(ErrorLog log);
	}
}
