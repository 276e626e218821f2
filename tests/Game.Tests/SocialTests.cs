/*
 * Checks sharing and social rewards through the UI of one shared Cafe fixture. The constructor,
 * run before each test, raises the player to at least level 4 with 130 XP, then clears the screen.
 * Helpers enter snapshot mode and shoot a photo, open one item of the to-do shelf, and adopt four
 * cats for the rate prompt. Most tests record a currency first and compare it after the action, so
 * a reward is checked as a difference rather than as an absolute balance. Tests that change
 * inventory flags or cat levels restore them in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.SnapshotSharing;
using CatCafe.UI;
using CatCafe.UI.ModalDialogue;
using CatCafe.UI.Shelf;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.UI;
using UPlatform;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Social and sharing: sharing a snapshot, the cross-promotion shelf's visit reward, the newsletter, a
    /// mailbox gift, the rate-the-game prompt. (Snapshot mode: SnapshotTests.)
    /// </summary>
    public class SocialTests : IClassFixture<Cafe>
    {
        /// <summary>
        /// Both constants include the tap verb, so they are passed to Run as whole commands.
        /// </summary>
        const string SnapshotButton = "tap SideButtonsCanvas/SideButtonsPanel/SnapshotModeButtonRoot/Button";
        const string LevelUpButton = "tap Canvas/CatInfoContainer/Window/InfoBG/Mask/Container/Content/LevelUpSection/LevelUpButton";
        readonly Cafe cafe;
        readonly InventoryManager inventory;
        readonly ModalDialogueContainer dialogs;

        public SocialTests(Cafe cafe)
        {
            this.cafe = cafe;
            inventory = cafe.Get<InventoryManager>();
            dialogs = cafe.Get<ModalDialogueContainer>();
            // The XP is added only below level 4, because the constructor runs again before each
            // test and would otherwise keep adding XP.
            if (inventory.GetPlayerLevel() < 4)
            {
                inventory.ModifyCurrency(Currency.XP, 130);
            }
            cafe.ClearScreen();
        }

        /// <summary>
        /// Reads the Text on the panel's Title child; dialog checks compare it with a localized
        /// string.
        /// </summary>
        string Title(ModalDialoguePanel panel)
        {
            return panel.transform.Find("Title").GetComponent<Text>().text;
        }

        /// <summary>Snapshot mode and the shutter (the player allows storage access when asked).</summary>
        void TakePhoto()
        {
            // Tapping the snapshot button toggles the mode, as the Twitter test shows by tapping
            // it again to leave, so it is tapped only when the mode is off.
            if (!cafe.Get<SnapshotModeManager>().SnapshotModeIsActive)
            {
                cafe.Run(SnapshotButton, "frames 30");
            }
            cafe.Run("tap SnapshotCanvas/ResizableCanvas/SnapshotWidget/ShutterButton", "frames 30");
            // Every caller relies on the share dialog being open after the shutter.
            Assert.True(dialogs.SnapshotShareDialogue.gameObject.activeSelf);
        }

        ShelfGame OpenShelfItem(ShelfItemType type)
        {
            // The shelf is reached through the to-do screen, which is opened only when the goal
            // controller is not already showing.
            if (!cafe.Get<GoalController>().IsShowing)
            {
                cafe.Run("tap Canvas/ToDoButton", "frames 60");
            }
            // The true argument includes inactive children; Single throws unless exactly one item
            // has the type.
            ShelfGame item = cafe.Get<Shelf>().GetComponentsInChildren<ShelfGame>(true).Single(g => g.ShelfItemType == type);
            // Cafe.PathOf turns the found item into the path the tap command needs.
            cafe.Run("tap " + Cafe.PathOf(item), "frames 30");
            return item;
        }

        [Fact]
        public void SharingAPhotoToTwitterWithoutAnAccountFailsAndPaysNoIncentive()
        {
            TakePhoto();
            SnapshotModeManager snapshots = cafe.Get<SnapshotModeManager>();
            // The sharing incentive must be active before sharing, so that its staying active
            // after the failure means a lot.
            Assert.True(snapshots.IsSharingIncentiveActive());
            long sc = inventory.GetCurrency(Currency.SC);
            SnapshotShareDialogue share = dialogs.SnapshotShareDialogue;
            const string buttons = "tap Canvas/ModalDialogueContainer/SnapshotShareDialogue/Container/ButtonGroup/";

            // Save to device, the system share sheet and Facebook hand the photo on (or only log) and keep the dialog.
            List<string> said = new List<string>();
            // Every message is collected whatever its log type, because the device, share-sheet
            // and Facebook buttons only show their effect through the log.
            Application.LogCallback log = (message, stack, type) => said.Add(message);
            Application.logMessageReceived += log;
            try
            {
                cafe.Run(buttons + "DeviceButton", buttons + "MoreButton", buttons + "FacebookButton", "frames 10");
            }
            finally
            {
                // The handler is removed even if Run throws, so it does not keep collecting
                // messages in later tests.
                Application.logMessageReceived -= log;
            }
            Assert.Contains("SavedSnapshotExists: True", said);
            // The share-sheet message must carry the PNG type and a path under persistentDataPath,
            // where the photo was saved.
            Assert.Contains(said, m => m.StartsWith("NativeShare: image/png " + Application.persistentDataPath));
            Assert.Contains("FB SHARE", said);
            // None of these three buttons may close the share dialog.
            Assert.True(share.gameObject.activeSelf);

            cafe.Run(buttons + "TwitterButton", "frames 30");     // no Twitter account on this device

            // The failed share closes the share dialog and opens a notification with the failure
            // title instead.
            Assert.False(share.gameObject.activeSelf);
            Assert.True(dialogs.ModalNotificationDialoguePanel.gameObject.activeSelf);
            Assert.Equal(cafe.Get<LocalizationManager>().GetString("SNAPSHOT_SHARE_FAILURE_TITLE"), Title(dialogs.ModalNotificationDialoguePanel));
            // The SC balance is unchanged and the incentive is still available, so a later
            // successful share can still earn it.
            Assert.Equal(sc, inventory.GetCurrency(Currency.SC));
            Assert.True(snapshots.IsSharingIncentiveActive());
            // After dismissing, the snapshot button is tapped again, which toggles the mode off.
            cafe.Run("tap Canvas/ModalDialogueContainer/ModalNotificationDialoguePanel/DismissButton", "frames 30", SnapshotButton, "frames 10");
            Assert.False(snapshots.SnapshotModeIsActive);
            cafe.NoErrors();
        }

        [Fact]
        public void VisitingASocialPageFromTheShelfPaysItsRewardOnceAndOpensThePage()
        {
            Shelf shelf = cafe.Get<Shelf>();
            cafe.Run("tap Canvas/ToDoButton", "frames 60");
            // Without the true argument only active items are found, so this counts the social
            // pages that are shown now.
            ShelfGame[] social = shelf.GetComponentsInChildren<ShelfGame>().Where(g => g.ShelfItemType == ShelfItemType.Facebook || g.ShelfItemType == ShelfItemType.Twitter).ToArray();
            // Assert.Single fails if both social pages or neither are shown, and otherwise returns
            // the one shown.
            ShelfItemType type = Assert.Single(social).ShelfItemType;     // one social page at a time
            // The item's data row supplies the URL that the play button must open.
            ShelfItemData data = cafe.Get<DataManager>().ShelfItemDataDB.Items.Single(i => i.ShelfItemType == type);
            long hc = inventory.GetCurrency(Currency.HC);
            // The list is cleared so that the exact one-element comparison below holds.
            Application.OpenedUrls.Clear();

            OpenShelfItem(type);
            cafe.Run("tap Canvas/GamePortalPrefab/PlayButton/Button", "frames 30");

            // A first visit pays 5 HC, opens the URL, records the type as visited, and shows a
            // notification.
            Assert.Equal(hc + 5, inventory.GetCurrency(Currency.HC));
            Assert.Equal(new[] { data.URL }, Application.OpenedUrls);
            Assert.Contains(type, inventory.GetVisitedShelfItems());
            Assert.True(dialogs.ModalNotificationDialoguePanel.gameObject.activeSelf);
            // After the visit, exactly one active social page is shown again, and the next line
            // requires it to be the other type.
            ShelfGame next = Assert.Single(shelf.GetComponentsInChildren<ShelfGame>(), g => g.ShelfItemType == ShelfItemType.Facebook || g.ShelfItemType == ShelfItemType.Twitter);
            Assert.NotEqual(type, next.ShelfItemType);      // the visited page gives way to the other
            cafe.NoErrors();
        }

        [Fact]
        public void AGameOnTheShelfOpensItsStorePageAndPaysNothing()
        {
            // The Flutter row is a game item; it gives the URL to compare, and its play button
            // must pay nothing.
            ShelfItemData data = cafe.Get<DataManager>().ShelfItemDataDB.Items.Single(i => i.ShelfItemType == ShelfItemType.Flutter);
            long hc = inventory.GetCurrency(Currency.HC);
            Application.OpenedUrls.Clear();

            OpenShelfItem(ShelfItemType.Flutter);
            Assert.True(cafe.Get<GamePortal>().gameObject.activeSelf);
            cafe.Run("tap Canvas/GamePortalPrefab/PlayButton/Button", "frames 30");

            Assert.Equal(new[] { data.URL }, Application.OpenedUrls);
            Assert.Equal(hc, inventory.GetCurrency(Currency.HC));
            // Unlike a social visit, no dialog of any type is shown or queued, and the portal
            // closes.
            Assert.False(cafe.Get<ModalDialogueController>().ContainsOrIsShowingDialogueOfType<ModalDialogueBase>());
            Assert.False(cafe.Get<GamePortal>().gameObject.activeSelf);
            cafe.NoErrors();
        }

        [Fact]
        public void SubscribingToTheNewsletterThanksThePlayerAndPaysTenHC()
        {
            long hc = inventory.GetCurrency(Currency.HC);
            OpenShelfItem(ShelfItemType.Email);
            cafe.Run("tap Canvas/GamePortalPrefab/PlayButton/Button", "frames 30");
            // The newsletter item's play button opens the e-mail dialog instead of a page.
            EmailInputDialogue email = cafe.Get<EmailInputDialogue>();
            Assert.True(email.gameObject.activeSelf);

            cafe.Run("type Canvas/EmailInputDialogue/Container/InputField player@example.com", "tap Canvas/EmailInputDialogue/Container/SubmitButton");
            // The reply takes an unknown number of frames, so Until waits for the notification
            // rather than a fixed frame count.
            cafe.Until(() => dialogs.ModalNotificationDialoguePanel.gameObject.activeSelf);
            Assert.Equal(cafe.Get<LocalizationManager>().GetString("SHOP_THANKS_TITLE"), Title(dialogs.ModalNotificationDialoguePanel));
            // The newsletter counts as a visited shelf item once the thanks are shown.
            Assert.Contains(ShelfItemType.Email, inventory.GetVisitedShelfItems());

            // The 10 HC are checked only after the notification is closed with true and 30 frames
            // pass, and the e-mail dialog must be closed by then.
            cafe.Get<ModalDialogueManager>().CloseModalDialogue(true);
            cafe.Run("frames 30");
            Assert.Equal(hc + 10, inventory.GetCurrency(Currency.HC));
            Assert.False(email.gameObject.activeSelf);
            cafe.NoErrors();
        }

        [Fact]
        public void AnAddressTheServerRefusesShowsAnErrorAndPaysNothing()
        {
            long hc = inventory.GetCurrency(Currency.HC);
            EmailInputDialogue email = cafe.Get<EmailInputDialogue>();
            // Show(null) opens the dialog directly, without the shelf.
            email.Show(null);
            cafe.Run("frames 10");

            // The text has no @, and the test expects the server to refuse it and an error dialog
            // to show.
            cafe.Run("type Canvas/EmailInputDialogue/Container/InputField not an address", "tap Canvas/EmailInputDialogue/Container/SubmitButton");
            cafe.Until(() => dialogs.ModalNotificationDialoguePanel.gameObject.activeSelf);

            Assert.Equal(cafe.Get<LocalizationManager>().GetString("SHOP_ERROR_TITLE"), Title(dialogs.ModalNotificationDialoguePanel));
            cafe.Get<ModalDialogueManager>().CloseModalDialogue(true);
            cafe.Run("frames 30");
            // A refused address pays nothing.
            Assert.Equal(hc, inventory.GetCurrency(Currency.HC));
            Assert.True(email.gameObject.activeSelf);       // still there to correct the address
            // The dialog stays open after the error, so the test closes it itself to leave a clean
            // screen for the next test.
            email.Close();
            cafe.Run("frames 30");
            cafe.NoErrors();
        }

        [Fact]
        public void AMailboxGiftArrivesWithTheMailCheckAndIsGivenOnce()
        {
            long hc = inventory.GetCurrency(Currency.HC);
            // Puts a mail carrying 25 HC on the test server through the host's command.
            cafe.Run("server mail HC 25 A gift from the café");

            cafe.Run("frames 900");     // the game checks its mail every 30 seconds
            // The gift must add exactly 25 to the balance read before the mail was sent.
            cafe.Until(() => inventory.GetCurrency(Currency.HC) == hc + 25);
            cafe.Until(() => dialogs.ModalNotificationDialoguePanel.gameObject.activeSelf);
            // The mail title is compared as a literal, not through the localization manager.
            Assert.Equal("You've got mail!", Title(dialogs.ModalNotificationDialoguePanel));
            cafe.Get<ModalDialogueManager>().CloseModalDialogue(true);

            cafe.Run("frames 1000");        // the next check finds it read
            // A real-time pause, besides the frames, before the last frames; the balance must
            // still be hc + 25, so the second check did not give the gift again.
            System.Threading.Thread.Sleep(200);
            cafe.Run("frames 10");
            Assert.Equal(hc + 25, inventory.GetCurrency(Currency.HC));
            cafe.NoErrors();
        }

        [Fact]
        public void AMailWithAnUnknownItemIsShownGivesNothingAndIsMarkedRead()
        {
            // Adds a mail straight through the server with an item ID that the game does not know;
            // the arguments are passed as they stand.
            Host.Program.Server.AddMail(null, "A gift from an old version", "GIFT_FROM_NOWHERE", (int)MailTypes.Admin, 3);

            cafe.Run("frames 900");
            cafe.Until(() => dialogs.ModalNotificationDialoguePanel.gameObject.activeSelf);
            Assert.Equal("You've got mail!", Title(dialogs.ModalNotificationDialoguePanel));
            cafe.Get<ModalDialogueManager>().CloseModalDialogue(true);
            cafe.Run("frames 10");

            // Cafe.Await turns the callback into a return value; an empty list means that showing
            // the mail marked it as read.
            MailboxData unread = Cafe.Await<MailboxData>(done => cafe.Get<PlatformServer<WorldInstance, CatCafePublicData>>().CheckMailbox(d => done(d)));
            Assert.Empty(unread.mailItems);
            // An unknown item must not leave the save data invalid.
            Assert.True(cafe.Get<PersistenceManager>().DataValid);
            cafe.NoErrors();
        }

        /// <summary>Adopts cats from their detail card until four are adopted; the fourth brings the rate prompt.</summary>
        void AdoptFourCats()
        {
            // ToList fixes the list of level-0 cats before the loop, because each adoption raises
            // a cat's level while the loop is still running.
            CatManager cats = cafe.Get<CatManager>();
            foreach (CatInstance cat in cafe.Get<WorldManager>().GetAllCats().Where(c => c.Level == 0).ToList())
            {
                // Stops as soon as four cats are adopted, counting any adopted before the helper
                // ran.
                if (cats.GetAllAdoptedCats().Count >= 4)
                {
                    break;
                }
                cafe.Get<MenuManager>().OpenCatDetail(cat);
                // Levelling a level-0 cat up from its detail card is what adopts it.
                cafe.Run("frames 30", LevelUpButton, "frames 30");
                // The cat card is deselected, and 30 frames pass before the next cat.
                cafe.Get<MenuManager>().DeselectAllButtons();
                cafe.Run("frames 30");
            }
            // Fails if there were too few level-0 cats to reach four adoptions.
            Assert.Equal(4, cats.GetAllAdoptedCats().Count);
        }

        /// <summary>Closes other dialogs until the rate prompt (of that panel) shows, or none is left.</summary>
        bool RatePromptShows(ModalDialoguePanel panel)
        {
            // Up to 30 rounds of 10 frames, 300 frames in all; other dialogs that come first, such
            // as level-up or reward notices, are closed with false until the wanted panel shows.
            for (int i = 0; i < 30 && !panel.gameObject.activeSelf; i++)
            {
                cafe.Run("frames 10");
                if (!panel.gameObject.activeSelf && cafe.Get<ModalDialogueController>().ContainsOrIsShowingDialogueOfType<ModalDialogueBase>())
                {
                    // Only a dialog of another kind is closed here, because the wanted panel is
                    // checked first.
                    cafe.Get<ModalDialogueManager>().CloseModalDialogue(false);
                }
            }
            return panel.gameObject.activeSelf;
        }

        [Fact]
        public void TheFourthAdoptedCatBringsTheRatePromptAndALikeOpensTheStore()
        {
            // The prompt must not have been accepted yet, or it would never show.
            Assert.False(inventory.HasAcceptedRatePrompt());
            AdoptFourCats();
            // The fourth adoption must bring the first stage of the prompt.
            Assert.True(RatePromptShows(dialogs.RatePromptDialoguePanel));
            Application.OpenedUrls.Clear();

            cafe.Get<ModalDialogueManager>().CloseModalDialogue(true);      // yes, I like it
            // Answering yes to the first stage must lead to the second stage.
            Assert.True(RatePromptShows(dialogs.RatePromptDialoguePanelStage2));
            cafe.Get<ModalDialogueManager>().CloseModalDialogue(true);      // rate it
            cafe.Run("frames 30");

            Assert.True(inventory.HasAcceptedRatePrompt());
            // Accepting the second stage opens one store URL built from Application.identifier and
            // marks the prompt as accepted.
            Assert.Equal(new[] { "http://market.android.com/details?id=" + Application.identifier }, Application.OpenedUrls);
            cafe.NoErrors();
        }

        [Fact]
        public void TheRatePromptComesOncePerMilestoneAndNeverOnceAccepted()
        {
            // Four cats count as adopted for this test only.
            CatInstance[] four = cafe.Get<WorldManager>().GetAllCats().Take(4).ToArray();
            // The levels are recorded so that the finally block can undo the temporary adoption.
            int[] levels = four.Select(c => c.Level).ToArray();
            InventoryInstance saved = cafe.Get<WorldManager>().GetInventory();
            // The prompt flags are stored on the inventory and restored in finally.
            bool accepted = saved.RatePromptAccepted;
            int progress = saved.LastRatePromptProgress;
            try
            {
                foreach (CatInstance cat in four)
                {
                    // Math.Max keeps levels already above zero and turns level 0 into 1, so each
                    // of the four counts as adopted.
                    cat.Level = Math.Max(1, cat.Level);
                }
                Assert.Equal(4, cafe.Get<CatManager>().GetAllAdoptedCats().Count);
                saved.RatePromptAccepted = false;
                saved.LastRatePromptProgress = 4;       // already asked at four cats
                // CheckToShowRatePrompt is called directly, and the buttons are deselected, so no
                // adoption flow is needed.
                cafe.Get<RatePromptManager>().CheckToShowRatePrompt();
                cafe.Get<MenuManager>().DeselectAllButtons();
                Assert.False(RatePromptShows(dialogs.RatePromptDialoguePanel));

                saved.RatePromptAccepted = true;
                // Accepted with the progress reset to zero: the accepted flag alone must keep the
                // prompt away.
                saved.LastRatePromptProgress = 0;
                cafe.Get<RatePromptManager>().CheckToShowRatePrompt();
                cafe.Get<MenuManager>().DeselectAllButtons();
                Assert.False(RatePromptShows(dialogs.RatePromptDialoguePanel));

                saved.RatePromptAccepted = false;       // neither: asked
                cafe.Get<RatePromptManager>().CheckToShowRatePrompt();
                cafe.Get<MenuManager>().DeselectAllButtons();
                Assert.True(RatePromptShows(dialogs.RatePromptDialoguePanel));
                cafe.Get<ModalDialogueManager>().CloseModalDialogue(false);     // no: the FAQ is offered
                // Declining the first stage also leads to a second stage.
                Assert.True(RatePromptShows(dialogs.RatePromptDialoguePanelStage2));
                cafe.Get<ModalDialogueManager>().CloseModalDialogue(false);
                cafe.Run("frames 30");
                // Declining at both stages leaves the prompt not accepted.
                Assert.False(saved.RatePromptAccepted);
            }
            finally
            {
                // The flags and cat levels are restored even when an assertion fails, so later
                // tests in the shared fixture see the real inventory.
                saved.RatePromptAccepted = accepted;
                saved.LastRatePromptProgress = progress;
                for (int i = 0; i < four.Length; i++)
                {
                    four[i].Level = levels[i];
                }
            }
            cafe.NoErrors();
        }
    }
}
