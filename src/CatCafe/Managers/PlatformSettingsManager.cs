/*
 * Answers platform and per-game questions from settings that the caller assigns to Data, which
 * every member except the injected Initialize reads, so Data must be set first. Calendar queries
 * pick one game's calendar section and test its items against the current Unix time. DLC queries
 * combine the injected build number with the running platform's build-to-version table, and the
 * version and store getters choose Android, iOS or web fields by platform.
 */
using System.Linq;
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Injection;
using UnityEngine;
using Zenject;
using CatCafe.Enums;

namespace CatCafe.Managers
{
	public class PlatformSettingsManager
	{
		PlatformSettingsData _platformSettingsData;
		GlobalSettings _globalSettings;

		public PlatformSettingsData Data { get; set; }

		/// <summary>
		/// Zenject calls this after construction; GetDLCVersion reads the build number from the
		/// settings stored here.
		/// </summary>
		[Inject]
		void Initialize(GlobalSettings globalSettings)
		{
			_globalSettings = globalSettings;
		}

		public int ServerVersion { get { return Data.version; } }

		/// <summary>
		/// A version of zero or below counts as unset, so version checks elsewhere can skip
		/// comparing against it.
		/// </summary>
		public bool ServerVersionHasValue { get { return Data.version > 0; } }

		/// <summary>
		/// Returns the type of the first calendar item whose window holds the current time, or None
		/// when no item matches or the game has no calendar.
		/// </summary>
		public CalendarEventType GetActiveEventTypeForGame(RunawayGame game)
		{
			var calendar = GetCalendarForGame(game);
			if (calendar != null && calendar.Count > 0)
			{
				foreach (var item in calendar)
				{
					var endTime = TimeManager.GetUnixTimeStampNow();
					// The window is half-open: with startTime 100 and endTime 200, a time of 100
					// matches and 200 does not.
					if (endTime >= item.startTime && endTime < item.endTime)
					{
						switch (item.type)
						{
							// Only the exact type "weekendBonus" maps to Bonus; every other type,
							// including an unknown one, maps to Event.
							case "weekendBonus":
								return CalendarEventType.Bonus;
							case "event":
							default:
								return CalendarEventType.Event;
						}
					}
				}
			}
			return CalendarEventType.None;
		}

