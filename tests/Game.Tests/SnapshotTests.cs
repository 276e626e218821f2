using System.IO;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.SnapshotSharing;
using CatCafe.UI;
using CatCafe.UI.ModalDialogue;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Snapshot mode and a photo, on a game that has not yet asked for storage access (a class of its own: the
    /// answer stays for the rest of a game).
    /// </summary>
    public class SnapshotTests : IClassFixture<Cafe>
    {
        const string SnapshotButton = "tap SideButtonsCanvas/SideButtonsPanel/SnapshotModeButtonRoot/Button";
        readonly Cafe cafe;

        public SnapshotTests(Cafe cafe)
        {
            this.cafe = cafe;
        }

        [Fact]
        public void SnapshotModeAsksForStorageAccessThenTakesAPhotoAndOffersToShareIt()
        {
            // The camera button shows from level 3.
            cafe.Get<InventoryManager>().ModifyCurrency(Currency.XP, 50);
            for (int i = 0; i < 30; i++)
            {
                cafe.Run("frames 10");
                cafe.Get<ModalDialogueManager>().CloseModalDialogue(false);
            }
            cafe.Errors.Clear();
            SnapshotModeManager snapshots = cafe.Get<SnapshotModeManager>();
            ModalDialogueContainer dialogs = cafe.Get<ModalDialogueContainer>();

            // The player refuses storage access (the test answers the system's prompt): no snapshot mode; a dialog says why
            // and its button opens the game's page in the system settings, and the game goes on saving.
            NoodlePermissionGranter.UserAllows = false;
            try
            {
                cafe.Run(SnapshotButton, "frames 30");
            }
            finally
            {
                NoodlePermissionGranter.UserAllows = true;
            }
            Assert.False(snapshots.SnapshotModeIsActive);
            Assert.True(dialogs.ModalNotificationDialoguePanel.gameObject.activeSelf);
            Assert.Equal(cafe.Get<LocalizationManager>().GetString("PERMISSION_DENIED_TITLE"), dialogs.ModalNotificationDialoguePanel.transform.Find("Title").GetComponent<Text>().text);
            cafe.Run("tap Canvas/ModalDialogueContainer/ModalNotificationDialoguePanel/DismissButton", "frames 30");
            Assert.False(dialogs.ModalNotificationDialoguePanel.gameObject.activeSelf);
            Assert.True(cafe.Get<PersistenceManager>().DataValid);

            // Asked again, the player allows it: the frame shows, at the size its button picks.
            SnapshotWidget widget = cafe.Get<SnapshotWidget>();
            Assert.False(widget.gameObject.activeInHierarchy);
            cafe.Run(SnapshotButton, "frames 30");
            Assert.True(snapshots.SnapshotModeIsActive);
            Assert.True(widget.gameObject.activeInHierarchy);
            cafe.Run("tap SideButtonsCanvas/SideButtonsPanel/SmallCameraButtonRoot/Button", "frames 10");
            Assert.Equal(widget.SmallDimensions, widget.RootRect.sizeDelta);

            string photo = Path.Combine(Application.persistentDataPath, "MyCatCafe_.png");
            Assert.False(File.Exists(photo));
            cafe.Run("tap SnapshotCanvas/ResizableCanvas/SnapshotWidget/ShutterButton", "frames 30");

            Assert.True(File.Exists(photo));
            Assert.True(dialogs.SnapshotShareDialogue.gameObject.activeSelf);
            Assert.NotNull(dialogs.SnapshotShareDialogue.transform.Find("Container/Photo/PhotoImage").GetComponent<Image>().sprite);
            Assert.True(widget.transform.Find("Corners").gameObject.activeSelf);
            // A tap outside the dialog, on the layer that blocks what is behind it, closes it.
            cafe.Run("tap InputBlockerPanel/Panel", "frames 30");
            Assert.False(dialogs.SnapshotShareDialogue.gameObject.activeSelf);
            Assert.Empty(cafe.Errors);
        }
    }
}
