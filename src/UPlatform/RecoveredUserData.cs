/*
 * Parses a recovered-users response, a JSON list of user records, into users, then passes itself
 * to the delegate in every case.
 */
using System.Collections.Generic;
using CatCafe.Data;
using CI.HttpClient;
using Newtonsoft.Json;

namespace UPlatform
{
    public class RecoveredUserData<TPublicData> : ReturnedData
    {
        /// <summary>
        /// Starts as an empty list, so a failed response leaves it empty rather than null. On
        /// success Json.NET by default adds the parsed records to this existing list.
        /// </summary>
        public List<UserData<TPublicData>> users = new List<UserData<TPublicData>> ();

		public ProcessRecoveredUsersDelegte<TPublicData> recoveredUsersDelegte;

		public RecoveredUserData (ProcessRecoveredUsersDelegte<TPublicData> rud)
		{
			recoveredUsersDelegte = rud;
		}

        internal void ProcessResponse (HttpResponseMessage<string> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
            if (IsSuccessStatusCode) 
            {
                var body = responseMessage.Data;
                JsonConvert.PopulateObject (body, this);
            }
			this.recoveredUsersDelegte (this);
        }
    }
}
