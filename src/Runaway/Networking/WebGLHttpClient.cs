/*
 * Sends HTTP GET and POST requests through UnityWebRequest coroutines and reports each outcome to
 * a callback as a CI.HttpClient response message. Each public request method first makes sure the
 * shared static dispatcher MonoBehaviour exists, then starts a coroutine on it. The coroutine
 * applies the Headers and CustomHeaders dictionaries through AddHeaders, waits for the send, and
 * builds the message from the error flags, the status code and the body. Exceptions raised while
 * starting a coroutine become a message that carries only the exception. Abort stops every
 * coroutine on that shared dispatcher.
 */
using CI.HttpClient.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Runaway.Networking
{
    public class WebGLHttpClient
    {
        /// <summary>
        /// Both header dictionaries start empty; callers may replace them through the setters, and
        /// AddHeaders skips either one when it is null.
        /// </summary>
        public WebGLHttpClient()
        {
            this.Headers = new Dictionary<HttpRequestHeader, string>();
            this.CustomHeaders = new Dictionary<string, string>();
        }

        #region Public Properties

        public IDictionary<HttpRequestHeader, string> Headers { get; set; }

        public IDictionary<string, string> CustomHeaders { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Because _coroutineObject is static, this stops requests started by every instance, and
        /// their callbacks are never invoked; before the first request it does nothing.
        /// </summary>
        public void Abort()
        {
            if (_coroutineObject != null)
            {
                _coroutineObject.StopAllCoroutines();
            }
        }

        /// <summary>
        /// Returns at once; the callback runs later from the coroutine, while an exception thrown
        /// by StartCoroutine is handed to the callback instead of propagating.
        /// </summary>
        public void GetString(Uri uri, Action<CI.HttpClient.HttpResponseMessage<string>> responseCallback)
        {
            CreateDispatcherGameObject();

            try
            {
                _coroutineObject.StartCoroutine(RunGetString(uri, responseCallback));
            }
            catch (Exception e)
            {
                RaiseErrorResponse(responseCallback, e);
            }
        }

        /// <summary>
        /// On a network or HTTP error the body is dropped and only ReasonPhrase and StatusCode are
        /// filled; for example a 404 gives StatusCode NotFound, request.error as the reason and
        /// null Data.
        /// </summary>
        IEnumerator RunGetString(Uri uri, Action<CI.HttpClient.HttpResponseMessage<string>> responseCallback)
        {
            var request = UnityWebRequest.Get(uri);
            AddHeaders(request);
            Debug.LogFormat("RunGetString.SendWebRequest()");
            yield return request.SendWebRequest();
            Debug.LogFormat("RunGetString Result = {0}", request.isNetworkError ? "Network Error" : request.isHttpError ? "Http Error" : request.responseCode.ToString());
            if(request.isNetworkError || request.isHttpError)
            {
                responseCallback(new CI.HttpClient.HttpResponseMessage<string>
                {
                    ReasonPhrase = request.error,
                    StatusCode = (HttpStatusCode)request.responseCode
                });
            }
            else
            {
                // Both lengths are the string's character count, not the byte count: a body of "é"
                // reports 1 although UTF-8 carried 2 bytes.
                var data = request.downloadHandler.text;
                responseCallback(new CI.HttpClient.HttpResponseMessage<string>
                {
                    Data = data,
                    ContentLength = data.Length,
                    TotalContentRead = data.Length,
                    StatusCode = (HttpStatusCode)request.responseCode
                });
            }
        }

        /// <summary>
        /// The string is sent as a UTF-8 JSON body, and the callback receives the raw response
        /// bytes.
        /// </summary>
        public void Post(Uri uri, string postContent, Action<CI.HttpClient.HttpResponseMessage<byte[]>> responseCallback, Action<CI.HttpClient.UploadStatusMessage> uploadStatusCallback = null)
        {
            CreateDispatcherGameObject();

            try
            {
                _coroutineObject.StartCoroutine(RunPostString(uri, postContent, responseCallback));
            }
            catch (Exception e)
            {
                RaiseErrorResponse(responseCallback, e);
            }
        }

        /// <summary>
        /// Unlike the GET path, both branches here keep the response body, so an error payload from
        /// the server reaches the caller.
        /// </summary>
        IEnumerator RunPostString(Uri uri, string postContent, Action<CI.HttpClient.HttpResponseMessage<byte[]>> responseCallback)
        {
            Debug.LogFormat("WebGLHttpClient Post String :{0}\n{1}", uri.OriginalString, postContent);
            var byteContent = Encoding.UTF8.GetBytes(postContent);
            var request = new UnityWebRequest(uri);
            request.method = UnityWebRequest.kHttpVerbPOST;
            // With chunked transfer off, the body goes out in one piece with a known length.
            request.chunkedTransfer = false;
            var uploadHandler = new UploadHandlerRaw(byteContent);
            request.uploadHandler = uploadHandler;
            uploadHandler.contentType = "application/json";
            // AddHeaders runs after this call, so the caller's headers are applied after the fixed
            // Accept header.
            request.SetRequestHeader("accept", "application/json");
            AddHeaders(request);
            // A request built with new UnityWebRequest(uri) has no download handler, so without
            // this buffer downloadHandler.data below would not be available.
            request.downloadHandler = new DownloadHandlerBuffer();             
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.LogFormat("WebGLHttpClient.IsNetworkError:{0}, IsHttpError:{1}, Error:{2}", request.isNetworkError, request.isHttpError, request.error);
                responseCallback(new CI.HttpClient.HttpResponseMessage<byte[]>
                {
                    Data = request.downloadHandler.data,
                    ContentLength = request.downloadHandler.data.Length,
                    TotalContentRead = request.downloadHandler.data.Length,
                    ReasonPhrase = request.error,
                    StatusCode = (HttpStatusCode)request.responseCode
                });
            }
            else
            {
                responseCallback(new CI.HttpClient.HttpResponseMessage<byte[]>
                {
                    Data = request.downloadHandler.data,
                    ContentLength = request.downloadHandler.data.Length,
                    TotalContentRead = request.downloadHandler.data.Length,
                    StatusCode = (HttpStatusCode)request.responseCode
                });
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a bare request with only the configured headers applied and no method, upload or
        /// download handler set.
        /// </summary>
        private UnityWebRequest CreateRequest(Uri uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri);
            AddHeaders(request);
            return request;
        }

        /// <summary>
        /// Standard headers are applied first and custom ones second, so a custom header with the
        /// same name is set last.
        /// </summary>
        private void AddHeaders(UnityWebRequest request)
        {
            if (Headers != null)
            {
                foreach (var header in Headers)
                {
                    switch (header.Key)
                    {
                        case HttpRequestHeader.IfModifiedSince: //IfModifiedSince can throw exception
                            request.SetRequestHeader("If-Modified-Since", header.Value);
                            break;
                        default:
                            Debug.LogFormat("Adding Header ({0})", header.Key);
                            // WebHeaderCollection stores the header under its real name, so
                            // ContentType is sent as "Content-Type".
                            var named = new WebHeaderCollection { { header.Key, header.Value } };
                            // The temporary collection holds only this one entry, so index 0
                            // yields its header name.
                            request.SetRequestHeader(named.GetKey(0), header.Value);
                            break;
                    }
                }
            }

            if (CustomHeaders != null)
            {
                foreach (var header in CustomHeaders)
                {
                    Debug.LogFormat("Adding Custom Header ({0})", header.Key);
                    request.SetRequestHeader(header.Key, header.Value);
                }
            }
        }

        /// <summary>
        /// The message carries only the exception, with no status or data; a null callback means
        /// the error is logged and nothing else happens.
        /// </summary>
        private void RaiseErrorResponse<T>(Action<CI.HttpClient.HttpResponseMessage<T>> action, Exception exception)
        {
            Debug.LogFormat("WebGLHttpClient.RaiseErrorResponse {0}", exception.ToString());
            if (action != null)
            {
                action(new CI.HttpClient.HttpResponseMessage<T>
                {
                    Exception = exception
                });
            }
        }

        /// <summary>
        /// Creates one GameObject on first use and shares it with every instance; because Unity's
        /// null check also treats a destroyed object as null, a destroyed dispatcher is rebuilt on
        /// the next request.
        /// </summary>
        private void CreateDispatcherGameObject()
        {
            if (_coroutineObject == null)
            {
                _coroutineObject = new GameObject("UnityHttpClientDispatcher").AddComponent<Dispatcher>();
            }
        }

        #endregion
        /// <summary>
        /// Static, so every WebGLHttpClient instance shares the same host for its coroutines, and
        /// Abort on any instance affects them all.
        /// </summary>
        private static UnityEngine.MonoBehaviour _coroutineObject;
    }
}
