/*
 * Answers device and platform questions for other managers: screen shape, safe area, build and
 * editor checks, and the active language, which GlobalSettings may override.
 * GetCurrentLanguageCode maps that language to a short code.
 */
using CatCafe.Injection;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
	using UnityEngine.SceneManagement;

	public class DeviceManager
	{
		#region Dependency Injection
		[Inject]
		GlobalSettings _globalSettings;

		/// <summary>
		/// Cache where -1 means not yet checked, 1 means true and 0 means false; the getter only
		/// ever stores 0, so IsiPhoneX returns false.
		/// </summary>
		int isiPhoneX = -1;
		public bool IsiPhoneX
		{
			get
			{
				if (isiPhoneX == -1)
				{
					isiPhoneX = 0;
				}
				return (isiPhoneX == 1);
			}
		}

		public Rect ScreenSafeArea
		{
			get
			{
				// Logs the safe area on every read.
				Debug.Log(Screen.safeArea);
				return Screen.safeArea;
			}
		}

		#endregion

		public bool IsiOS()
		{
			// Reports iOS only when GlobalSettings simulates an iOS build, and false otherwise.
			if (_globalSettings.SimulateIOSBuild)
			{
				return  true;
			}
			
			return false;
		}

		public bool IsInEditor()
		{
			// Always reports false.
			return false;
		}

		public SystemLanguage GetCurrentLanguage()
		{
			// The settings override takes priority over the device's system language.
			if (_globalSettings.OverrideLanguage)
			{
				return _globalSettings.Language;
			}
			return Application.systemLanguage;
		}

		public string GetCurrentLanguageCode()
		{
			var currentLanguage = GetCurrentLanguage();
			// Languages not listed keep this "EN" default, while SystemLanguage.Unknown maps to
			// lowercase "en"; for example, French gives "fr".
			var code = "EN";
			switch (currentLanguage)
			{
				case SystemLanguage.Afrikaans:
					code = "af";
					break;
				case SystemLanguage.Arabic:
					code = "ar";
					break;
				case SystemLanguage.Basque:
					code = "eu";
					break;
				case SystemLanguage.Belarusian:
					code = "by";
					break;
				case SystemLanguage.Bulgarian:
					code = "bg";
					break;
				case SystemLanguage.Catalan:
					code = "ca";
					break;
				case SystemLanguage.Chinese:
					code = "zh";
					break;
				case SystemLanguage.Czech:
					code = "cs";
					break;
				case SystemLanguage.Danish:
					code = "da";
					break;
				case SystemLanguage.Dutch:
					code = "nl";
					break;
				case SystemLanguage.English:
					code = "en";
					break;
				case SystemLanguage.Estonian:
					code = "et";
					break;
				case SystemLanguage.Faroese:
					code = "fo";
					break;
				case SystemLanguage.Finnish:
					code = "fi";
					break;
				case SystemLanguage.French:
					code = "fr";
					break;
				case SystemLanguage.German:
					code = "de";
					break;
				case SystemLanguage.Greek:
					code = "el";
					break;
				case SystemLanguage.Hebrew:
					code = "iw";
					break;
				case SystemLanguage.Hungarian:
					code = "hu";
					break;
				case SystemLanguage.Icelandic:
					code = "is";
					break;
				case SystemLanguage.Indonesian:
					code = "in";
					break;
				case SystemLanguage.Italian:
					code = "it";
					break;
				case SystemLanguage.Japanese:
					code = "ja";
					break;
				case SystemLanguage.Korean:
					code = "ko";
					break;
				case SystemLanguage.Latvian:
					code = "lv";
					break;
				case SystemLanguage.Lithuanian:
					code = "lt";
					break;
				case SystemLanguage.Norwegian:
					code = "no";
					break;
				case SystemLanguage.Polish:
					code = "pl";
					break;
				case SystemLanguage.Portuguese:
					code = "pt";
					break;
				case SystemLanguage.Romanian:
					code = "ro";
					break;
				case SystemLanguage.Russian:
					code = "ru";
					break;
				case SystemLanguage.SerboCroatian:
					code = "sh";
					break;
				case SystemLanguage.Slovak:
					code = "sk";
					break;
				case SystemLanguage.Slovenian:
					code = "sl";
					break;
				case SystemLanguage.Spanish:
					code = "es";
					break;
				case SystemLanguage.Swedish:
					code = "sv";
					break;
				case SystemLanguage.Thai:
					code = "th";
					break;
				case SystemLanguage.Turkish:
					code = "tr";
					break;
				case SystemLanguage.Ukrainian:
					code = "uk";
					break;
				case SystemLanguage.Unknown:
					code = "en";
					break;
				case SystemLanguage.Vietnamese:
					code = "vi";
					break;
				default:
					break;
			}

			return code;
		}

		public string GetVersion()
		{
			return Application.version;
		}

		public bool IsTallScreen
		{
			get
			{
				// Camera aspect is width over height, so a portrait 1080 by 1920 screen gives
				// 0.5625 and is not tall, while 1125 by 2436 gives about 0.46 and is.
				return Camera.main.aspect < 0.5f;
			}
		}
}
}
