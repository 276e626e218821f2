/*
 * Loads the game's JSON data tables into typed DataProvider fields and builds the localised string
 * dictionaries. LoadDataBlob decides where each table comes from. With DownloadDLC set and the
 * blob named in the manifest, it reads an encrypted file from the persistent data path, then
 * decrypts and parses it. Otherwise it reads a TextAsset under Resources/Data, using
 * DATA_RESOURCES_PATH to map some names into subfolders. Injection loads the resource strings at
 * once, and LoadDLCManifest should run before LoadDataBlobs or LoadDLCStringsIfExistsInManifest
 * when DownloadDLC is on, because both consult the manifest.
 */
using UnityEngine;
using System;
using CatCafe.Data;
using System.Collections.Generic;
using Zenject;
using CatCafe.Injection;
using System.Linq;
using CatCafe.Minigames;

using IoPath = System.IO.Path;

namespace CatCafe.Managers
{
	/// <summary>
	/// Holds one DataProvider per table; the string passed to LoadDataBlob for each is the key that
	/// selects its resource path or DLC file.
	/// </summary>
	public class DataManager
	{
		/// <summary>
		/// Filled by LoadDLCManifest; each entry's file value is compared with blob names in
		/// ManifestContains to decide whether a table is read from a downloaded file.
		/// </summary>
		public DataProvider<ManifestItemData> DLCManifestItems = new DataProvider<ManifestItemData>();

		public DataProvider<CatItemData> CatsDB = new DataProvider<CatItemData>();
		public DataProvider<FurnitureItemData> FurnitureDB = new DataProvider<FurnitureItemData>();
		public DataProvider<ShopPackData> ShopPackDB = new DataProvider<ShopPackData>();
		public DataProvider<ShopSectionData> ShopSectionDB = new DataProvider<ShopSectionData>();
		public DataProvider<DeliveryItemData> DeliveryItemsDB = new DataProvider<DeliveryItemData>();
		public DataProvider<GoalItemData> GoalItemsDB = new DataProvider<GoalItemData>();
		public DataProvider<GoalHelpData> GoalHelpItemsDB = new DataProvider<GoalHelpData>();
		public DataProvider<GoalCreationItemData> GoalCreationItemsDB = new DataProvider<GoalCreationItemData>();
		public DataProvider<PartItemData> CustomerPartsDB = new DataProvider<PartItemData>();
		public DataProvider<PartTypeToMixesData> PartTypeToMixesDB = new DataProvider<PartTypeToMixesData>();
		public DataProvider<OccupationData> CustomerOccupationDB = new DataProvider<OccupationData>();
		public DataProvider<PlayerLevelData> PlayerLevelDB = new DataProvider<PlayerLevelData>();
		public DataProvider<CatUpgradeData> CatUpgradeDB = new DataProvider<CatUpgradeData>();
		public DataProvider<CatSessionData> CatSessionDB = new DataProvider<CatSessionData>();
		public DataProvider<ExpansionAreaData> ExpansionAreaDB = new DataProvider<ExpansionAreaData>();
		public DataProvider<MiscConfigData> MiscConfigDB = new DataProvider<MiscConfigData>();
		public DataProvider<CatUpgradeItemData> CatUpgradeItemDB = new DataProvider<CatUpgradeItemData>();
		public DataProvider<TrackedEventData> TrackedEventDB = new DataProvider<TrackedEventData>();
		public DataProvider<VIPCustomerData> VIPCustomerDB = new DataProvider<VIPCustomerData>();
		public DataProvider<PersonalityAnimationsData> PersonalityAnimationsDB = new DataProvider<PersonalityAnimationsData>();
		public DataProvider<PlayerLevelUpRewardsData> PlayerLevelUpRewardsDB = new DataProvider<PlayerLevelUpRewardsData>();
		public DataProvider<NewGameFurnitureData> NewGameFurnitureDB = new DataProvider<NewGameFurnitureData>();
		public DataProvider<MinigameSettings> MinigameSettingsDB = new DataProvider<MinigameSettings>();
        public DataProvider<IGEventData> InGameEventDB = new DataProvider<IGEventData>();
        public DataProvider<ShelfItemData> ShelfItemDataDB = new DataProvider<ShelfItemData>();
		public DataProvider<UniqueCustomerData> UniqueCustomerDB = new DataProvider<UniqueCustomerData>();
		/// <summary>
		/// Shares OccupationData with CustomerOccupationDB but is filled from the
		/// "UniqueOccupations" blob, so the two tables stay separate.
		/// </summary>
		public DataProvider<OccupationData> UniqueCustomerOccupationDB = new DataProvider<OccupationData>();
		public DataProvider<CompartmentMGData> CompartmentMinigameDataDB = new DataProvider<CompartmentMGData>();
		public DataProvider<NewsData> NewsDB = new DataProvider<NewsData>();
		public DataProvider<SnapshotGoalData> SnapshotGoalDataDB = new DataProvider<SnapshotGoalData>();

