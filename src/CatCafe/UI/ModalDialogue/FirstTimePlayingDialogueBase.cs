/*
 * Modal dialogue data that adds top and bottom description strings. Title, description, deny flag,
 * type and handler pass to the base, which keeps its 0.2 default duration and empty Description2.
 */
using CatCafe.Enums;

namespace CatCafe.UI.ModalDialogue
{
    public class FirstTimePlayingDialogueBase : ModalDialogueBase
    {
        public string TopDescription;
        public string BottomDescription;

        public FirstTimePlayingDialogueBase(string title, string description, bool canDeny, ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed, string topDescription, string bottomDescription) : 
            base(title, description, canDeny, modalType, onDialogueDismissed)
        {
            TopDescription = topDescription;
            BottomDescription = bottomDescription;
        }
    }
}
