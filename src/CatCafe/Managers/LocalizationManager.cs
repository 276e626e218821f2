/*
 * Looks up translated strings by key and picks replacement font names for some languages. Strings
 * come from the DataManager's current-language table, with its fallback table behind it. Any <key>
 * tokens in a found string are themselves looked up and spliced in, recursively through GetString.
 * The font table is built once at injection and maps three UI font names to other font names per
 * language. Callers check it with HasSpecialFontForLanguage before reading it.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class LocalizationManager
    {
        public delegate void LocalizedStringsLoadedHandler();

        public const SystemLanguage FallbackLanguage = SystemLanguage.English;

        public LocalizedStringsLoadedHandler OnLocalizedStringsLoaded;

        [Inject] DeviceManager _deviceManager;
        DataManager            _dataManager;

        /// <summary>
        /// Read from the DeviceManager on every access rather than cached.
        /// </summary>
        public SystemLanguage Language
        {
            get { return _deviceManager.GetCurrentLanguage(); }
        }

        public Dictionary<SystemLanguage, Dictionary<string, string>> _FontsForLanguage { get; private set; }
        private Font _activeFont;

        [Inject]
        void Initialize
        (
            DataManager dataManager
        )
        {
            _dataManager = dataManager;

            OnLocalizedStringsLoaded += OnLocalizedStringsLoadedHandler;

            _FontsForLanguage = new Dictionary<SystemLanguage, Dictionary<string, string>>();

            Dictionary <string, string> fontNames = new Dictionary<string, string>();

            fontNames.Add("Mission Script", "Fonts/KFhimaji");
            fontNames.Add("Bebas Kai", "Fonts/Makinas-Scrap-5");
            fontNames.Add("Arial Rounded MT Bold", "Fonts/Boku2-Bold");

            _FontsForLanguage.Add(SystemLanguage.Japanese, fontNames);

            // One dictionary instance is shared by all seven languages below, so a change to it
            // applies to each of them.
            Dictionary<string, string> fontAlternativeList = new Dictionary<string, string>();

            fontAlternativeList.Add("Mission Script", "Arial");
            fontAlternativeList.Add("Bebas Kai", "Arial");
            fontAlternativeList.Add("Arial Rounded MT Bold", "Arial");

            _FontsForLanguage.Add(SystemLanguage.Russian, fontAlternativeList);
            _FontsForLanguage.Add(SystemLanguage.ChineseSimplified, fontAlternativeList);
            _FontsForLanguage.Add(SystemLanguage.ChineseTraditional, fontAlternativeList);
            _FontsForLanguage.Add(SystemLanguage.Korean, fontAlternativeList);
            _FontsForLanguage.Add(SystemLanguage.Vietnamese, fontAlternativeList);
            _FontsForLanguage.Add(SystemLanguage.Turkish, fontAlternativeList);
            _FontsForLanguage.Add(SystemLanguage.Thai, fontAlternativeList);
        }

        public void OnLocalizedStringsLoadedHandler()
        {

        }

        public bool HasSpecialFontForLanguage(SystemLanguage language, string fontName)
        {
            // Both levels must match, so a language with a table but without this font name gives
            // false.
            return _FontsForLanguage.ContainsKey(language) && _FontsForLanguage[language].ContainsKey(fontName);
        }

        public string GetSpecialFontForLanguage(SystemLanguage language, string fontName)
        {
            // Expects both keys to be present, as HasSpecialFontForLanguage confirms; the
            // dictionary indexers throw KeyNotFoundException otherwise.
            Dictionary<string, string> fontNames = _FontsForLanguage[language];

            return fontNames?[fontName] ?? fontName;
        }

        public string GetString(string key)
        {
            // A key missing from the current table logs a warning and tries the fallback table. If
            // it is missing from both, the text "Key not found: " followed by the key is returned.
            if (_dataManager.LocalisedStrings.ContainsKey(key))
            {
                string stringToProcess = _dataManager.LocalisedStrings[key];
                return ProcessAnySubstrings(stringToProcess);
            }
            else
            {
                // Fallback
                Debug.LogWarningFormat("Key: {0} not found for System Language {1}. Falling back to language: {2}", key, Language.ToString(), FallbackLanguage.ToString());

                return _dataManager.LocalisedStringsFallback.ContainsKey(key)
                    ? ProcessAnySubstrings(_dataManager.LocalisedStringsFallback[key])
                    : string.Format("Key not found: {0}", key);
            }
        }

        public string ProcessAnySubstrings(string translatedString)
        {
            string _toReturn = translatedString;
            string _cleanString = _toReturn;

            List<string> _subStringsToProcess = new List<string>();
            // Collects at most five <...> tokens, removing each from a working copy so the next
            // search finds the following one. For "Hi <NAME>, <DAY>", '<' is at 3 and '>' at 8, so
            // the token "<NAME>" (length 6) is taken. The copy becomes "Hi , <DAY>", and "<DAY>"
            // is taken next.
            for (int index = 0; _cleanString.IndexOf('<') != -1 && _cleanString.IndexOf('>') != -1 && index < 5; index++)
            {
                int openBracketPosition = _cleanString.IndexOf('<');
                // Uses the first '>' after the first '<'.
                int closeBracketPosition = _cleanString.IndexOf('>', openBracketPosition);
                // Reached when every '>' left sits before the first '<'.
                if (closeBracketPosition == -1)
                {
                    break;
                }
                int substringLength     = closeBracketPosition - openBracketPosition + 1;

                _subStringsToProcess.Add(_cleanString.Substring(openBracketPosition, substringLength));

                _cleanString = _cleanString.Remove(openBracketPosition, substringLength);
            }

            for (int index = 0; index < _subStringsToProcess.Count; index++)
            {
                // Each token's inner text is resolved through GetString, so nested tokens expand
                // in turn. Replace swaps every occurrence of the token in the original string.
                _toReturn = _toReturn.Replace(_subStringsToProcess[index], GetString(_subStringsToProcess[index].Substring(1, _subStringsToProcess[index].Length - 2)));
            }

            return _toReturn;
        }

        /*
         * Simple check to see if a key exists in the current localised language dictionary
         */
        public bool DoesKeyExisit(string key)
        {
            // Checks only the current-language table, not the fallback.
            if(key == null)
            {
                Debug.LogWarning("Null key passed to localisation manager!");
                return false;
            }

            return _dataManager.LocalisedStrings.ContainsKey(key);
        }

        public bool GetShouldDisableBestFit()
        {
            // True for Japanese and the three Chinese values.
            return Language == SystemLanguage.Japanese    ||
                   Language == SystemLanguage.Chinese     ||
                   Language == SystemLanguage.ChineseSimplified   ||
                   Language == SystemLanguage.ChineseTraditional 
                   ;
        }
    }
}
