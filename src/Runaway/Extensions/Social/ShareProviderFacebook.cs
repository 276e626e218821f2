/*
 * Shares a local image through the Facebook SDK: it checks that the file can be read, requires an
 * existing login, requests publish permission, then posts through FeedShare and reports the
 * outcome through the stored callback. The callback is kept in a field so the asynchronous
 * permission and share handlers can reach it, so a second share started before the first completes
 * replaces the callback for both. ShareLocalImage's return value only says whether the request was
 * started; the real outcome arrives later.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zenject;

namespace Runaway.Extensions.Social
{
    public class ShareProviderFacebook : IShareProvider
    {
        /// <summary>
        /// Zenject factory so the provider can be created through dependency injection.
        /// </summary>
        public class Factory : Factory<ShareProviderFacebook>
        {
        }
        private Action<ShareResult, string> _resultCallback;

        public ShareProviderFacebook()
        {
        }

        /// <summary>
        /// Calls FB.Init on first access if needed and reports whether the SDK is initialised
        /// afterwards; it reflects SDK initialisation, not the user's login state.
        /// </summary>
        public bool IsLoggedInForShare
        {
            get
            {
                if (!FB.IsInitialized)
                {
                    FB.Init();
                }
                return FB.IsInitialized;
            }
        }


        public bool ShareLocalImage(string filePath, string fileDisplayName, string message, string hashTag, Action<ShareResult, string> resultCallback)
        {

            _resultCallback = resultCallback;

            // A missing file returns false without invoking the callback.
            if (File.Exists(filePath))
            {
                // Only checks that the file can be read; a failure reports SourceFileError.
                try
                {
                    byte[] data = File.ReadAllBytes(filePath);
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogFormat("Facebook Share - Unable to open photo file : {0}\nException: {1}", filePath, ex.Message);
                    TriggerResultCallback(ShareResult.SourceFileError,"Unable to open image file");
                    return false;
                }

                try
                {
                    List<string> permissions = new List<string>();
                    permissions.Add("publish_actions");
                    // Permission is requested only for an already logged-in user; otherwise
                    // LogInError is reported directly and false returned.
                    if (!FB.IsLoggedIn)
                    {
                        _resultCallback(ShareResult.LogInError, "Not logged in to Facebook");
                        return false;
                    }

                    // Runs asynchronously; the share goes ahead only if the user is still logged
                    // in, did not cancel, and the granted token includes publish_actions. Every
                    // other outcome is reported as Cancelled, with a message naming the login and
                    // cancel state.
                    FB.LogInWithPublishPermissions(permissions, result =>
                    {
                        if (FB.IsLoggedIn && !result.Cancelled)
                        {
                            UnityEngine.Debug.LogFormat("Publish Permissions: IsLoggedIn, and not Cancelled");
                            if (result.AccessToken.Permissions.Contains("publish_actions"))
                            {
                                UnityEngine.Debug.LogFormat("Access token has publish_actions");
                                var uri = new Uri(filePath);
                                FB.FeedShare(
                                "",
                                null,
                                "",
                                "",
                                "",
                                uri,
                                "",
                                HandleResult
                                );
                                // Returning here skips the Cancelled report below; the outcome now
                                // comes from HandleResult.
                                return;
                            }
                        }
                        _resultCallback(ShareResult.Cancelled, String.Format("Failed to get publish permission {0}/{1}",  !FB.IsLoggedIn ? "Facebook not logged in" : "(Logged in)", result.Cancelled ? "Cancelled flag" : "(not cancelled)"));
                    });

                    // True means only that the permission request was issued.
                    return true;
                }
                catch (Exception ex)
                {
                    UnityEngine.Debug.LogFormat("Facebook Share - Unable to post file to Facebook : {0}\nException: {1}", filePath, ex.Message);
                    TriggerResultCallback(ShareResult.ServerPostError, "Unable to post file to Facebook");
                    return false;
                }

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

        /// <summary>
        /// Maps the SDK reply to a ShareResult: a null result or any error text gives
        /// ServerResponseError, the cancel flag gives Cancelled, non-empty raw text counts as
        /// Success, and an empty reply is ServerResponseError. The checks run in this order, so an
        /// error wins over a cancel flag.
        /// </summary>
        private void HandleResult(IResult result)
        {
            if (result == null || !string.IsNullOrEmpty(result.Error))
            {
                UnityEngine.Debug.LogFormat("Facebook Share Error - {0}", result != null ? result.Error : null);
                TriggerResultCallback(ShareResult.ServerResponseError, "Null response from server");
            }
            else if (result.Cancelled)
            {
                UnityEngine.Debug.LogFormat("Facebook Share Cancelled - {0}", result.RawResult);
                TriggerResultCallback(ShareResult.Cancelled, "Unable to post file to Facebook");
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                UnityEngine.Debug.LogFormat("Facebook Share Success - {0}", result.RawResult);
                TriggerResultCallback(ShareResult.Success, "Success");
            }
            else
            {
                UnityEngine.Debug.LogFormat("Empty response from Facebook server");
                TriggerResultCallback(ShareResult.ServerResponseError, "Empty response from server");
            }
        }
    }

}