		/// <summary>
		/// Uses the same half-open time test as GetActiveEventTypeForGame but ignores the item
		/// type, so any current item counts.
		/// </summary>
		public bool IsEventActiveForGame(RunawayGame game)
		{
			var calendar = GetCalendarForGame(game);
			if (calendar != null && calendar.Count > 0)
			{
				foreach (var item in calendar)
				{
					var endTime = TimeManager.GetUnixTimeStampNow();
					if (endTime >= item.startTime && endTime < item.endTime)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null for a game without a case here, and each per-game getter below returns null
		/// when that game's settings section is absent.
		/// </summary>
		public List<CalendarItem> GetCalendarForGame(RunawayGame game)
		{
			switch (game)
			{
				case RunawayGame.Flutter:
					return GetFlutterCalendar();
				case RunawayGame.Splash:
					return GetSplashCalendar();
				case RunawayGame.Starlight:
                    return GetStarlightCalendar();
            case RunawayGame.CatCafe:
                    return GetCatCafeCalendar();
                default:
					return null;
			}
		}

		public List<CalendarItem> GetSplashCalendar()
		{
			if(Data.settings.platformSettings.Splash != null){
				return Data.settings.platformSettings.Splash.calendar;
			}
			return null;
		}

		public List<CalendarItem> GetFlutterCalendar()
		{
			if(Data.settings.platformSettings.Flutter != null){
				return Data.settings.platformSettings.Flutter.calendar;
			}
			return null;
		}

		public List<CalendarItem> GetStarlightCalendar()
        {
            if(Data.settings.platformSettings.Starlight != null){
                return Data.settings.platformSettings.Starlight.calendar;
			}
			return null;
        }
        public List<CalendarItem> GetCatCafeCalendar()
        {
            if(Data.settings.platformSettings.CatCafe != null){
                return Data.settings.platformSettings.CatCafe.calendar;
			}
			return null;
        }

		/// <summary>
		/// Null when either the base URL or the matching DLC version is missing; otherwise the
		/// version is appended directly with no separator added.
		/// </summary>
		public string GetDLCEndPoint(){
			var dlcVersion = GetDLCVersion();
			if(Data.dlc_url == null || dlcVersion == null){
				return null;
			} else {
				return Data.dlc_url + dlcVersion;
			}
		}

		public string GetDLCVersion()
		{
			var buildNumber = _globalSettings.BuildNumber;
			// Keeps pairs whose maxBuild is at or below the current build and takes the highest of
			// them: with build 120 and pairs at 100, 110 and 130, the 110 pair wins.
			var pair = BuildVersionList.Where(bv => buildNumber >= bv.maxBuild).OrderBy(bv => bv.maxBuild).LastOrDefault();
			// No qualifying pair, such as a build below every maxBuild, gives a null version.
			var version = pair == null ? null : pair.dlcVersion;
			Debug.LogFormat("BuildVersion: {0} <==requires==> DLC version: {1}", buildNumber, version);
			return version;
		}

		List<DLCBuildVersionPair> BuildVersionList
		{
			get
			{
				// Only Android reads the Android list; every other platform, editors included,
				// reads the iOS list.
				switch (Application.platform)
				{
					case RuntimePlatform.Android:
						return Data.settings.dlcVersionsAndroid;
					case RuntimePlatform.WindowsEditor:
					case RuntimePlatform.OSXEditor:
					case RuntimePlatform.IPhonePlayer:
					default:
						return Data.settings.dlcVersionsiOS;
				}
			}
		}

		public float MinVersion {
			get{
				// The -1 start is always replaced, since the default case covers every platform
				// other than Android.
				float minVersion = -1;
				switch (Application.platform){
					case RuntimePlatform.Android:
						minVersion = Data.min_version_android;
						break;
					case RuntimePlatform.WindowsEditor:
					case RuntimePlatform.OSXEditor:
					case RuntimePlatform.IPhonePlayer:
					default:
						minVersion = Data.min_version_ios;
						break;
				}
				return minVersion;
			}
		}

		public float RecommendedVersion {
			get {
				float recommendedVersion = -1;
				switch (Application.platform) {
					case RuntimePlatform.Android:
						recommendedVersion = Data.recommended_version_android;
						break;
					case RuntimePlatform.WindowsEditor:
					case RuntimePlatform.OSXEditor:
					case RuntimePlatform.IPhonePlayer:
					default:
						recommendedVersion = Data.recommended_version_ios;
						break;
				}
					return recommendedVersion;
			}
		}

		public float MaxAnalyticsBuild {
			get {
				float maxAnalyticsBuild = -1;
				switch (Application.platform) {
					case RuntimePlatform.Android:
						maxAnalyticsBuild = Data.max_analytics_version_android;
						break;
					case RuntimePlatform.WindowsEditor:
					case RuntimePlatform.OSXEditor:
					case RuntimePlatform.IPhonePlayer:
					default:
						maxAnalyticsBuild = Data.max_analytics_version_ios;
						break;
				}
				return maxAnalyticsBuild;
			}
		}

		/// <summary>
		/// Unlike the version getters, iOS and web are separate here: Android and iPhone get their
		/// store URLs and all other platforms, editors included, get the web URL.
		/// </summary>
		public string StoreURL {
			get {
					var storeURL = string.Empty;
					switch (Application.platform) {
						case RuntimePlatform.Android:
							storeURL = Data.store_url_android;
							break;
						case RuntimePlatform.IPhonePlayer:
							storeURL = Data.store_url_ios;
							break;
						default:
							storeURL = Data.store_url_web;
							break;
					}
					
				return storeURL;
			}
		}
	}
}
