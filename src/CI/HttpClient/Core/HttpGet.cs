/*
 * Runs an HTTP GET on a prepared HttpWebRequest and gives the response to a callback, as a string
 * from GetString or as a byte array from GetByteArray. Both set the method first and then start
 * the read with HttpBase helpers. An exception from either step is passed to the callback through
 * RaiseErrorResponse, not thrown to the caller.
 */
using System;
using System.Net;

namespace CI.HttpClient.Core
{
    public class HttpGet : HttpBase
    {
        public HttpGet(HttpWebRequest request, IDispatcher dispatcher)
            : base(request, dispatcher)
        {
        }

        public void GetString(Action<HttpResponseMessage<string>> responseCallback)
        {
            try
            {
                SetMethod(HttpAction.Get);
                HandleStringResponseRead(responseCallback);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse<string>(responseCallback, ex);
            }
        }

        /// <summary>
        /// completionOption and blockSize are not checked here; HandleByteArrayResponseRead
        /// receives them as given.
        /// </summary>
        public void GetByteArray(HttpCompletionOption completionOption, Action<HttpResponseMessage<byte[]>> responseCallback, int blockSize)
        {
            try
            {
                SetMethod(HttpAction.Get);
                HandleByteArrayResponseRead(responseCallback, completionOption, blockSize);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(responseCallback, ex);
            }
        }
    }
}
