/*
 * Holds a session reply with a server time and version, filled from the JSON string body only when
 * the status is successful. ProcessResponse records the status first and then invokes the session
 * delegate in every case, so callers must check IsSuccessStatusCode themselves.
 */
using CI.HttpClient;
using Newtonsoft.Json;
using UnityEngine;

namespace UPlatform
{
    public class SessionData : ReturnedData
    {
        public uint time;
        public int version;
        public SessionDelegate sessionDelegate;

        public SessionData(SessionDelegate sd)
        {
            sessionDelegate = sd;
        }

        public void ProcessResponse(HttpResponseMessage<string> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
            if (IsSuccessStatusCode)
            {
                string userJson = responseMessage.Data;
                JsonConvert.PopulateObject(userJson, this);
            }

            sessionDelegate(this);
        }
    }
}
