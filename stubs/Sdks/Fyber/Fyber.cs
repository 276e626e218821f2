// Stand-in for the Fyber ads SDK (FyberPlugin): the types that src/FyberPlugin does not declare. No ad is ever filled.
using System;
using UnityEngine;

namespace FyberPlugin
{
    public enum AdFormat
    {
        REWARDED_VIDEO
    }

    public class Fyber
    {
        private readonly string _appId;
        private string _userId;

        private Fyber(string appId)
        {
            _appId = appId;
        }

        public static Fyber With(string appId)
        {
            return new Fyber(appId);
        }

        public Fyber WithUserId(string userId)
        {
            _userId = userId;
            return this;
        }

        public Fyber WithSecurityToken(string securityToken)
        {
            return this;
        }

        /// <summary>
        /// Only logs the app and user; the Fyber SDK starts its native session here.
        /// </summary>
        public void Start()
        {
            Debug.Log("Fyber: started for app " + _appId + ", user " + _userId);
        }
    }

    public static class FyberCallback
    {
        /// <summary>
        /// This event is never raised here, while the Fyber plugin raises it for errors from its
        /// native side.
        /// </summary>
        public static event Action<string> NativeError;
    }

    public static class User
    {
        public static void SetGdprConsent(bool consent)
        {
            Debug.Log("Fyber: GDPR consent " + consent);
        }
    }

    public interface RequestCallback
    {
        void OnAdAvailable(Ad ad);
        void OnAdNotAvailable(AdFormat adFormat);
        void OnRequestError(RequestError error);
    }

    public interface AdCallback
    {
        void OnAdStarted(Ad ad);
        void OnAdFinished(AdResult result);
    }

    public class RequestError
    {
    }

    public class RewardedVideoRequester
    {
        private RequestCallback _callback;

        public static RewardedVideoRequester Create()
        {
            return new RewardedVideoRequester();
        }

        public RewardedVideoRequester WithCallback(RequestCallback callback)
        {
            _callback = callback;
            return this;
        }

        // The ad server has nothing to offer; the answer arrives later, on the main thread.
        public void Request()
        {
            var callback = _callback;
            EngineHost.Post(() => callback.OnAdNotAvailable(AdFormat.REWARDED_VIDEO));
        }
    }

    public class Ad
    {
        private AdCallback _callback;

        internal Ad(AdFormat format)
        {
            AdFormat = format;
        }

        public AdFormat AdFormat { get; private set; }

        public Ad WithCallback(AdCallback callback)
        {
            _callback = callback;
            return this;
        }

        // Nothing can be played here: the ad closes with an error.
        public void Start()
        {
            _callback.OnAdFinished(new AdResult(AdFormat, "ERROR"));
        }
    }

    public class AdResult
    {
        internal AdResult(AdFormat format, string message)
        {
            AdFormat = format;
            Message = message;
        }

        public AdFormat AdFormat { get; private set; }
        public string Message { get; private set; }
    }

    public class BannerSize
    {
        private readonly int _width;
        private readonly int _height;

        public BannerSize(int width, int height)
        {
            _width = width;
            _height = height;
        }
    }

    public class NetworkBannerSize
    {
        private readonly string _network;
        private readonly BannerSize _size;

        public NetworkBannerSize(string network, BannerSize size)
        {
            _network = network;
            _size = size;
        }
    }
}
