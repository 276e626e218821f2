/*
 * Response holder for a subscription request. ProcessResponse copies the status, fills fields from
 * the UTF-8 JSON body only on a success status, and then calls the stored delegate with itself on
 * every response.
 */
using System.Text;
using CI.HttpClient;
using Newtonsoft.Json;

namespace UPlatform
{
	public class SubscriptionData : ReturnedData
	{
		public bool success;
		public string message;
		public SubscriptionDelegate subDelegate;
		
		
		public SubscriptionData (SubscriptionDelegate sdd)
		{
			subDelegate = sdd;
		}
		
		public void ProcessResponse (HttpResponseMessage<byte[]> responseMessage)
		{
			StatusCode = responseMessage.StatusCode;
			IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
			
			if (IsSuccessStatusCode) {
				string responseAsString = Encoding.UTF8.GetString (responseMessage.Data);
				// Writes into this instance, so each JSON member that matches a public field
				// overwrites its current value.
				JsonConvert.PopulateObject (responseAsString, this);
			}
			
			subDelegate(this);
		}
	}
}
