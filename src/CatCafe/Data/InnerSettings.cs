/*
 * Serializable containers that pair a maximum build number with a DLC version string, kept as one
 * list for each store, alongside an InnerPlatformSettings object.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CatCafe.Data
{
	[System.Serializable]
	public class DLCBuildVersionPair
	{
		public float maxBuild;
		public string dlcVersion;
	}

	[System.Serializable]
	public class InnerSettings
	{
		public List<DLCBuildVersionPair> dlcVersionsiOS;
		public List<DLCBuildVersionPair> dlcVersionsAndroid;
		public List<DLCBuildVersionPair> dlcVersionsAmazon;

		public InnerPlatformSettings platformSettings;
	}
}
