/*
 * Tooltip that shows either a cat's personality, taken from its first trait, or its current level,
 * chosen by the LevelTooltip flag. Each ShowTooltip refreshes the text from Cat, applies the brown
 * text colour, and then hands off to the base positioning and scale effect. LevelTooltip clears
 * itself after one level display, so a caller must set it again before each level tooltip. With no
 * Cat set, the text from the previous show stays.
 */
using CatCafe.Data;
using CatCafe.Localization;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI.ToolTip
{
    public class PersonalityTooltip : Tooltip
    {
        private Text _titleText;
        private Text _descriptionText;

        // Localization
        private LocalizedText _localizedDescription;
        /// <summary>
        /// Used to set the text when showing specifically on a cat and not the compendium
        /// </summary>
        public CatItemData Cat;

        /// <summary>
        /// One-shot switch to level mode, reset inside UpdateWithCat after it has been used once.
        /// </summary>
        public bool LevelTooltip = false;

        void Awake()
        {
            Transform content = transform.SearchForNamedChild<Transform>("Content");

            _titleText = content.SearchForNamedChild<Text>("Title");
            _descriptionText = content.SearchForNamedChild<Text>("Description");
            _localizedDescription = _descriptionText.GetComponent<LocalizedText>();
        }

        public override void ShowTooltip(Vector2 position)
        {
            // Content and colour are set before the base call starts the grow-in effect, so the
            // tooltip appears already filled.
            UpdateWithCat();

            SetTextColour();

            base.ShowTooltip(position);
        }

        private void SetTextColour()
        {
            var title = _titleText;
            var color = ColourReference.GetColour(ColourEnum.BrownColourText);
            _descriptionText.color = color;
            title.color = color;
        }

        public void UpdateWithCat()
        {
            if (Cat == null)
            {
                return;
            }

            if (!LevelTooltip)
            {
                var personalityWord = _localizationManager.GetString("PERSONALITY");
                // Only the first trait is used, so the cat data must have at least one trait.
                var personalityLocalizationKey = _resourceManager.GetLocalizationKeyFromCatTrait(Cat.Traits[0]);
                var personality = _localizationManager.GetString(personalityLocalizationKey);
                // The title joins the localized "PERSONALITY" word and the trait's localized name
                // with " : " between them.
                _titleText.text = personalityWord + " : " + personality;
                _localizedDescription.SetKeyAndUpdate("PERSONALITY_DESCRIPTION");
            }
            else
            {
                // The level comes from the world's cat for this item ID, not from the item data,
                // so that cat must exist in the world.
                var cat = _worldManager.GetCatForItemID(Cat.ID);
                var level = cat.Level.ToString();
                var levelWord = _localizationManager.GetString("LEVEL");
                _titleText.text = levelWord + " " + level;
                _localizedDescription.SetKeyAndUpdate("LEVEL_DESCRIPTION");
                // Cleared here so the next show falls back to the personality view unless the flag
                // is set again.
                LevelTooltip = false;
            }
        }
    }
}
