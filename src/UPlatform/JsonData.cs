/*
 * Keeps the raw JSON text of a string HTTP response unparsed, setting it only on success, then
 * passes itself to the delegate.
 */
using CI.HttpClient;
using Newtonsoft.Json;

namespace UPlatform
{
    public class JsonData : ReturnedData
    {
        public string jsonString;
        public ProcessJsonDelegate jsonDelegate;

        public JsonData (ProcessJsonDelegate jd)
        {
            jsonDelegate = jd;
        }

        internal void ProcessResponse (HttpResponseMessage<string> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
            if (IsSuccessStatusCode)
            {
                jsonString = responseMessage.Data;
            }
            // On failure jsonString keeps its previous value, which is null for a new object.
            jsonDelegate.Invoke (this);
        }
    }
}
