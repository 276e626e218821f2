/*
 * Shares a local image to Instagram through native functions linked into the app, and routes the
 * native reply back through a ShareCallbackObject component on a scene GameObject. On the first
 * share the provider finds or creates that component, subscribes to its event and tells native
 * code which object and method to message. The native reply then passes through the component's
 * parser to HandleOnResultReceived and on to the caller's callback.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Runaway.Extensions.Social
{
    public class ShareProviderInstagram : IShareProvider
    {
        private Action<ShareResult, string> _resultCallback;

        /// <summary>
        /// Native code is given a GameObject name and a method name so it can message Unity; these
        /// must match the component's object and OnResultCallback.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "RunawayInstagramSetUnityCallback")]
        static extern bool RunawayInstagramSetUnityCallback(string callbackFunction, string gameObjectName);

        [DllImport("__Internal", EntryPoint = "RunawayInstagramIsAvailable")]
        static extern bool RunawayInstagramIsAvailable();

        [DllImport("__Internal", EntryPoint = "RunawayInstagramPostImage")]
        static extern bool RunawayInstagramPostImage(string message, string imagePath);

        public ShareProviderInstagram()
        {
        }

        public bool IsLoggedInForShare
        {
            get { return RunawayInstagramIsAvailable(); }
        }

        /// <summary>
        /// Stays null until the first share with an existing file; each provider instance sets it
        /// up once.
        /// </summary>
        private ShareCallbackObject<ShareProviderInstagram> _feedbackObject;
        public bool ShareLocalImage(string filePath, string fileDisplayName, string message, string hashTag, Action<ShareResult, string> resultCallback)
        {
            _resultCallback = resultCallback;
            if (System.IO.File.Exists(filePath))
            {
                if (_feedbackObject == null)
                {
                    EnsureShareObject();
                }
                // The native call's return value is ignored; true means only that the post was
                // started, with the outcome arriving through the callback object.
                RunawayInstagramPostImage(message, filePath);
                return true;
            }
            return false;
        }

        private void TriggerResultCallback(ShareResult success, string message)
        {
            if (_resultCallback != null)
            {
                _resultCallback(success, message);
            }
        }

        private void EnsureShareObject()
        {
            // Reuses any matching component already in the scene, so several provider instances
            // can share one object; each re-initialises it and adds its own handler.
            _feedbackObject = UnityEngine.Object.FindObjectOfType<ShareCallbackObject<ShareProviderInstagram>>();
            if (_feedbackObject == null)
            {
                // Create a new GameObject
                GameObject goFeedback = new GameObject ("InstagramFeedbackObject");
                _feedbackObject = goFeedback.AddComponent<ShareCallbackObject<ShareProviderInstagram>>();
            }

            if (_feedbackObject == null)
            {
                Debug.LogError("Unable to create Instagram Share Object");
            }
            else
            {
                _feedbackObject.Initialise(this);
                _feedbackObject.OnResultReceived += HandleOnResultReceived;
                // Passes the object's actual name, which is "InstagramFeedbackObject" only when
                // the object was created here.
                RunawayInstagramSetUnityCallback("OnResultCallback", _feedbackObject.name);
            }
        }

        /// <summary>
        /// Forwards only the result and reason; the action name and data are dropped. The callback
        /// object is shared by every share, so only the provider it was last initialised with
        /// forwards.
        /// </summary>
        private void HandleOnResultReceived(ShareProviderInstagram originalObject, string ActionName, ShareResult result, string reason, string data)
        {
            if (originalObject == this)
            {
                TriggerResultCallback(result, reason);
            }
        }
    }
}
