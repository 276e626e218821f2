/*
 * Sends an HTTP DELETE through a prepared HttpWebRequest and returns the response to a callback,
 * either as a string or as a byte array. Each overload sets the method and then starts the read
 * through HttpBase helpers. Any exception from those two steps goes to the same callback through
 * RaiseErrorResponse instead of reaching the caller.
 */
using System;
using System.Net;

namespace CI.HttpClient.Core
{
    public class HttpDelete : HttpBase
    {
        public HttpDelete(HttpWebRequest request, IDispatcher dispatcher)
            : base(request, dispatcher)
        {
        }

        public void Delete(Action<HttpResponseMessage<string>> responseCallback)
        {
            try
            {
                SetMethod(HttpAction.Delete);
                HandleStringResponseRead(responseCallback);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse<string>(responseCallback, ex);
            }
        }

        /// <summary>
        /// completionOption and blockSize pass unchanged to HandleByteArrayResponseRead, which
        /// decides how the body is read.
        /// </summary>
        public void Delete(HttpCompletionOption completionOption, Action<HttpResponseMessage<byte[]>> responseCallback, int blockSize)
        {
            try
            {
                SetMethod(HttpAction.Delete);
                HandleByteArrayResponseRead(responseCallback, completionOption, blockSize);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(responseCallback, ex);
            }
        }
    }
}
