// Stand-in for UnityEngine's web requests (WWW and UnityEngine.Networking.UnityWebRequest) on System.Net.Http, run in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // A GET started at construction; a coroutine that yields it waits until isDone.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal static readonly HttpClient Http = new HttpClient();

        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _isDone;
        private byte[] _bytes = new byte[0];
        private string _error;
        private Texture2D _texture;

        public WWW(string url)
        {
            EngineHost.RunInBackground(() => Fetch(url).Wait());
        }

        private async Task Fetch(string url)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile)
                {
                    _bytes = File.ReadAllBytes(uri != null ? uri.LocalPath : url);
                }
                else
                {
                    using (HttpResponseMessage response = await Http.GetAsync(uri, _cancel.Token))
                    {
                        _bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            _isDone = true;
        }

        public bool isDone { get { return _isDone; } }

        /// <summary>
        /// Progress is only 0 until the fetch ends and 1 after it in this stub, while Unity's WWW
        /// reports the fraction downloaded so far.
        /// </summary>
        public float progress { get { return _isDone ? 1f : 0f; } }

        public string error { get { return _isDone ? _error : null; } }

        public byte[] bytes { get { return _isDone ? _bytes : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        // A blank texture the size of the downloaded image.
        public Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(bytes);
                }
                return _texture;
            }
        }

        public override bool keepWaiting { get { return !_isDone; } }

        public void Dispose()
        {
            if (!_isDone)
            {
                _cancel.Cancel();
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public const string kHttpVerbPOST = "POST";

        private readonly Uri _uri;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

        public UnityWebRequest(Uri uri)
        {
            _uri = uri;
            method = "GET";
        }

        public static UnityWebRequest Get(Uri uri)
        {
            UnityWebRequest request = new UnityWebRequest(uri);
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public string method { get; set; }

        // The body is always sent with a fixed length here.
        public bool chunkedTransfer { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get { return responseCode >= 400; } }

        public void SetRequestHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        // Runs the request in the background; the results and isDone arrive on the main thread.
        public AsyncOperation SendWebRequest()
        {
            AsyncOperation op = new AsyncOperation();
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), _uri);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
            }
            foreach (KeyValuePair<string, string> header in _headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            EngineHost.RunInBackground(() => Task.Run(async () =>
            {
                long code = 0;
                byte[] body = null;
                string failure = null;
                try
                {
                    using (HttpResponseMessage response = await WWW.Http.SendAsync(message))
                    {
                        code = (long)response.StatusCode;
                        body = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            failure = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Here every failure other than a cancellation or timeout gives this one
                    // message, while Unity names the cause, such as a destination host it could
                    // not resolve.
                    failure = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
                }
                EngineHost.Post(() =>
                {
                    responseCode = code;
                    isNetworkError = code == 0;
                    error = failure;
                    if (downloadHandler != null && body != null)
                    {
                        downloadHandler._data = body;
                    }
                    op.isDone = true;
                });
            }).Wait());
            return op;
        }
    }

    public abstract class DownloadHandler
    {
        internal byte[] _data = new byte[0];

        public byte[] data { get { return _data; } }

        public string text { get { return Encoding.UTF8.GetString(_data); } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public abstract class UploadHandler
    {
        internal byte[] _data;

        public byte[] data { get { return _data; } }

        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            _data = data;
        }
    }
}
