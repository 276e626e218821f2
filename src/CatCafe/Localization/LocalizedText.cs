/*
 * Sets the text of a Unity UI Text, or otherwise a TextMesh, on the same GameObject to the
 * localized string for Key, and adjusts font and overflow settings for the current language. The
 * LocalizationManager comes from Zenject injection or from SetupManagers. Start applies the
 * language settings, then does one of three things: fills the label at once, waits for the
 * manager's strings-loaded event, or, for dynamic labels, waits for UpdateLabel or
 * SetKeyAndUpdate. OnDestroy removes the event subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using CatCafe.Managers;
using Zenject;
using CatCafe.Localization;

namespace CatCafe.Localization
{
    public class LocalizedText : MonoBehaviour
    {
        private LocalizationManager _localizationManager;
        public string Key;
        public bool InstantLocalize;
        public bool IsDynamic;

        public bool ForceSingleLineForJPCH;
        private bool languageSettingsProcessed = false;

        [Inject]
        private void Initialize(LocalizationManager localizationManager)
        {
            _localizationManager = localizationManager;
        }

        private void Start()
        {
            UpdateLanguageSettings();
            // Dynamic labels skip both the immediate localization and the event subscription, so
            // their text changes only through UpdateLabel or SetKeyAndUpdate.
            if (IsDynamic) { return; }
            if (InstantLocalize)
            {
                LocalizeLabel();
            }
            else if (_localizationManager != null)
            {
                // Used when strings may not be loaded yet. With no manager at this point, the
                // label is left untouched.
                _localizationManager.OnLocalizedStringsLoaded += HandleLocalizedStringsLoaded;
            }
        }
        
        /// <summary>
        /// Updates various font and overflow settings based on the current language.
        /// </summary>
        private void UpdateLanguageSettings()
        {
            // Returns early while no manager is set. The flag is set only on the Text branch, so a
            // TextMesh repeats the font check on every relabel.
            if (this._localizationManager == null || this.languageSettingsProcessed) { return; }

            Text textComp = gameObject.GetComponent<Text>();
            if (textComp != null)
            {
                // Best fit is turned off only for a horizontally wrapping label that is not forced
                // to a single line, and only when the manager asks for it. Vertical overflow then
                // lets wrapped lines run past the rect instead of being shrunk to fit.
                if (!this.ForceSingleLineForJPCH && textComp.horizontalOverflow == HorizontalWrapMode.Wrap && this._localizationManager.GetShouldDisableBestFit())
                {
                    textComp.resizeTextForBestFit = false;
                    textComp.verticalOverflow = VerticalWrapMode.Overflow;
                }
                
                // The replacement is looked up by the first entry of the current font's fontNames.
                // The name "Arial" maps to Unity's built-in font, and any other name is loaded
                // from Resources.
                if (_localizationManager.HasSpecialFontForLanguage(_localizationManager.Language, textComp.font.fontNames[0]))
                {
                    string fontnameToChangeTo = _localizationManager.GetSpecialFontForLanguage(_localizationManager.Language, textComp.font.fontNames[0]);
                    textComp.font = fontnameToChangeTo == "Arial" ? Resources.GetBuiltinResource<Font>("Arial.ttf") : Resources.Load<Font>(fontnameToChangeTo);
                }

                this.languageSettingsProcessed = true;
            }
            else
            {
                TextMesh textMeshComp = gameObject.GetComponent<TextMesh>();
                if (_localizationManager.HasSpecialFontForLanguage(_localizationManager.Language, textMeshComp.font.fontNames[0]))
                {
                    string fontnameToChangeTo = _localizationManager.GetSpecialFontForLanguage(_localizationManager.Language, textMeshComp.font.fontNames[0]);
                    textMeshComp.font = fontnameToChangeTo == "Arial" ? Resources.GetBuiltinResource<Font>("Arial.ttf") : Resources.Load<Font>(fontnameToChangeTo);
                    var renderer = textMeshComp.GetComponentInChildren<MeshRenderer>();
                    // A TextMesh draws with its MeshRenderer's material, so the material must
                    // follow the new font or the old font's texture stays in use.
                    renderer.material = textMeshComp.font.material;

                    // A shadow copy, if present, gets the same font so both layers match.
                    var shadowedText = gameObject.GetComponent<ShadowedTextMesh>();
                    if (shadowedText != null)
                    {
                        shadowedText.SetShadowFont(textMeshComp.font);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the manager for objects built outside the injection container. It does not
        /// subscribe to the loaded event.
        /// </summary>
        public void SetupManagers (LocalizationManager localizationManager)
        {
            _localizationManager = localizationManager;
        }

        private void LocalizeLabel()
        {
            // Repeated here so that a manager supplied after Start still gets its font and
            // overflow settings applied before the text is set.
            UpdateLanguageSettings();
            Text textComp = gameObject.GetComponent<Text>();
            if (textComp != null)
            {
                textComp.text = _localizationManager.GetString(Key);
            }
            else
            {
                TextMesh textMeshComp = gameObject.GetComponent<TextMesh>();
                textMeshComp.text = _localizationManager.GetString(Key);
            }
        }

        public void HandleLocalizedStringsLoaded()
        {
            LocalizeLabel();
        }

        public void UpdateLabel()
        {
            LocalizeLabel();
        }

        /// <summary>
        /// Key is replaced before the relabel, so the new key's string is fetched.
        /// </summary>
        public void SetKeyAndUpdate(string key)
        {
            this.Key = key;
            this.UpdateLabel();
        }

        public bool DoesKeyExisit (string key)
        {
            return _localizationManager.DoesKeyExisit(key);
        }

        public void OnDestroy()
        {
            if (_localizationManager != null)
            {
                // Unsubscribing keeps the manager from calling back into a destroyed component.
                _localizationManager.OnLocalizedStringsLoaded -= HandleLocalizedStringsLoaded;
            }
        }
    }
}
