/*
 * Receives a native result message as one dash-separated string, parses it into action name,
 * result, reason and data fields, and raises OnResultReceived with the provider it was initialised
 * with. Each message first resets the fields, so values never carry over from a previous message.
 * Initialise must run before a message arrives, or the event carries the default value of T as the
 * provider.
 */
using System;
using UnityEngine;

namespace Runaway.Extensions.Social
{
    public class ShareCallbackObject<T> : MonoBehaviour where T : IShareProvider
    {
        public string ActionName;
        public ShareResult Result;
        public string Reason;
        public string Data;
        /// <summary>
        /// Handed back unchanged as the first event argument so subscribers can tell which provider
        /// a result belongs to.
        /// </summary>
        private T _originalObject;

        public void Initialise(T originalObject)
        {
            _originalObject = originalObject;
        }

        /// <summary>
        /// Defaults left in place when a message is empty or malformed: empty strings and
        /// ServerPostError.
        /// </summary>
        private void ClearData()
        {
            ActionName = string.Empty;
            Result = ShareResult.ServerPostError;
            Reason = string.Empty;
            Data = string.Empty;
        }

        /// <summary>
        /// The Instagram provider passes this method's name as a string to native code, so renaming
        /// it stops delivery.
        /// </summary>
        public void OnResultCallback(string result)
        {
            ClearData();
            Debug.LogFormat("ShareCallbackObject received message \"{0}\"", result);
            if (!string.IsNullOrEmpty(result))
            {
                string[] parts = result.Split('-');

                // Cases fall through with goto, so each part count fills its own field and every
                // field before it. For "post-success-Reason:ok-Data:42" the four parts give
                // ActionName "post", Result Success, Reason "ok" and Data "42". More than four
                // parts, for example a dash inside the reason text, hits default and leaves
                // ActionName empty.
                switch (parts.Length)
                {
                    case 4:
                        Data = GetBlockData(parts[3], "Data");
                        goto case 3;
                    case 3:
                        Reason = GetBlockData(parts[2], "Reason");
                        goto case 2;
                    case 2:
                        // Matching is case-insensitive; any status other than success or cancelled
                        // counts as ServerPostError.
                        switch (parts[1].ToLower())
                        {
                            case "success":
                                Result = ShareResult.Success;
                                break;
                            case "cancelled":
                                Result = ShareResult.Cancelled;
                                break;
                            default:
                                Result = ShareResult.ServerPostError;
                                break;
                        }
                        goto case 1;
                    case 1:
                        ActionName = parts[0];
                        break;
                    default:
                        Result = ShareResult.ServerPostError;
                        break;
                }
            }

            Debug.LogFormat("ShareCallbackObject:\nActionName:{0}\nResult:{1}\nReason:{2}\nData:{3}", ActionName, Result, Reason, Data);
            if (OnResultReceived != null)
            {
                this.OnResultReceived(_originalObject, this.ActionName, this.Result, this.Reason, this.Data);
            }
        }

        /// <summary>
        /// Expects exactly "Name:value" with a case-insensitive name match; "Reason:a:b" splits
        /// into three pieces and returns "Invalid format" instead of a value.
        /// </summary>
        private string GetBlockData(string sourceString, string expectedBlock)
        {
            string[] sourceParts = sourceString.Split(':');
            if (sourceParts.Length == 2 && sourceParts[0].ToLower() == expectedBlock.ToLower())
            {
                return sourceParts[1];
            }
            return "Invalid format";
        }

        public delegate void OnResultReceivedHandler(T originalObject, string ActionName, ShareResult result, string reason, string data);

        public event ShareCallbackObject<T>.OnResultReceivedHandler OnResultReceived;
    }
}
