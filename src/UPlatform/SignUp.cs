/*
 * Holds data for the UPlatform HTTP layer. HCTransactionData takes a raw-byte response from
 * CI.HttpClient and copies its status code and success flag. On success it decodes the body as
 * UTF-8 JSON and fills its own fields through Newtonsoft. It then calls the delegate given at
 * construction. ErrorLog is a plain struct of error-report fields, all set at once by its
 * constructor.
 */
using CI.HttpClient;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

namespace UPlatform
{
    public class HCTransactionData : ReturnedData
    {
        public uint hc_transaction_id;
        public int current_hc;
        public HCTransactionDelegate hcTransactionDelegate;

        public HCTransactionData(HCTransactionDelegate td)
        {
            hcTransactionDelegate = td;
        }

        internal void ProcessResponse(HttpResponseMessage<byte[]> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
            if (IsSuccessStatusCode)
            {
                string dataAsString = System.Text.Encoding.UTF8.GetString(responseMessage.Data);
                // PopulateObject writes JSON properties whose names match fields such as
                // hc_transaction_id and current_hc onto this instance. Fields missing from the
                // JSON keep their current values.
                JsonConvert.PopulateObject(dataAsString, this);
            }
            // The delegate runs on failure too, so callbacks must check IsSuccessStatusCode before
            // trusting current_hc.
            this.hcTransactionDelegate(this);
        }
    }

    public struct ErrorLog
    {
        public int    code;
        public int    version;
        public string msg;
        public string trace;
        public string console;
        public string userdata;
        public string build;
        public bool   android;
        public string model;
        public string hacks_version;

        public ErrorLog(int    _code,
                        int    _version,
                        string _msg,
                        string _trace,
                        string _console,
                        string _userdata,
                        string _build,
                        bool   _android,
                        string _model,
                        string _hacks_ver)
        {
            code          = _code;
            version       = _version;
            msg           = _msg;
            trace         = _trace;
            console       = _console;
            userdata      = _userdata;
            build         = _build;
            android       = _android;
            model         = _model;
            hacks_version = _hacks_ver;
        }
    }
}