		/// <summary>
		/// Maps blob names to paths under Resources/Data; names not in the map are loaded from
		/// Data/&lt;name&gt; directly. Being static, it is shared by every instance, and
		/// BuildCustomerNamePaths adds to it at runtime.
		/// </summary>
		private static Dictionary<string, string> DATA_RESOURCES_PATH;
		static DataManager()
		{
			var res = new Dictionary<string, string>();
			res.Add("PartsData", "CustomerData/PartsData");
			res.Add("Occupations", "CustomerData/Occupations");
			res.Add("PartTypesToMixes", "CustomerData/PartTypesToMixes");
			res.Add("EthnicitiesToEyeColorWeights", "CustomerData/EthnicityData/EthnicitiesToEyeColorWeights");
			res.Add("EthnicitiesToHairColorWeights", "CustomerData/EthnicityData/EthnicitiesToHairColorWeights");
			res.Add("EthnicitiesToSkinColorWeights", "CustomerData/EthnicityData/EthnicitiesToSkinColorWeights");
			DATA_RESOURCES_PATH = res;
		}

		public CustomerNameManager CustomerNameManager { get; private set; }
		public CustomerEthnicityToColorsManager EthnicitiesToColorsManager { get; private set; }

		/// <summary>
		/// Key-to-text table for the current language, with English in the fallback table; both are
		/// replaced wholesale on each load rather than merged.
		/// </summary>
		public Dictionary<string, string> LocalisedStrings { get; private set; }
		public Dictionary<string, string> LocalisedStringsFallback { get; private set; }

        /// <summary>
        /// Zenject fills injected fields before calling [Inject] methods, so this is already set
        /// when Initialise reaches LoadLocalStrings.
        /// </summary>
        [Inject]
		LocalizationManager _localizationManager;

		EncryptionManager _encryptionManager;
		GlobalSettings _globalSettings;

		/// <summary>
		/// Zenject entry point: stores the dependencies, then loads the resource string tables at
		/// once, so text is available before any DLC or data tables are loaded.
		/// </summary>
		[Inject]
		void Initialise(CustomerNameManager customerNameManager, CustomerEthnicityToColorsManager ethnicitiesToColorManager, EncryptionManager encryptionManager, GlobalSettings globalSettings)
		{
			CustomerNameManager = customerNameManager;
			EthnicitiesToColorsManager = ethnicitiesToColorManager;
			_encryptionManager = encryptionManager;
			_globalSettings = globalSettings;

			LoadEarlyDataBlobs();
		}

		public bool LoadDLCManifest()
		{
			// Reads and decrypts "_manifest.json" from the persistent data path; a missing file or
			// a decrypt or parse failure gives null, so the method returns false.
			DLCManifestItems.SetItems(LoadDataBlobFromFile<ManifestItemData>("_manifest"));
			return DLCManifestItems.Items != null;
		}

		public void LoadEarlyDataBlobs()
		{
			LoadLocalStrings();
		}

