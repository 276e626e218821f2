using System;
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
    /// J1 snapshot mode and a photo, on a game that has not yet asked for storage access (a class of its own: the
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
        public void SnapshotModeWaitsForStorageAccessThenTakesAPhotoAndOffersToShareIt()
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

            // The device refuses storage access (the permission plugin's stand-in): no snapshot mode, a dialog says why.
            cafe.Run(SnapshotButton, "frames 30");
            Assert.False(snapshots.SnapshotModeIsActive);
            Assert.True(dialogs.ModalNotificationDialoguePanel.gameObject.activeSelf);
            Assert.Equal(cafe.Get<LocalizationManager>().GetString("PERMISSION_DENIED_TITLE"), dialogs.ModalNotificationDialoguePanel.transform.Find("Title").GetComponent<Text>().text);
            cafe.Get<ModalDialogueManager>().CloseModalDialogue(false);
            cafe.Run("frames 30");

            // Asked again, the player allows it (the test answers the system's prompt).
            Action<bool> system = NoodlePermissionGranter.PermissionRequestCallback;
            NoodlePermissionGranter.PermissionRequestCallback = granted => system(true);
            try
            {
                cafe.Run(SnapshotButton, "frames 30");
            }
            finally
            {
                NoodlePermissionGranter.PermissionRequestCallback = system;
            }
            Assert.True(snapshots.SnapshotModeIsActive);
            SnapshotWidget widget = cafe.Get<SnapshotWidget>();
            Assert.True(widget.gameObject.activeInHierarchy);

            string photo = Path.Combine(Application.persistentDataPath, "MyCatCafe_.png");
            Assert.False(File.Exists(photo));
            widget.SnapshotTaken();     // the shutter
            cafe.Run("frames 30");

            Assert.True(File.Exists(photo));
            Assert.True(dialogs.SnapshotShareDialogue.gameObject.activeSelf);
            Assert.NotNull(dialogs.SnapshotShareDialogue.transform.Find("Container/Photo/PhotoImage").GetComponent<Image>().sprite);
            Assert.True(widget.transform.Find("Corners").gameObject.activeSelf);
            Assert.Empty(cafe.Errors);
        }
    }
}
