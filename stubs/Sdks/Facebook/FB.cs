// Stand-in for the Facebook SDK (Facebook.Unity): a device with no Facebook account; sign-in is cancelled, Graph calls and shares fail.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public class AccessToken
    {
        // No one is signed in, so there is no token.
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        /// <summary>
        /// onHideUnity is never called here, while the Facebook SDK calls it when its own view
        /// covers or uncovers the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Debug.Log("Facebook: login cancelled (no account on this device)");
            // The callback runs before this call returns, while the Facebook SDK answers later,
            // after its login dialog closes.
            callback(new Result(null, true));
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Debug.Log("Facebook: login cancelled (no account on this device)");
            callback(new Result(null, true));
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            callback(new Result("Not logged in", false));
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IResult> callback)
        {
            callback(new Result("Not logged in", false));
        }

        public static void ActivateApp()
        {
            Debug.Log("Facebook: ActivateApp");
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("Facebook: LogPurchase " + logPurchase + " " + currency);
        }

        private class Result : ILoginResult, IGraphResult
        {
            public Result(string error, bool cancelled)
            {
                Error = error;
                Cancelled = cancelled;
            }

            public string Error { get; private set; }
            public IDictionary<string, object> ResultDictionary { get; private set; }
            public string RawResult { get; private set; }
            public bool Cancelled { get; private set; }
            public AccessToken AccessToken { get; private set; }
        }
    }
}
