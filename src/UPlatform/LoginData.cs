/*
 * Decodes a byte-array login response as UTF-8 JSON into this object's fields, such as userAccount
 * and access_token, when the status is successful, then calls loginDelegate in either case.
 */
using CI.HttpClient;
using Newtonsoft.Json;
using System.Text;

namespace UPlatform
{
    public class LoginData : ReturnedData
    {
        public UserAccountStruct userAccount;
        public string access_token;
		public ProcessLoginDelegate loginDelegate;

		public LoginData (ProcessLoginDelegate ld)
		{
			loginDelegate = ld;
		}

        internal void ProcessResponse (HttpResponseMessage<byte[]> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
            // When the status is a failure, the body is not parsed and the account fields keep
            // their defaults.
            if (IsSuccessStatusCode) 
            {
                var body = Encoding.UTF8.GetString (responseMessage.Data);
                JsonConvert.PopulateObject (body, this);
            }
			this.loginDelegate (this);
        }
    }
}
