/*
 * Modal dialogue data for the rate prompt, whose title and body keys are chosen by the dialogue
 * stage. It always allows denying and uses the RatePrompt modal type.
 */
using CatCafe.Enums;

namespace CatCafe.UI.RatePrompt
{
    public class RatePromptDialogBase : ModalDialogueBase
    {
        public RatePromptDialogStage Stage;
        /// <summary>
        /// Stage and the text fields are set after the base's parameterless constructor has run, so
        /// these values replace any it set.
        /// </summary>
        public RatePromptDialogBase(RatePromptDialogStage stage, OnDialogueDismissedHandler handler)
        {
            Stage = stage;
            SetFieldsForStage(stage);
            CanDeny = true;
            ModalType = ModalDialogueType.RatePrompt;
            OnDialogueDismissed = handler;
        }

        private void SetFieldsForStage(RatePromptDialogStage stage)
        {
            if (stage == RatePromptDialogStage.Start)
            {
                Title = "RATE_PROMPT_INITIAL_TITLE";
                Description = "RATE_PROMPT_INITIAL_BODY";
                // Description2 is cleared in every stage.
                Description2 = string.Empty;
            }
            else if (stage == RatePromptDialogStage.Like)
            {
                Title = "RATE_PROMPT_LIKE_TITLE";
                Description = "RATE_PROMPT_LIKE_BODY";
                Description2 = string.Empty;
            }
            else
            {
                // Any stage other than Start or Like gets the dislike texts.
                Title = "RATE_PROMPT_DISLIKE_TITLE";
                Description = "RATE_PROMPT_DISLIKE_BODY";
                Description2 = string.Empty;
            }
        }
    }
}
