/*
 * Sends gameplay events to Firebase Analytics, but only while ShouldSendAnalytics allows it: not
 * from the editor when editor analytics are muted, and only for builds no higher than the
 * platform's analytics build limit. LogAnalytic turns the data dictionary into Firebase parameters
 * and lets a SpecialEventName entry replace the event name. After SetItsTheFirstLoad, it also
 * repeats a fixed set of early events under an "fl_" prefix until the goalId_t_assign1 event is
 * logged. Shop purchases with complete price data are also reported to Adjust and, when logged in,
 * to Facebook. UpdateAllCurrencies mirrors three wallet balances into Firebase user properties.
 */
using System;
using System.Collections.Generic;
using CatCafe.Enums;
using com.adjust.sdk;
using UnityEngine;
using CatCafe.Injection;
using Zenject;
using Firebase.Analytics;

namespace CatCafe.Managers 
{
	public class AnalyticsManager
	{
		private DeviceManager _deviceManager;
		private GlobalSettings _globalSettings;
		private FacebookManager _facebookManager;
		private PlayerAccountManager _playerAccountManager;
		private PlatformSettingsManager _platformSettingsManager;
		private WorldManager _worldManager;

		public const TrackedEvent PurchaseEvent = TrackedEvent.ShopPurchase;
		
		/// <summary>
		/// Read from the platform settings on every call, so the limit follows whatever those
		/// settings currently hold.
		/// </summary>
		public float MaxVersionForAnalytics {
			get {return _platformSettingsManager.MaxAnalyticsBuild; }
		}
		
		[Inject]
		void Initialise(DeviceManager deviceManager,
			GlobalSettings globalSettings,
			FacebookManager facebookManager,
			PlayerAccountManager playerAccountManager,
			PlatformSettingsManager platformSettingsManager,
			WorldManager worldManager)
		{
			this._deviceManager = deviceManager;
			this._globalSettings = globalSettings;
			this._facebookManager = facebookManager;
			this._playerAccountManager = playerAccountManager;
			this._platformSettingsManager = platformSettingsManager;
			this._worldManager = worldManager;
			
			// The Firebase user ID is set once, when the container injects this manager; if no
			// account is logged in yet, AccountID yields an empty string here.
			FirebaseAnalytics.SetUserId(_playerAccountManager.AccountID);
		}

		public bool ShouldSendAnalytics() {
			if (_deviceManager.IsInEditor() && _globalSettings.MuteEditorAnalytics) {
				return false;
			}

			// Example: with a limit of 125, build 125 still sends and build 126 is suppressed.
			if (_globalSettings.BuildNumber <= MaxVersionForAnalytics) {
				return true;
			}

			return false;
		}

		public void LogAnalytic(TrackedEvent thisEvent, Dictionary<string, string> data) {
			if (!ShouldSendAnalytics()) {
				Debug.Log("Supressing analytic event (dev build): " + thisEvent.ToString());
				return;
			}
			
			List<Parameter> paramList = new List<Parameter>();
			string eventName = thisEvent.ToString();
			
			if (data != null) {
				foreach (var keyValuePair in data) {
					//Allow special event naming, allows for more complex event names
					if (keyValuePair.Key == "SpecialEventName") {
						eventName = keyValuePair.Value;
					} else {
						paramList.Add(new Parameter(keyValuePair.Key, keyValuePair.Value)); 
					}
				}
			} else {
				// Firebase receives a single placeholder parameter when the caller passes no data.
				paramList.Add(new Parameter("1", "Data was null")); 
			}

			Parameter[] finalParams = paramList.ToArray();

			//Log event
			Debug.Log("Logging analytic event: " + eventName);
			FirebaseAnalytics.LogEvent(eventName, finalParams);
			
			if (_isFirstLoad && _firstLoadTrackedEvents.Contains(eventName)) {
				FirebaseAnalytics.LogEvent(_firstLoadPrefix + eventName, finalParams);
				Debug.Log("Logging analytic event: " + _firstLoadPrefix + eventName);
				
				// This event is mirrored first and then ends the first-load phase, so later events
				// are logged only once.
				if (eventName == "goalId_t_assign1") {
					_isFirstLoad = false;
				}
			}			

			if (thisEvent == TrackedEvent.ShopPurchase) {
				// All four keys must be present. ShopPackPrice is parsed with float.Parse under
				// the current culture and throws if it is not a number.
				if (data.ContainsKey("ShopPackID") && data.ContainsKey("ShopPackPrice") && data.ContainsKey("CurrencyCode") && data.ContainsKey("SKU")) {

					string purchaseIDString = data["ShopPackID"];
					string SKU = data["SKU"];
					float purchaseAmount = float.Parse(data["ShopPackPrice"]);
					string purchaseCurrencyCode = data["CurrencyCode"];

					if (data.ContainsKey("AdjustToken")) {
						string adjustToken = data["AdjustToken"];
						
						//Tell Adjust to track
						if (adjustToken != "-") {
							Debug.Log("Logging purchase id: " + purchaseIDString);
							AdjustEvent purchaseEvent = new AdjustEvent(adjustToken);
							purchaseEvent.setRevenue (purchaseAmount, purchaseCurrencyCode);
							Adjust.trackEvent (purchaseEvent);
						}
					}
					
					if (_facebookManager.IsLoggedIn)	{
						_facebookManager.LogIAPEvent(purchaseAmount, purchaseCurrencyCode, SKU, purchaseIDString);
					}
					
				} else {
					Debug.Log("No purchase ID for purchase event");
				}
			}
		}
		
		/// <summary>
		/// Balances are read from the world's inventory and sent as string user properties named
		/// after each currency.
		/// </summary>
		private CatCafe.Enums.Currency[] _trackedCurrencies = new [] {CatCafe.Enums.Currency.HC, CatCafe.Enums.Currency.SC, CatCafe.Enums.Currency.Tokens};
		public void UpdateAllCurrencies() {
			if (this.ShouldSendAnalytics()) {
				foreach (Currency currency in _trackedCurrencies) {
					var amount = _worldManager.GetInventory().GetCurrency(currency);
					UpdateCurrency(currency, amount);
				}
			}
		}
		
		/// <summary>
		/// Names are compared as strings against the final event name, so enum members match by
		/// their ToString names.
		/// </summary>
		private List<string> _firstLoadTrackedEvents = new List<string> {
			TrackedEvent.NewGameCreated.ToString(),
			TrackedEvent.PreGDPR.ToString(),
			TrackedEvent.PostGDPR.ToString(),
			TrackedEvent.LoadGameScene.ToString(),
			TrackedEvent.PostLoadGameScene.ToString(),
			"goalId_t_adopt_001",
			"goalId_t_assign1"
		};
		private string _firstLoadPrefix = "fl_";

		/// <summary>
		/// False until SetItsTheFirstLoad is called; only logging goalId_t_assign1 clears it again.
		/// </summary>
		private bool _isFirstLoad;
		public void SetItsTheFirstLoad() {
			_isFirstLoad = true;
		}

		private void UpdateCurrency(Currency currency, long amount) {
			Firebase.Analytics.FirebaseAnalytics.SetUserProperty(currency.ToString(), amount.ToString()); 
		}
	}
}
