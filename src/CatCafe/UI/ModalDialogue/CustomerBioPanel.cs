/*
 * Fills a customer's bio dialog and reveals VIP paragraphs step by step. GetReferences, run by the
 * base panel at injection, gathers the optional paragraph Texts. SetModalDialogueFields writes
 * every field and shows only those paragraphs whose index is below the VIP's revealed count. Once
 * AnimateIn completes, the panel reports to ModalDialogueManager, which may then call
 * FadeInFields.
 */
using System.Collections;
using System.Collections.Generic;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.CustomerBio;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.ModalDialogue
{
    /// <summary>
    /// A customer's bio: name, ethnicity, age and occupation, and for a VIP up to four paragraphs,
    /// of which those already revealed are shown. Once it has animated in, listeners of
    /// OnCustomerBioPanelOpened may fade in newly unlocked paragraphs.
    /// </summary>
    public class CustomerBioPanel : ModalDialoguePanel
    {
        private const float ParagraphFadeDuration = 1f;

        private Text _nameText;
        private Text _ethnicityText;
        private Text _ageText;
        private Text _occupationText;
        private List<Text> _paragraphs = new List<Text>();

        private ModalDialogueManager _modalDialogueManager;

        public CustomerInstance CustomerInstance { get; private set; }

        [Inject]
        private void Initialise(ModalDialogueManager modalDialogueManager)
        {
            _modalDialogueManager = modalDialogueManager;
        }

        protected override void GetReferences()
        {
            base.GetReferences();
            _nameText = transform.SearchForNamedChild<Text>("Name");
            _ethnicityText = transform.SearchForNamedChild<Text>("Ethnicity");
            _ageText = transform.SearchForNamedChild<Text>("Age");
            _occupationText = transform.SearchForNamedChild<Text>("Occupation");

            // Only the VIP bio has paragraphs.
            _paragraphs.Clear();
            // Paragraph1 to Paragraph4 are optional, so a missing one is skipped and later
            // paragraphs move down an index.
            for (int i = 1; i <= 4; i++)
            {
                Text paragraph = transform.SearchForNamedChild<Text>("Paragraph" + i, false);
                if (paragraph != null)
                {
                    _paragraphs.Add(paragraph);
                }
            }
        }

        public override void SetModalDialogueFields(ModalDialogueBase modalDialogue)
        {
            base.SetModalDialogueFields(modalDialogue);
            CustomerBioBase bio = modalDialogue as CustomerBioBase;
            CustomerInstance = bio.CustomerInstance;

            SetText(_nameText, bio.Name);
            SetText(_ethnicityText, bio.Ethnicity);
            SetText(_ageText, bio.Age);
            SetText(_occupationText, bio.Occupation);

            VIPCustomerInstance vip = CustomerInstance as VIPCustomerInstance;
            // A non-VIP customer has nothing revealed. For example, with 2 revealed and 4
            // descriptions, paragraphs 0 and 1 show, while 2 and 3 stay hidden but keep their text
            // for FadeInFields.
            int revealed = vip != null ? vip.NoFieldsRevealed : 0;
            for (int i = 0; i < _paragraphs.Count; i++)
            {
                bool hasText = bio.VIPDescriptions != null && i < bio.VIPDescriptions.Length;
                SetText(_paragraphs[i], hasText ? bio.VIPDescriptions[i] : string.Empty);
                _paragraphs[i].gameObject.SetActive(hasText && i < revealed);
                // Stops a fade left over from an earlier showing, which could otherwise leave this
                // paragraph partly transparent.
                _paragraphs[i].DOKill();
                _paragraphs[i].SetAlpha(1f);
            }
        }

        public override IEnumerator AnimateIn()
        {
            yield return base.AnimateIn();
            // This runs only after the scale-in has finished, so any paragraph fades start on a
            // fully shown panel.
            _modalDialogueManager.OnCustomerBioPanelOpened(this);
        }

        /// <summary>
        /// Fades in every hidden paragraph up to and including lastIndex.
        /// </summary>
        public void FadeInFields(int lastIndex)
        {
            for (int i = 0; i <= lastIndex && i < _paragraphs.Count; i++)
            {
                Text paragraph = _paragraphs[i];
                // Skips paragraphs that are already showing and those left empty. For example,
                // lastIndex 3 with 2 revealed fades in indexes 2 and 3.
                if (!paragraph.gameObject.activeSelf && !string.IsNullOrEmpty(paragraph.text))
                {
                    paragraph.gameObject.SetActive(true);
                    paragraph.SetAlpha(0f);
                    paragraph.DOFade(1f, ParagraphFadeDuration);
                }
            }
        }
    }
}
