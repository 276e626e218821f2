// Stand-in for CI.HttpClient's HttpClient: real HTTP requests, callbacks handed to the main thread.
using System;
using System.Collections.Generic;
using System.Net;
using CI.HttpClient.Core;

namespace CI.HttpClient
{
    public class HttpClient
    {
        private static readonly IDispatcher _dispatcher = new MainThreadDispatcher();

        public IDictionary<string, string> CustomHeaders { get; set; }

        public void GetString(Uri uri, Action<HttpResponseMessage<string>> responseCallback)
        {
            new HttpGet(CreateRequest(uri), _dispatcher).GetString(responseCallback);
        }

        /// <summary>
        /// The uploadStatusCallback argument is ignored in this stub and never called.
        /// CI.HttpClient, by contrast, reports upload progress through it while the body is sent.
        /// </summary>
        public void Post(Uri uri, StringContent content, HttpCompletionOption completionOption, Action<HttpResponseMessage<byte[]>> responseCallback, Action<UploadStatusMessage> uploadStatusCallback = null)
        {
            new HttpPost(CreateRequest(uri), _dispatcher).Post(content, completionOption, responseCallback);
        }

        private HttpWebRequest CreateRequest(Uri uri)
        {
#pragma warning disable SYSLIB0014
            var request = (HttpWebRequest)WebRequest.Create(uri);
#pragma warning restore SYSLIB0014
            if (CustomHeaders != null)
            {
                foreach (var header in CustomHeaders)
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }
            return request;
        }

        private class MainThreadDispatcher : IDispatcher
        {
            public void Enqueue(Action action)
            {
                UnityEngine.EngineHost.Post(action);
            }
        }
    }
}
