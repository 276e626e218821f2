// Stand-in for CI.HttpClient.Core's HttpPost: sends a body and reads the response as bytes.
using System;
using System.Net;

namespace CI.HttpClient.Core
{
    public class HttpPost : HttpBase
    {
        public HttpPost(HttpWebRequest request, IDispatcher dispatcher)
            : base(request, dispatcher)
        {
        }

        public void Post(StringContent content, HttpCompletionOption completionOption, Action<HttpResponseMessage<byte[]>> responseCallback)
        {
            try
            {
                SetMethod(HttpAction.Post);
                SetContent(content);
                HandleByteArrayResponseRead(responseCallback, completionOption, 8192);
            }
            catch (Exception ex)
            {
                RaiseErrorResponse(responseCallback, ex);
            }
        }
    }
}
