/*
 * Two modal dialogue data types. One carries a saved snapshot's location and camera size, with its
 * modal type fixed to SnapshotShare. The other carries the currency of a purchase dialogue beside
 * the base title, description and dismissal handler.
 */
using CatCafe.Enums;

namespace CatCafe.UI.ModalDialogue
{
    public class SnapshotShareBase : ModalDialogueBase
    {
        public SnapshotCameraSize CameraSize;
        public string SnapshotSaveLocation;
        
        /// <summary>
        /// Uses the base's parameterless constructor, so the deny option, dismissal handler and
        /// duration keep whatever that constructor sets.
        /// </summary>
        public SnapshotShareBase(string snapshotSaveLocation, SnapshotCameraSize cameraSize)
        {
            ModalType = ModalDialogueType.SnapshotShare;
            SnapshotSaveLocation = snapshotSaveLocation;
            CameraSize = cameraSize;
        }
    }
    
    public class PurchaseMoreCurrencyBase : ModalDialogueBase
    {
        public Currency Currency;
        
        public PurchaseMoreCurrencyBase(string title, string description, bool canDeny, ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed, Currency dialogueCurrency)
            : base(title, description, canDeny, modalType, onDialogueDismissed, 0.2f, string.Empty)
        {
            Currency = dialogueCurrency;
        }
    }
}
