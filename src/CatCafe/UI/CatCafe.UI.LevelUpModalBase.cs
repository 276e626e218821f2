/*
 * Modal dialogue data for a level-up: a level label, a description and three reward slots, each a
 * sprite paired with text. The first constructor puts the cash, the earned item and the unlocked
 * extra type into slots 1 to 3. The second only forwards a title and description to the base, with
 * an empty final string.
 */
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.UI
{
    public class LevelUpModalBase : ModalDialogueBase
    {
        public string Level;
        public string Description;
        public Sprite RewardSprite1;
        public string RewardDescription1;
        public Sprite RewardSprite2;
        public string RewardDescription2;
        public Sprite RewardSprite3;
        public string RewardDescription3;

        /// <summary>
        /// Passes false and a 0.2 second duration to the base. It then sets ModalType and
        /// OnDialogueDismissed again from the same arguments.
        /// </summary>
        public LevelUpModalBase(string level, string description, Sprite cashSprite, string cashAmountAndDescription,
            Sprite itemEarnedSprite, string itemEarnedName, Sprite extraTypeUnlocked, string extraTypeName,
            ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed)
            : base(false, modalType, onDialogueDismissed, 0.2f)
        {
            Level = level;
            Description = description;
            RewardSprite1 = cashSprite;
            RewardDescription1 = cashAmountAndDescription;
            RewardSprite2 = itemEarnedSprite;
            RewardDescription2 = itemEarnedName;
            RewardSprite3 = extraTypeUnlocked;
            RewardDescription3 = extraTypeName;

            ModalType = modalType;
            OnDialogueDismissed = onDialogueDismissed;
        }

        /// <summary>
        /// Leaves the level, the description and every reward field at their default null.
        /// </summary>
        public LevelUpModalBase(string title, string description, bool canDeny, ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed)
            :base(title, description, canDeny, modalType, onDialogueDismissed, 0.2f, string.Empty)
        {

        }
    }
}
