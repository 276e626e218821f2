/*
 * A modal dialogue panel that adds two localized description texts, top and bottom, to what
 * ModalDialoguePanel shows, and paints both dark brown.
 */
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.UI;
using CatCafe.Localization;
using Runaway.Extensions;
using Zenject;

namespace CatCafe.UI.ModalDialogue
{
    public class FirstTimePlayingDialogue : ModalDialoguePanel
    {
        private Text _topDescription;
        private Text _bottomDescription;

        private LocalizedText _localizedTopDescription;
        private LocalizedText _localizedBottomDescription;

        private void Start()
        {
            // Relies on GetReferences having filled both text fields before Start runs.
            SetColours();
        }

        private void SetColours()
        {
            var darkBrown = ColourReference.GetColour(ColourEnum.BrownColourText);
            _topDescription.color = _bottomDescription.color = darkBrown;
        }

        protected override void GetReferences()
        {
            base.GetReferences();
            // Paths are relative to this panel, under its "Container" child; each Text also
            // carries the LocalizedText used to set its content.
            _topDescription = transform.SearchForNamedChild<Text>("Container/TopDescription");
            _localizedTopDescription = _topDescription.GetComponent<LocalizedText>();
            _bottomDescription = transform.SearchForNamedChild<Text>("Container/BottomDescription");
            _localizedBottomDescription = _bottomDescription.GetComponent<LocalizedText>();
        }

        public override void SetModalDialogueFields(ModalDialogueBase modalDialogue)
        {
            base.SetModalDialogueFields(modalDialogue);
            // The dialogue must be a FirstTimePlayingDialogueBase: for any other type the as-cast
            // yields null, and reading TopDescription throws.
            _localizedTopDescription.SetKeyAndUpdate((modalDialogue as FirstTimePlayingDialogueBase).TopDescription);
            _localizedBottomDescription.SetKeyAndUpdate((modalDialogue as FirstTimePlayingDialogueBase).BottomDescription);
        }
    }
}
