using System;
using FyberPlugin;

namespace MibeTra.Advertising
{
	/// <summary>
	/// Bridges Fyber's request and playback callbacks to a RewardedVideoPlayer, keeping at most one
	/// loaded video at a time.
	/// </summary>
	public class AdvertisingManager : RequestCallback, AdCallback {

		private const string ERROR_STRING = "ERROR";

		// ==================== PRIVATE VARS ==================== //
		private RewardedVideoPlayer player = null;
		private RewardedVideoRequester videoRequester = null;
		private bool fyberExceptionOccurred = false;
		private Ad video = null;


		// ==================== INIT FUNCTIONS ==================== //
		public AdvertisingManager(RewardedVideoPlayer rvp)
		{
			// check that tokens / app id were set. If not, throw an exception
			if (rvp.AppId == null || rvp.SecurityToken == null || rvp.UserId == null)
			{
				throw new ArgumentException("Required Fyber tokens not set in RewardedVideoPlayer");
			}

			// set internal vars
			player = rvp;
			// Once a native Fyber error is reported, every later request or show short-circuits to
			// the unavailable or error path.
			fyberExceptionOccurred = false;

			// Set up Fyber exception callback
			FyberCallback.NativeError += OnFyberException;
			// hand Fyber everything they need
            Fyber.With(rvp.AppId)
                .WithUserId(rvp.UserId)
                .WithSecurityToken(rvp.SecurityToken)
                .Start();

            User.SetGdprConsent(true);

			// Set up video requester
			videoRequester = RewardedVideoRequester.Create().WithCallback(this);

			// Clear current ad for new request
			video = null;
		}


		// ==================== PUBLIC FUNCTIONS ==================== //
		public void RequestVideo()
		{
			// Reports unavailability straight away so the player is not left waiting for a
			// callback that may never come.
			if (fyberExceptionOccurred == true)
			{
				player.OnVideoUnavailable();
				return;
			}
			// request video
			videoRequester.Request();
		}

		/// <summary>
		/// A loaded video can be shown only once; after Start the slot is emptied and a new
		/// RequestVideo is needed.
		/// </summary>
		public void ShowVideo()
		{
			if (fyberExceptionOccurred == true)
			{
				player.OnVideoFinish(ERROR_STRING);
				return;
			}

			// checks that there's a video ready
			if (video != null)
			{
				// sets up callback and asks the video to start
				video.WithCallback(this).Start();
				// clears video for next request
				video = null;
			}
			else
			{
				// Showing with nothing loaded is reported as a finish carrying ERROR_STRING rather
				// than being silently ignored.
				player.OnVideoFinish(ERROR_STRING);
			}
		}


		// ==================== FYBER CALLBACKS ==================== //
		// RequestCallback methods

		public void OnAdAvailable(Ad ad)
		{
			// Other formats are ignored so that only a rewarded video fills the slot.
			if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
			{
				video = ad;
				player.OnVideoAvailable();
			}
		}

		public void OnAdNotAvailable(AdFormat format)
		{
			if (format == AdFormat.REWARDED_VIDEO)
			{
				video = null;
				player.OnVideoUnavailable();
			}
		}

		/// <summary>
		/// Any request error discards a previously loaded video as well.
		/// </summary>
		public void OnRequestError(RequestError error)
		{
			video = null;
			player.OnVideoUnavailable();
		}

		// AdCallback methods

		public void OnAdStarted(Ad ad)
		{
			if (ad.AdFormat == AdFormat.REWARDED_VIDEO)
			{
				player.OnVideoStart();
			}
		}

		public void OnAdFinished(AdResult result)
		{
			if (result.AdFormat == AdFormat.REWARDED_VIDEO)
			{
				player.OnVideoFinish(result.Message);
			}
		}

		// ==================== HELPFUL PRIVATE FUNCTIONS ==================== //
		private void OnFyberException(string message)
		{
			fyberExceptionOccurred = true;
		}
	}
}