		/// <summary>
		/// Each table comes from a DLC file or from resources, per LoadDataBlob. A failed resource
		/// load stores an empty list, while a failed file load stores null.
		/// </summary>
		public void LoadDataBlobs()
		{	
			ShopPackDB.SetItems(LoadDataBlob<ShopPackData>("ShopPackData"));
			ShopSectionDB.SetItems(LoadDataBlob<ShopSectionData>("ShopSectionData"));
			CatsDB.SetItems(LoadDataBlob<CatItemData>("CatItemData"));
			FurnitureDB.SetItems(LoadDataBlob<FurnitureItemData>("FurnitureItemData"));
			DeliveryItemsDB.SetItems(LoadDataBlob<DeliveryItemData>("DeliveryItemData"));
			// These three names are keys in DATA_RESOURCES_PATH, so their resources come from the
			// CustomerData subfolder rather than Data/<name>.
			CustomerPartsDB.SetItems(LoadDataBlob<PartItemData>("PartsData"));
			CustomerOccupationDB.SetItems(LoadDataBlob<OccupationData>("Occupations"));
			PartTypeToMixesDB.SetItems(LoadDataBlob<PartTypeToMixesData>("PartTypesToMixes"));
			PlayerLevelDB.SetItems(LoadDataBlob<PlayerLevelData>("PlayerLevelData"));
			CatUpgradeDB.SetItems(LoadDataBlob<CatUpgradeData>("CatUpgradeData"));
			CatSessionDB.SetItems(LoadDataBlob<CatSessionData>("CatSessionData"));
			ExpansionAreaDB.SetItems(LoadDataBlob<ExpansionAreaData>("ExpansionAreaData"));
			MiscConfigDB.SetItems(LoadDataBlob<MiscConfigData>("MiscConfigData"));
			CatUpgradeItemDB.SetItems(LoadDataBlob<CatUpgradeItemData>("CatUpgradeItemData"));
			// The blob key "AnalyticData" differs from the type name; the key is what the manifest
			// and resource path must match.
			TrackedEventDB.SetItems(LoadDataBlob<TrackedEventData>("AnalyticData"));
			GoalItemsDB.SetItems(LoadDataBlob<GoalItemData>("GoalItemData"));
			GoalHelpItemsDB.SetItems(LoadDataBlob<GoalHelpData>("GoalHelpItemData"));
			GoalCreationItemsDB.SetItems(LoadDataBlob<GoalCreationItemData>("GoalCreationItemData"));
			VIPCustomerDB.SetItems(LoadDataBlob<VIPCustomerData>("VIPCustomerData"));
			PersonalityAnimationsDB.SetItems(LoadDataBlob<PersonalityAnimationsData>("PersonalityAnimationsData"));
			PlayerLevelUpRewardsDB.SetItems(LoadDataBlob<PlayerLevelUpRewardsData>("PlayerLevelUpRewardsData"));
			NewGameFurnitureDB.SetItems(LoadDataBlob<NewGameFurnitureData>("NewGameFurniture"));
			MinigameSettingsDB.SetItems(LoadDataBlob<MinigameSettings>("MinigameSettings"));
			InGameEventDB.SetItems(LoadDataBlob<IGEventData>("InGameEventData"));
			ShelfItemDataDB.SetItems(LoadDataBlob<ShelfItemData>("ShelfItemData"));
			UniqueCustomerDB.SetItems(LoadDataBlob<UniqueCustomerData>("UniqueCustomerData"));
			UniqueCustomerOccupationDB.SetItems(LoadDataBlob<OccupationData>("UniqueOccupations"));
			CompartmentMinigameDataDB.SetItems(LoadDataBlob<CompartmentMGData>("CompartmentMGData"));
			NewsDB.SetItems(LoadDataBlob<NewsData>("NewsData"));
			SnapshotGoalDataDB.SetItems(LoadDataBlob<SnapshotGoalData>("SnapshotGoalData"));
			// The ethnicity colour weight tables are owned by EthnicitiesToColorsManager; this
			// class only fills them, using the CustomerData/EthnicityData paths from the static
			// map.
			EthnicitiesToColorsManager.EyeColorWeightsDB.SetItems(LoadDataBlob<EthnicitiesToEyeColorWeightsData>("EthnicitiesToEyeColorWeights"));
			EthnicitiesToColorsManager.HairColorWeightsDB.SetItems(LoadDataBlob<EthnicitiesToHairColorWeightsData>("EthnicitiesToHairColorWeights"));
			EthnicitiesToColorsManager.SkinColorWeightsDB.SetItems(LoadDataBlob<EthnicitiesToSkinColorWeightsData>("EthnicitiesToSkinColorWeights"));
			
			// Must precede LoadCustomerNameData, which relies on the "<set>-<language>" keys this
			// adds to find the per-language resource folders.
			BuildCustomerNamePaths();
			LoadCustomerNameData();
		}

