/*
 * Modal dialogue data carrying a goal type, with no deny option and a 0.2 second animation passed
 * to the base. The second constructor leaves GoalType at its enum default and only forwards a
 * title and description.
 */
using CatCafe.Enums;
using CatCafe.Managers;

namespace CatCafe.UI.ModalDialogue
{
    public class ModalGoalHelpBase : ModalDialogueBase
    {
        public GoalType GoalType;

        public ModalGoalHelpBase(GoalType goalType, ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed)
            : base(false, modalType, onDialogueDismissed, 0.2f)
        {
            GoalType = goalType;
            ModalType = modalType;
            OnDialogueDismissed = onDialogueDismissed;
        }

        public ModalGoalHelpBase(string title, string description, bool canDeny, ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed)
            : base(title, description, canDeny, modalType, onDialogueDismissed, 0.2f, string.Empty)
        {

        }
    }
}
