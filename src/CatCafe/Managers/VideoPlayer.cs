/*
 * Bridges a rewarded-video advertising backend to the game. The AdvertisingManager created at
 * injection calls back through the explicit RewardedVideoPlayer methods below. Those callbacks
 * update IsVideoAvailable and IsWatchingVideo, pause or resume the game through GamePauseManager,
 * and raise the C# events for listeners. RequestVideo asks for a new video only when none is
 * marked available, while ShowVideo forwards straight to the manager. AppId, SecurityToken, UserId
 * and the show and request calls all reach injected fields, so the Zenject Initialize must run
 * first.
 */
using CatCafe.Enums;
using CatCafe.Events;
using MibeTra.Advertising;
using System;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class VideoPlayer : RewardedVideoPlayer
    {
        /// <summary>
        /// Minimum pause length, in seconds, for an aborted video still to count as fully viewed in
        /// OnVideoFinish.
        /// </summary>
        private const int FYBER_PAYOUT_HACK_MIN_DURATION = 10;
        private const string FYBER_ANDROID_APP_ID = "YOUR_FYBER_ANDROID_APP_ID";
        private const string FYBER_IOS_APP_ID = "YOUR_FYBER_IOS_APP_ID";
        private const string FYBER_ANDROID_SECURITY_TOKEN = "YOUR_FYBER_ANDROID_SECURITY_TOKEN";
        private const string FYBER_IOS_SECURITY_TOKEN = "YOUR_FYBER_IOS_SECURITY_TOKEN";

        private AdvertisingManager _advertisingManager;
        private PlayerAccountManager _playerAccountManager;
        private DeviceManager _deviceManager;
        private GamePauseManager _gamePauseManager;

        public event EventHandler OnAvailable;
        public event EventHandler OnUnavailable;
        public event EventHandler OnStart;
        public event EventHandler<VideoEventArgs> OnFinish;

        /// <summary>
        /// Chosen on every read: the iOS value when the device manager reports iOS, the Android
        /// value otherwise.
        /// </summary>
        public string AppId 
        {
            get
            {
                if(_deviceManager.IsiOS())
                {
                    return FYBER_IOS_APP_ID;
                }

                return FYBER_ANDROID_APP_ID;
            }
        }

        public string SecurityToken
        {
            get
            {
                if (_deviceManager.IsiOS())
                {
                    return FYBER_IOS_SECURITY_TOKEN;
                }

                return FYBER_ANDROID_SECURITY_TOKEN;
            }
        }

        /// <summary>
        /// Null until the account manager holds account information; otherwise that account's
        /// UserID.
        /// </summary>
        public string UserId
        {
            get { return _playerAccountManager.AccountInformation == null ? null : _playerAccountManager.AccountInformation.UserID; }
        }

        public bool IsWatchingVideo
        {
            get;
            private set;
        }

        public bool IsVideoAvailable
        {
            get;
            private set;
        }

        [Inject]
        private void Initialize(PlayerAccountManager playerAccountManager, DeviceManager deviceManager, GamePauseManager gamePauseManager)
        {
            this._playerAccountManager = playerAccountManager;
            this._deviceManager = deviceManager;
            this._gamePauseManager = gamePauseManager;

            // Passing this object lets the advertising manager call the explicit
            // RewardedVideoPlayer callbacks in this class.
            this._advertisingManager = new AdvertisingManager(this);
        }

        public void ShowVideo()
        {
            Debug.Log("Video show");
            this._advertisingManager.ShowVideo();
        }

        public void RequestVideo()
        {
            Debug.Log("Video requested");
            // No new request is made while a video is already marked available; OnVideoFinish and
            // OnVideoUnavailable clear that flag.
            if(!IsVideoAvailable)
                this._advertisingManager.RequestVideo();
        }

		void RewardedVideoPlayer.OnVideoAvailable()
		{
            Debug.Log("Video available");
            this.IsVideoAvailable = true;
            if (OnAvailable != null)
                OnAvailable(this, EventArgs.Empty);
		}

		void RewardedVideoPlayer.OnVideoUnavailable()
		{
            Debug.Log("Video unavailable");
            this.IsVideoAvailable = false;
            if (OnUnavailable != null)
                OnUnavailable(this, EventArgs.Empty);
		}

		void RewardedVideoPlayer.OnVideoFinish(string msg)
		{
			Debug.Log("Video finished with message: " + msg);
			//Resume regardless
			_gamePauseManager.TriggerOnGameResumed();

            // Both flags drop after every outcome, so another video must be requested and reported
            // available before IsVideoAvailable is true again.
            this.IsWatchingVideo = false;
            IsVideoAvailable = false;

			bool viewDurationIsFinished = false;
			VideoResult result;
			// Maps the backend's close message to a result. Example: CLOSE_ABORTED with a
			// PauseDuration of 12 seconds gives Interrupted with viewDurationIsFinished true; with
			// 8 seconds it stays false. ERROR and any unknown message both give Error.
			switch (msg)
			{
				case "CLOSE_FINISHED":
					result = VideoResult.Completed;
					viewDurationIsFinished = true;
					break;
				case "CLOSE_ABORTED":
					result = VideoResult.Interrupted;
					if (_gamePauseManager.PauseDuration >= TimeSpan.FromSeconds(FYBER_PAYOUT_HACK_MIN_DURATION))
						viewDurationIsFinished = true;
					break;
				case "ERROR":
					result = VideoResult.Error;
					break;
                default:
                    result = VideoResult.Error;
                    break;
			}

			if (OnFinish != null)
				OnFinish(this, new VideoEventArgs(result, viewDurationIsFinished));
		}

		void RewardedVideoPlayer.OnVideoStart()
		{
			Debug.Log("Video started");

			// Pairs with the resume at the start of OnVideoFinish.
			_gamePauseManager.TriggerOnGamePaused();

            this.IsWatchingVideo = true;

            if (OnStart != null)
			OnStart(this, EventArgs.Empty);
		}
		
	}
}
