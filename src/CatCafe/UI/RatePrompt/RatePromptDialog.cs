/*
 * Rate prompt panel that sets the standard modal fields and then shows one of three artworks
 * chosen by the prompt's current stage.
 */
using UnityEngine;
using UnityEngine.UI;
using CatCafe.UI.ModalDialogue;
using CatCafe.Managers;
using Zenject;
using Runaway;

namespace CatCafe.UI.RatePrompt
{
    public class RatePromptDialog : ModalDialoguePanel
    {
        private Image _image;

        [Inject]
        private ResourceManager _resourceManager = null;

        protected override void GetReferences()
        {
            // The base lookup runs first, so shared modal references are found before this panel's
            // image.
            base.GetReferences();
            _image = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(transform, "Container/Image");
        }

        private void SetImageForStage(Enums.RatePromptDialogStage stage)
        {
            // Start and any unlisted stage both show RatingArt1. Like shows RatingArt2 and Dislike
            // shows RatingArt3.
            switch (stage)
            {
                case Enums.RatePromptDialogStage.Start:
                    _resourceManager.GetRatePromptSpriteIntoImage("RatingArt1", _image);
                    break;
                case Enums.RatePromptDialogStage.Like:
                    _resourceManager.GetRatePromptSpriteIntoImage("RatingArt2", _image);
                    break;
                case Enums.RatePromptDialogStage.Dislike:
                    _resourceManager.GetRatePromptSpriteIntoImage("RatingArt3", _image);
                    break;
                default:
                    _resourceManager.GetRatePromptSpriteIntoImage("RatingArt1", _image);
                    break;
            }
        }

        public override void SetModalDialogueFields(ModalDialogueBase modalDialogue)
        {
            // Base fields are set first. The dialogue must be a RatePromptDialogBase, since any
            // other type casts to null and reading Stage then throws.
            base.SetModalDialogueFields(modalDialogue);
            var rateModal = modalDialogue as RatePromptDialogBase;
            SetImageForStage(rateModal.Stage);
        }
    }
}
