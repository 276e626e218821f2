/*
 * Parses a mailbox HTTP response into mailItems and passes itself to the delegate whether or not
 * the request succeeded.
 */
using CI.HttpClient;
using Newtonsoft.Json;

namespace UPlatform
{
   public class MailboxData : ReturnedData
   {
      public MailItem[] mailItems;

		public ProcessMailboxDelegate mailboxDelegate;

		public MailboxData (ProcessMailboxDelegate mbd)
		{
			mailboxDelegate = mbd;
		}

		public void ProcessResponse (HttpResponseMessage<string> responseMessage)
		{
			StatusCode = responseMessage.StatusCode;
			IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
			if (IsSuccessStatusCode) 
			{
				string body = responseMessage.Data;
				try
				{
					// Malformed JSON does not escape this method. It replaces errors with a single
					// INVALID_DATA code, so HasErrors becomes true and the delegate still runs.
					JsonConvert.PopulateObject (body, this);
				}
				catch (JsonReaderException)
				{
					// add invalid data error on JsonReaderException
					this.errors = new System.Collections.Generic.List<int> { ((int)Errors.INVALID_DATA) };
				}
			}
			this.mailboxDelegate(this);
		}
	}

}
