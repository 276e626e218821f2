// Stand-in for CI.HttpClient's HttpResponseMessage<T>: status, body and error of one request.
using System;
using System.Net;

namespace CI.HttpClient
{
    public class HttpResponseMessage<T>
    {
        public HttpStatusCode StatusCode { get; set; }
        public bool IsSuccessStatusCode { get { return (int)StatusCode >= 200 && (int)StatusCode <= 299; } }
        public string ReasonPhrase { get; set; }
        public T Data { get; set; }
        public long ContentLength { get; set; }
        public long TotalContentRead { get; set; }
        public Exception Exception { get; set; }
    }
}
