/*
 * Sends GET and JSON POST requests to one configurable server URI with a shared set of custom
 * headers, and passes each response to a delegate. The URI is read when each request is made, so
 * SetServerUri affects only later requests, and a request made before any URI is set fails in the
 * Uri constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CI.HttpClient;
using System.Text;


namespace UPlatform
{
    public class RequestHandler
    {

        private string server_uri;
        private Dictionary<string,string> headers;

        public RequestHandler()
        {
            init();
        }

        public RequestHandler(string uri_string)
        {
            server_uri = uri_string;
            init();
        }

        public void SetServerUri(string uri_str)
        {
            server_uri = uri_str;
        }

        public void SetHeader(string key, string val)
        {
            // Dictionary.Add throws if the key is already present; call UnsetHeader first to
            // replace a value.
            headers.Add(key, val);
        }

        public void UnsetHeader(string key)
        {
            headers.Remove(key);
        }

        public void PerformGet(ProcessDataDelegateString handler)
        {

            HttpClient client = new HttpClient();
            client.CustomHeaders = headers;
            Uri uri = new Uri(server_uri);
            Debug.Log("Getting: " + server_uri);
            client.GetString(uri, (r) => { handler(r); });

        }

        public void PostJson(string payload, ProcessDataDelegateBytes handler)
        {

            HttpClient client = new HttpClient();
            client.CustomHeaders = headers;
            Uri uri = new Uri(server_uri);
            StringContent sc = new StringContent(payload, Encoding.UTF8, "application/json");
            // AllResponseContent makes the client read the full response body before the handler
            // runs.
            client.Post(uri, sc, HttpCompletionOption.AllResponseContent, (r) => { handler(r); }, null);
        }




        private void init()
        {
            headers = new Dictionary<string, string>();
        }



    }
}