		void BuildCustomerNamePaths()
		{
			// Each name is both a folder name and, lowercased, the file suffix.
			// "ChineseSimplified" with "AmericanBoyNames" gives key
			// "AmericanBoyNames-chinesesimplified" and path
			// "CustomerData/CustomerNames/ChineseSimplified/AmericanBoyNames-chinesesimplified".
			// That is 21 languages times 10 sets, or 210 entries.
			var languages = new List<string> { "English", "French", "Spanish", "Portuguese", "Italian", "German", "ChineseSimplified", "ChineseTraditional", "Dutch", "Japanese", "Korean", "Vietnamese", "Russian", "Swedish", "Danish", "Finnish", "Norwegian", "Turkish", "Greek", "Indonesian", "Thai" };
			var nameSets = new List<string> { "AmericanBoyNames", "AmericanGirlNames", "ChineseBoyNames", "ChineseGirlNames", "IndianBoyNames", "IndianGirlNames", "EthiopianBoyNames", "EthiopianGirlNames", "NorwegianBoyNames", "NorwegianGirlNames" };
			
			foreach (var language in languages)
			{
				var languageLower = language.ToLower();
				var suffix = $"-{languageLower}";	// We're not able to check actual existance of localisation, so just presume every language has localised names
				
				foreach (var nameSet in nameSets)
				{
					// The static map survives repeated LoadDataBlobs calls, and Dictionary.Add
					// throws on a duplicate key, so existing entries are skipped.
					if (!DATA_RESOURCES_PATH.ContainsKey(nameSet + suffix))
					{
						var path = $"CustomerData/CustomerNames/{language}/{nameSet}{suffix}";
						DATA_RESOURCES_PATH.Add(nameSet + suffix, path);
					}
				}
			}
		}

		/// <summary>
		/// Loads file+suffix and, if that yields null (failed DLC file) or an empty list (failed
		/// resource), loads the "-english" version instead. For a language with no map entry, the
		/// lookup falls to Data/&lt;set&gt;-&lt;lang&gt;, fails to an empty list, and English is
		/// used.
		/// </summary>
		IList<CustomerNameData> AttemptToLoadCustomerNameData(string file, string suffix)
		{
			var englishAppendixId = "-english";
			var loadedFile = LoadDataBlob<CustomerNameData>(file + suffix);
			if (loadedFile == null || !loadedFile.Any())
			{
				var englishFile = LoadDataBlob<CustomerNameData>(file + englishAppendixId);
				return englishFile;
			}
			return loadedFile;
		}

		void LoadCustomerNameData()
		{
			// The lowercased language name must match a lowercased entry in BuildCustomerNamePaths
			// for the map to supply a folder; German becomes "-german".
			var currentLanguage = _localizationManager.Language;
			var currentLanguageString = currentLanguage.ToString().ToLower();
			currentLanguageString = "-" + currentLanguageString;
			
			CustomerNameManager.AmericanBoyNamesDB.SetItems(AttemptToLoadCustomerNameData("AmericanBoyNames", currentLanguageString));
			CustomerNameManager.AmericanGirlNamesDB.SetItems(AttemptToLoadCustomerNameData("AmericanGirlNames", currentLanguageString));
			CustomerNameManager.ChineseBoyNamesDB.SetItems(AttemptToLoadCustomerNameData("ChineseBoyNames", currentLanguageString));
			CustomerNameManager.ChineseGirlNamesDB.SetItems(AttemptToLoadCustomerNameData("ChineseGirlNames", currentLanguageString));
			CustomerNameManager.EthiopianBoyNamesDB.SetItems(AttemptToLoadCustomerNameData("EthiopianBoyNames", currentLanguageString));
			CustomerNameManager.EthiopianGirlNamesDB.SetItems(AttemptToLoadCustomerNameData("EthiopianGirlNames", currentLanguageString));
			CustomerNameManager.IndianBoyNamesDB.SetItems(AttemptToLoadCustomerNameData("IndianBoyNames", currentLanguageString));
			CustomerNameManager.IndianGirlNamesDB.SetItems(AttemptToLoadCustomerNameData("IndianGirlNames", currentLanguageString));
			CustomerNameManager.NorwegianBoyNamesDB.SetItems(AttemptToLoadCustomerNameData("NorwegianBoyNames", currentLanguageString));
			CustomerNameManager.NorwegianGirlNamesDB.SetItems(AttemptToLoadCustomerNameData("NorwegianGirlNames", currentLanguageString));
		}

