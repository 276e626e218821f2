/*
 * Plain data for a modal dialogue: its texts, whether it can be denied, its type, its animation
 * duration and the handler for dismissal. Each constructor fills a different subset of these
 * fields.
 */
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.UI
{
    public class ModalDialogueBase
    {
        public string Title;

        public string Description;

        public string Description2;

        public bool CanDeny;

        public ModalDialogueType ModalType;

        public float AnimationDuration;

        public OnDialogueDismissedHandler OnDialogueDismissed;

        public ModalDialogueBase() { }

        /// <summary>
        /// Title and both descriptions are left null here.
        /// </summary>
        public ModalDialogueBase(bool canDeny, ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed, float animationDuration = 0.2f)
        {
            this.CanDeny = canDeny;
            this.ModalType = modalType;
            this.OnDialogueDismissed = onDialogueDismissed;
            this.AnimationDuration = animationDuration;
        }

        /// <summary>
        /// Description2 defaults to an empty string rather than null, unlike the texts in the other
        /// constructors.
        /// </summary>
        public ModalDialogueBase(string title, string description, bool canDeny, ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed, float animationDuration = 0.2f, string description2 = "")
        {
            this.Title = title;
            this.Description = description;
            this.Description2 = description2;
            this.CanDeny = canDeny;
            this.ModalType = modalType;
            this.OnDialogueDismissed = onDialogueDismissed;
            this.AnimationDuration = animationDuration;

            // A null handler is only logged. It is still stored, so the dismissal code receives
            // null.
            if (onDialogueDismissed == null)
            { 
                Debug.Log("Lost the handler in ModalDialogueBase");
            }
        }

        /// <summary>
        /// AnimationDuration stays 0 here instead of the 0.2 default, and all texts stay null.
        /// </summary>
        public ModalDialogueBase(ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed)
        {
            this.ModalType = modalType;
            this.OnDialogueDismissed = onDialogueDismissed;
        }
    }
}
