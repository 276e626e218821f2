/*
 * Serializable platform configuration record with snake_case fields: DLC and store links, a
 * maintenance flag, a list of error codes, and per-store minimum, recommended and maximum
 * analytics version thresholds, with the per-store DLC version lists nested in settings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Data
{
    /// <summary>
    /// A data structure representing the platform settings.
    /// </summary>
    [System.Serializable]
    public class PlatformSettingsData
    {
		public string dlc_url;
		public List<int> errors;
		public int id;
		public bool maintenance;
		public string name;
		public int version;
		public long updated_on;
		public string update_desc;
		public string store_url_amazon;
		public string store_url_android;
		public string store_url_ios;
		public string store_url_web;
		public long time;
		public float max_analytics_version_amazon;
		public float max_analytics_version_android;
		public float max_analytics_version_ios;
		public float min_version_amazon;
		public float min_version_android;
		public float min_version_ios;
		public float recommended_version_amazon;
		public float recommended_version_android;
		public float recommended_version_ios;
		/// <summary>
		/// Holds the per-store lists that pair each maximum build with a DLC version.
		/// </summary>
		public InnerSettings settings;
	}
}
