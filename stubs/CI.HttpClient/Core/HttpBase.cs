// Stand-in for CI.HttpClient.Core's HttpBase: runs an HttpWebRequest in the engine's background and
// hands the response to the dispatcher.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace CI.HttpClient.Core
{
    public abstract class HttpBase
    {
        private readonly HttpWebRequest _request;
        private readonly IDispatcher _dispatcher;
        private StringContent _content;

        protected HttpBase(HttpWebRequest request, IDispatcher dispatcher)
        {
            _request = request;
            _dispatcher = dispatcher;
        }

        protected void SetMethod(HttpAction action)
        {
            _request.Method = action.ToString().ToUpperInvariant();
        }

        protected void SetContent(StringContent content)
        {
            _content = content;
            _request.ContentType = content.ContentType;
            _request.ContentLength = content.Bytes.Length;
        }

        protected void HandleStringResponseRead(Action<HttpResponseMessage<string>> responseCallback)
        {
            UnityEngine.EngineHost.RunInBackground(() => Raise(responseCallback, Send(bytes => Encoding.UTF8.GetString(bytes), 8192)));
        }

        // The whole body is read (blockSize bytes at a time) before the callback runs.
        protected void HandleByteArrayResponseRead(Action<HttpResponseMessage<byte[]>> responseCallback, HttpCompletionOption completionOption, int blockSize)
        {
            // completionOption is ignored, so the callback always gets the whole body at once,
            // while CI.HttpClient can also stream it block by block.
            UnityEngine.EngineHost.RunInBackground(() => Raise(responseCallback, Send(bytes => bytes, blockSize)));
        }

        protected void RaiseErrorResponse<T>(Action<HttpResponseMessage<T>> action, Exception exception)
        {
            Raise(action, new HttpResponseMessage<T> { Exception = exception });
        }

        private void Raise<T>(Action<HttpResponseMessage<T>> action, HttpResponseMessage<T> message)
        {
            if (action != null)
            {
                _dispatcher.Enqueue(() => action(message));
            }
        }

        // Blocking; runs on a worker thread. An error status still carries its body; a transport
        // failure sets only Exception.
        private HttpResponseMessage<T> Send<T>(Func<byte[], T> convert, int blockSize)
        {
            var message = new HttpResponseMessage<T>();
            try
            {
                if (_content != null)
                {
                    using (var requestStream = _request.GetRequestStream())
                    {
                        requestStream.Write(_content.Bytes, 0, _content.Bytes.Length);
                    }
                }
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)_request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    response = (HttpWebResponse)ex.Response;
                }
                using (response)
                using (var body = response.GetResponseStream())
                using (var buffer = new MemoryStream())
                {
                    message.StatusCode = response.StatusCode;
                    message.ReasonPhrase = response.StatusDescription;
                    body.CopyTo(buffer, blockSize);
                    message.TotalContentRead = buffer.Length;
                    message.ContentLength = response.ContentLength >= 0 ? response.ContentLength : buffer.Length;
                    message.Data = convert(buffer.ToArray());
                }
            }
            catch (Exception ex)
            {
                message = new HttpResponseMessage<T> { Exception = ex };
            }
            return message;
        }
    }
}
