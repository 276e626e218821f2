/*
 * Takes a byte-array HTTP response for a request with no specific payload and records its status.
 * On success it fills its own fields from the UTF-8 JSON body, then invokes the supplied delegate
 * with itself.
 */
using CI.HttpClient;
using Newtonsoft.Json;
using System.Text;

namespace UPlatform
{
    public class EmptyData : ReturnedData
    {
        public EmptyDataDelegate emptyDataDelegate;

        public EmptyData(EmptyDataDelegate edd)
        {
            emptyDataDelegate = edd;
        }

        internal void ProcessResponse(HttpResponseMessage<byte[]> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
            if (IsSuccessStatusCode)
            {
                var body = Encoding.UTF8.GetString(responseMessage.Data);
                JsonConvert.PopulateObject(body, this);
            }

            // Runs on failure too, so the callback must check IsSuccessStatusCode or HasErrors.
            emptyDataDelegate.Invoke(this);
        }
    }
}