		/// <summary>
		/// Overwrites any existing file at the path. LoadRawFromFile appends ".json", so assetName
		/// must already end in ".json" for the saved file to be read back. Any write exception is
		/// logged and turns into false.
		/// </summary>
		public bool SaveDLCToFile(string assetName, string fileContents)
		{
			string path = IoPath.Combine(Application.persistentDataPath, assetName);
			try
			{
				System.IO.File.WriteAllText(path, fileContents);
				return true;
			}
			catch (Exception e)
			{
				Debug.LogFormat("Error writing to file: {0}", assetName);
				Debug.LogFormat("{0}", e.Message);
				Debug.LogFormat("{0}", e.StackTrace);
				return false;
			}
		}

		bool ManifestContains(string blobName)
		{
			// Exact, case-sensitive match of the blob name against each manifest entry's file
			// value.
			return DLCManifestItems.Items.Select(i => i.file).Contains(blobName); 
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so the manifest is not read when DownloadDLC is off. The
		/// DLC branch uses the bare blob name as the file name, so downloaded files sit flat in the
		/// persistent path while resource paths go through the map; "PartsData" loads
		/// Data/CustomerData/PartsData from resources.
		/// </summary>
		IList<T> LoadDataBlob<T>(string blobName)
		{
			IList<T> dataBlob = null;
			if (_globalSettings.DownloadDLC && ManifestContains(blobName))
			{
				dataBlob = LoadDataBlobFromFile<T>(blobName);
			}
			else
			{
				var fetchPath = DATA_RESOURCES_PATH.ContainsKey(blobName) ? DATA_RESOURCES_PATH[blobName] : blobName;
				dataBlob = LoadDataBlobFromResources<T>(fetchPath);
			}
			return dataBlob;
		}

		/// <summary>
		/// Returns null on any failure, unlike LoadDataBlobFromResources, which returns an empty
		/// list; LoadDLCManifest and AttemptToLoadCustomerNameData rely on this null.
		/// </summary>
		IList<T> LoadDataBlobFromFile<T>(string blobName)
		{
			var fileContents = LoadAndDecryptRawFromFile(blobName);
			if (fileContents == null)	// Editor should log out error
			{
				return null;
			}

			try
			{
				IList<T> dataBlob = Runaway.Extensions.JsonHelper.FromJson<T>(fileContents);

				Debug.LogFormat("{0} loaded from persistent data path.", blobName);
				return dataBlob;

			}
			catch (Exception e)
			{
				Debug.LogFormat("Error loading {0} data blob:", blobName);
				Debug.LogFormat("{0}", e.Message);
				Debug.LogFormat("{0}", e.StackTrace);

				return null;
			} 
		}

		/// <summary>
		/// A missing asset makes the as-cast give null, so reading .text throws; the catch logs it
		/// and returns an empty list, so callers never get null from here.
		/// </summary>
		static IList<T> LoadDataBlobFromResources<T>(string blobName)
        {
            try
            {
				TextAsset dataAsset = Resources.Load(IoPath.Combine("Data", blobName)) as TextAsset;
                IList<T> dataBlob = Runaway.Extensions.JsonHelper.FromJson<T>(dataAsset.text);
                Debug.LogFormat("{0} loaded from resources", blobName);
                return dataBlob;
            }
            catch (Exception e)
            {
                Debug.LogFormat("Error loading {0} data blob:", blobName);
                Debug.LogFormat("{0}", e.Message);
                Debug.LogFormat("{0}", e.StackTrace);
                return new List<T>();
            }
        }

		/// <summary>
		/// Loads the contents of the file at the specified asset location, before decrypting and returning the output.
		/// </summary>
		/// <param name="assetName">Asset filename.</param>
		public string LoadAndDecryptRawFromFile(string assetName)
		{
			// Returns null for a missing file, which has already been logged in LoadRawFromFile.
			string encryptedJson = LoadRawFromFile(assetName);

			// Editor should've thrown a log so don't need another
			if (encryptedJson == null)
			{
				return null;
			} 

			try
			{
				// Decryption errors are caught and reported as null, so a corrupt download is
				// handled the same as a missing one.
				string json = _encryptionManager.Decrypt(encryptedJson);
				return json;
			}
			catch (Exception e)
			{
				Debug.LogFormat("Error decrypting file contents: {0}", assetName);
				Debug.LogFormat("{0}", e.Message);
				Debug.LogFormat("{0}", e.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Loads the contents of the file at the specified asset location.
		/// </summary>
		/// <param name="assetName">Asset filename.</param>
		public string LoadRawFromFile(string assetName)
		{
			// The existence check turns a missing file into one log line and a null result; read
			// errors past that point are caught and also give null.
			string path = IoPath.Combine(Application.persistentDataPath, assetName) + ".json";
			if (!System.IO.File.Exists(path))
			{
				Debug.LogFormat("File does not exist at {0}", path);
				return null;
			}
			try
			{
				return System.IO.File.ReadAllText(path);
			}
			catch (Exception e)
			{
				Debug.LogFormat("Error loading {0} from file:", path);
				Debug.LogFormat("{0}", e.Message);
				Debug.LogFormat("{0}", e.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Always reads Data/LocalizationData/&lt;Language&gt; from resources, plus English as the
		/// fallback, which loads twice when the current language is English. A missing table gives
		/// an empty dictionary, while a duplicate key makes Add throw, uncaught.
		/// </summary>
		public void LoadLocalStrings()
		{
			var languageString = _localizationManager.Language.ToString();
			var fallbackLanguageString = SystemLanguage.English.ToString();

			var languageStrings = LoadDataBlobFromResources<LocalizationStringData>($"LocalizationData/{languageString}");
			var fallbackLanguageStrings = LoadDataBlobFromResources<LocalizationStringData>($"LocalizationData/{fallbackLanguageString}");
			// A fresh dictionary replaces the old one, so calling again after a language change
			// rebuilds the table rather than adding to it.
			LocalisedStrings = new Dictionary<string, string>();

			foreach(LocalizationStringData stringData in languageStrings)
			{
				LocalisedStrings.Add(stringData.Key, stringData.String);
			}
			
			LocalisedStringsFallback = new Dictionary<string, string>();
			
			foreach(LocalizationStringData stringData in fallbackLanguageStrings)
			{
				LocalisedStringsFallback.Add(stringData.Key, stringData.String);
			}
		}

		/// <summary>
		/// Replaces a string table with its downloaded version only when DownloadDLC is set, the
		/// manifest lists the bare language name (e.g. "French", read from French.json) and the
		/// file loads. Otherwise the resource table from LoadLocalStrings stays. Keys found only in
		/// the resource version are lost on replacement.
		/// </summary>
		public void LoadDLCStringsIfExistsInManifest()
		{
			var languageString = _localizationManager.Language.ToString();
			if (_globalSettings.DownloadDLC && ManifestContains(languageString))
			{
				var languageStrings = LoadDataBlobFromFile<LocalizationStringData>(languageString);
				if (languageStrings != null)
				{
					LocalisedStrings = new Dictionary<string, string>();
					foreach(LocalizationStringData stringData in languageStrings)
					{
						LocalisedStrings.Add(stringData.Key, stringData.String);
					}
				}
			}

			// The English fallback is checked on its own, so either table can come from DLC
			// without the other.
			var fallbackLanguageString = SystemLanguage.English.ToString();
			if (_globalSettings.DownloadDLC && ManifestContains(fallbackLanguageString))
			{
				var fallbackLanguageStrings = LoadDataBlobFromFile<LocalizationStringData>(fallbackLanguageString);
				if (fallbackLanguageStrings != null)
				{
					LocalisedStringsFallback = new Dictionary<string, string>();
					foreach(LocalizationStringData stringData in fallbackLanguageStrings)
					{
						LocalisedStringsFallback.Add(stringData.Key, stringData.String);
					}
				}
			}
		}
	}
}
