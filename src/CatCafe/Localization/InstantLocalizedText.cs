/*
 * Unity component that, on Start, sets its GameObject's text to the localized string for Key. It
 * uses a UI Text when present and otherwise a TextMesh. Before writing the string, it applies
 * per-language settings once: it may disable best fit on wrapping UI text, and it swaps in a
 * language-specific font when the manager has one. Zenject injects the localization manager.
 */
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.Localization
{
    public class InstantLocalizedText : MonoBehaviour
    {
        [Inject]
        private LocalizationManager _localizationManager;

        public bool    ForceSingleLineForJPCH;
        public string     Key;
        /// <summary>
        /// Guards UpdateLanguageSettings so the settings apply once. Only the UI Text path sets it.
        /// </summary>
        private bool         languageSettingsProcessed = false;


        private void Start() {
            LocalizeLabel();
        }

        private void UpdateLanguageSettings() {
            if (_localizationManager == null || languageSettingsProcessed) return;

            Text uiText = GetComponent<Text>();

            if (uiText != null) {
                // Best fit is turned off only when the flag is unset, the text wraps horizontally
                // and the manager asks for it. Vertical overflow then lets the unshrunk text
                // extend past its box.
                if (!ForceSingleLineForJPCH && uiText.horizontalOverflow == HorizontalWrapMode.Wrap && _localizationManager.GetShouldDisableBestFit()) {
                    uiText.resizeTextForBestFit = false;
                    uiText.verticalOverflow = VerticalWrapMode.Overflow;
                }

                // check for a special font and apply it here if we have one
                if (_localizationManager.HasSpecialFontForLanguage(_localizationManager.Language, uiText.font.fontNames[0])) {
                    string newFontName = _localizationManager.GetSpecialFontForLanguage(_localizationManager.Language, uiText.font.fontNames[0]);
                    // The lookup key is the current font's first name. Arial is loaded as Unity's
                    // built-in font, and any other name from a Resources folder.
                    uiText.font = newFontName == "Arial" ? Resources.GetBuiltinResource<Font>("Arial.ttf") : Resources.Load<Font>(newFontName);
                }
                languageSettingsProcessed = true;
            } else {
                TextMesh meshText = GetComponent<TextMesh>();

                // check for a special font and apply it here if we have one
                if (_localizationManager.HasSpecialFontForLanguage(_localizationManager.Language, meshText.font.fontNames[0])) {
                    string newFontName = _localizationManager.GetSpecialFontForLanguage(_localizationManager.Language, meshText.font.fontNames[0]);
                    meshText.font = newFontName == "Arial" ? Resources.GetBuiltinResource<Font>("Arial.ttf") : Resources.Load<Font>(newFontName);

                    // The renderer's material is set to the new font's material so the TextMesh
                    // draws with it, and any shadow copy gets the same font.
                    MeshRenderer meshRenderer = meshText.GetComponentInChildren<MeshRenderer>();
                    meshRenderer.material = meshText.font.material;

                    ShadowedTextMesh shadow = GetComponent<ShadowedTextMesh>();
                    if (shadow != null) shadow.SetShadowFont(meshText.font);
                }
            }
        }


        private void LocalizeLabel() {
            UpdateLanguageSettings();

            Text uiText = GetComponent<Text>();
            if (uiText != null) {
                uiText.text = _localizationManager.GetString(Key);
            } else {
                TextMesh meshText = GetComponent<TextMesh>();
                meshText.text = _localizationManager.GetString(Key);
            }
        }
    }
}
