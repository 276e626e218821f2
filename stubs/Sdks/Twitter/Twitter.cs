// Stand-in for TwitterKit (TwitterKit.Unity.Twitter): a device with no Twitter account; sign-in and compose fail.
using System;
using UnityEngine;

namespace TwitterKit.Unity
{
    public static class Twitter
    {
        // No one is signed in.
        public static TwitterSession Session
        {
            get { return null; }
        }

        public static void Init()
        {
            Debug.Log("Twitter: Init");
        }

        public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            failureCallback(new ApiError(0, "Not signed in to Twitter on this device"));
        }

        public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags, Action<string> successCallback, Action<ApiError> failureCallback, Action cancelCallback)
        {
            failureCallback(new ApiError(0, "Twitter is not available on this device"));
        }
    }
}
