/*
 * Shares a local image through TwitterKit, logging in first when there is no session with an auth
 * token, then opening the tweet composer with the image, message and hashtag. The image path,
 * message and hashtag are stored in fields because login completes asynchronously and
 * LoginCompleteWithCompose reads them afterwards. Every outcome, including login failure, composer
 * error and cancel, reaches the caller through the stored result callback.
 */
using System;
using System.IO;
using TwitterKit.Unity;
using UnityEngine;

namespace Runaway.Extensions.Social
{
    public class ShareProviderTwitterUnity : IShareProvider
    {
        private Action<ShareResult, string> _resultCallback;
        private string _shareImagePath;
        private string _message;
        private string _hashTag;

        public ShareProviderTwitterUnity()
        {
            // Twitter.Init runs once per provider instance, before any session check.
            Twitter.Init();
        }

        public bool IsLoggedInForShare
        {
            // The same test ShareLocalImage uses to decide whether to log in first.
            get { return Twitter.Session != null && Twitter.Session.authToken != null; }
        }

        public bool ShareLocalImage(string filePath, string fileDisplayName, string message, string hashTag, Action<ShareResult, string> resultCallback)
        {
            _resultCallback = resultCallback;
            // A missing file returns false and invokes no callback.
            if (File.Exists(filePath))
            {
                // have to make sure the file exists and has the correct header
                if (!filePath.StartsWith("file://", StringComparison.CurrentCultureIgnoreCase))
                {
                    _shareImagePath = string.Format("file://{0}", filePath);
                }
                _shareImagePath = new System.Uri(filePath).ToString();
                Debug.LogFormat("filepath: {0}", _shareImagePath);
                _message = message;
                _hashTag = hashTag;
                if (Twitter.Session == null || Twitter.Session.authToken == null)
                {
                    Debug.LogFormat("ShareProviderTwitterUnity-Logging In to share");
                    // On success the login hands the new session to LoginCompleteWithCompose; on
                    // failure the error message is forwarded as LogInError.
                    Twitter.LogIn(LoginCompleteWithCompose,
                        (error) =>
                        {
                            Debug.LogFormat("ShareProviderTwitterUnity-Error logging in to twitter:{0}", error.message);
                            TriggerResultCallback(ShareResult.LogInError, error.message);
                        });
                }
                else
                {
                    Debug.LogFormat("ShareProviderTwitterUnity-Already logged in - immediately sharing");
                    LoginCompleteWithCompose(Twitter.Session);
                }

                // True means the share flow started, not that the tweet was posted.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Public so it can serve as the login success handler; does nothing when no image path is
        /// stored, so no callback fires in that case.
        /// </summary>
        public void LoginCompleteWithCompose(TwitterSession session)
        {
            if (!string.IsNullOrEmpty(_shareImagePath))
            {
                // The hashtag is sent as a one-element array; the three handlers report Success,
                // ServerPostError with the SDK message, and Cancelled.
                Twitter.Compose(session, _shareImagePath, _message, new[] { _hashTag },
                    (tweetId) =>
                    {
                        Debug.LogFormat("Tweet Success, tweetId={0}", tweetId);
                        TriggerResultCallback(ShareResult.Success, "Image tweeted Successfully");
                    },
                    (error) =>
                    {
                        Debug.LogFormat("Tweet Failed: {0}", error.message);
                        TriggerResultCallback(ShareResult.ServerPostError, error.message);
                    },
                    () =>
                    {
                        Debug.Log("Tweet Compose cancelled");
                        TriggerResultCallback(ShareResult.Cancelled, "Operation Cancelled");
                    }
                );
            }
        }

        private void TriggerResultCallback(ShareResult success, string message)
        {
            if (_resultCallback != null)
            {
                _resultCallback(success, message);
            }
        }
    }
}
