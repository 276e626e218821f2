/*
 * Holds the reply to a purchase confirmation and hands it to the caller's delegate.
 * ProcessResponse copies the HTTP status, fills transactionId and sku from the UTF-8 JSON body
 * only on success, then invokes the delegate in every case, failures included.
 */
using System.Text;
using CI.HttpClient;
using Newtonsoft.Json;
using UnityEngine;

namespace UPlatform
{
    public class IAPData : ReturnedData
    {
        public ConfirmIAPDelegate iapDelegate;
        public string transactionId;
        public string sku;

        public IAPData(ConfirmIAPDelegate iapd)
        {
            this.iapDelegate = iapd;
        }

        internal void ProcessResponse(HttpResponseMessage<byte[]> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
            if (IsSuccessStatusCode)
            {
                string userJson = Encoding.UTF8.GetString(responseMessage.Data);
                JsonConvert.PopulateObject(userJson, this);
            }

            iapDelegate(this);
        }
    }
}
