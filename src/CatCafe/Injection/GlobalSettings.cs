/*
 * Inspector-set MonoBehaviour holding global switches: language override, build numbers, muting of
 * editor analytics, developer and debug flags, notifications, save and DLC behaviour, and timing
 * intervals. Each debug feature has a private serialized flag, exposed through a read-only
 * property that ANDs it with EnableDeveloperFeatures, so turning off the master flag turns all
 * four off at once. FreePurchases is gated the same way, although the tooltip names only three.
 * BuildNumber chooses between the two stored build numbers according to the runtime platform.
 */
using UnityEngine;

namespace CatCafe.Injection
{
    /// <summary>
    /// Gloabl Settings
    /// </summary>
    public class GlobalSettings : MonoBehaviour
    {
        [Tooltip("Should override language")]
        [Header("Localization")]
        public bool OverrideLanguage;

        [Tooltip("Set override language")]
        public SystemLanguage Language;

		/// <summary>
		/// Set to the same as PlayerSettings.iOS.buildNumber
		/// </summary>
        [Header("Build Numbers")]
        [Tooltip("Set to the same as PlayerSettings.iOS.buildNumber")]
        public int iosBuildNumber = 23;
		/// <summary>
		/// Set to the same as PlayerSettings.Android.bundleVersionCode
		/// </summary>
		[Tooltip("Set to the same as PlayerSettings.Android.bundleVersionCode")]
		public int androidVersionCode = 22;
	
        [Header("Analytics")]
        [Tooltip("Silences analytics sent from the editor")]
        public bool MuteEditorAnalytics = true;

        [Tooltip("Master flag for all developer features. Overrides: DevMenuEnabled, ShowBuildInformation and ShowDetailedErrors.")]
        [Header("General")]
        public bool EnableDeveloperFeatures = true;

        [Header("Debug")]
        [SerializeField]
        private bool _devMenuEnabled;

        [HideInInspector]
        public bool DevMenuEnabled
        {
            // A gated property returns false whenever EnableDeveloperFeatures is off, whatever the
            // serialized field holds; for example, _devMenuEnabled set to true with the master
            // flag off still gives false. The three properties below follow the same rule.
            get { return EnableDeveloperFeatures && _devMenuEnabled; }
        }

        [SerializeField]
        private bool _freePurchases;

        [HideInInspector]
        public bool FreePurchases
        {
            get { return EnableDeveloperFeatures && _freePurchases; }
        }

        [SerializeField]
        private bool _showDetailedErrors;

        [HideInInspector]
        public bool ShowDetailedErrors
        {
            get { return EnableDeveloperFeatures && _showDetailedErrors; }
        }

        /// <summary>
        /// A plain public field, not gated by EnableDeveloperFeatures, so it stays in force when
        /// developer features are off.
        /// </summary>
        [Tooltip("Simulate behaviour of an iOS build")]
        public bool SimulateIOSBuild;

        [SerializeField]
        private bool _showBuildInformation;

        [HideInInspector]
        public bool ShowBuildInformation
        {
            get { return EnableDeveloperFeatures && _showBuildInformation; }
        }

        [Tooltip("Enable Notifications")]
        public bool Notifications = true;

        [Tooltip("Stops the rate game dialog from showing.")]
        public bool DisableRateGamePopup;

        /// <summary>
        /// Read directly, with no developer-feature gate, like the other plain public fields below.
        /// </summary>
        [Tooltip("Save data to device, or save data to server")]
        public bool SaveLocally = true;

        [Tooltip("If true will download manifest and other encrypted jsons fromDLC server and override jsons included in build. If false, willuse ONLY jsons included in build.")]
        public bool DownloadDLC = true;

        /// <summary>
        /// Counted in seconds; the default 30 means a save every half minute. CheckMailFrequency
        /// below uses the same unit.
        /// </summary>
        [Tooltip("How frequently, in seconds, the game state is saved.")]
        public float SaveFrequency = 30;

        [Tooltip("How frequently, in seconds, the server is queried to see if the player has any mail.")]
        public float CheckMailFrequency = 30;

		public int BuildNumber
		{
			get
			{
				// The -1 is never returned, because the default branch covers every platform that
				// is not Android.
				int buildNumber= -1;
				switch( Application.platform )
				{
					case RuntimePlatform.Android:
						buildNumber = androidVersionCode;
						break;

					// iPhone and every other platform, the Unity editor included, report
					// iosBuildNumber; only Android reports androidVersionCode. With the default
					// values, Android gives 22 and the editor gives 23.
					case RuntimePlatform.IPhonePlayer:
					default:
						buildNumber = iosBuildNumber;
						break;
				}
				return buildNumber;
			}
		}
	}
}
