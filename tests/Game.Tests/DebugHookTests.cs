/*
 * Drives the game's developer menu in a running development café and checks what each button
 * changes, reading the results through the game's managers, scene objects, transaction records and
 * log messages. DevelopmentCafe differs from Cafe only in passing true to the base constructor.
 * All tests in DebugHookTests share one DevelopmentCafe, so a test can find dialogs, flags or
 * scene changes left by an earlier one. The constructor dismisses dialogs and clears errors before
 * each test, and tests that change shared switches put them back. The Tap, ServeACustomer,
 * ReloadCafe and Settle helpers at the end carry out the repeated player steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe;
using CatCafe.AI;
using CatCafe.Behaviours;
using CatCafe.CustomerViewer;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Injection;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.AttentionBadge;
using CatCafe.UI.CustomScrollRect;
using CatCafe.UI.Minigame;
using Runaway.Extensions.Social;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UPlatform;
using Xunit;

namespace Game.Tests
{
    /// <summary>The running game of a development start (GAME_DEVELOPMENT_BUILD=1): the dev menu shows.</summary>
    public sealed class DevelopmentCafe : Cafe
    {
        public DevelopmentCafe() : base(true)
        {
        }
    }

    /// <summary>
    /// The dev menu's commands, the customer viewer, the GoalTests, HelpshiftTests, ItemGiftingTests, SharingTests and
    /// ShopTests hooks, the other dev buttons, the dev switches of GlobalSettings and the test doubles; in a development
    /// start, whose dev menu has a button for each command and test hook.
    /// </summary>
    public class DebugHookTests : IClassFixture<DevelopmentCafe>
    {
        /// <summary>
        /// Ends in a slash so a panel name can be appended directly, e.g. Dialogs +
        /// "RatePromptDialoguePanel".
        /// </summary>
        const string Dialogs = "Canvas/ModalDialogueContainer/";
        /// <summary>
        /// Tap prepends this, so "Tests/OpenFAQ" becomes "Canvas/DevMenuPanel/Menu/Tests/OpenFAQ".
        /// </summary>
        const string Menu = "Canvas/DevMenuPanel/Menu/";

        /// <summary>
        /// One fixture instance serves the whole class through IClassFixture, so game state carries
        /// from one test to the next.
        /// </summary>
        readonly Cafe cafe;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test.
        /// </summary>
        public DebugHookTests(DevelopmentCafe cafe)
        {
            this.cafe = cafe;
            // A dialog left open by an earlier test would sit over the menu and catch the taps.
            cafe.DismissDialogs();
            // Cleared here so that a test's closing Assert.Empty(cafe.Errors) sees only errors
            // raised during that test.
            cafe.Errors.Clear();
        }

        [Fact]
        public void DevCurrencyButtonsGiveWhatTheyNameAndTheHardCurrencyReachesTheBackend()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            List<TransactionInstance> given = new List<TransactionInstance>();
            InventoryManager.OnCurrencyModifiedHandler onModified = r => given.Add(r.TransactionInstance);
            // Read before any tap because the check below is relative: the backend balance must
            // rise by exactly 50.
            int backend = cafe.BackendHC();
            // Level and hearts needed are read before the taps because the expected XP and hearts
            // grants are computed from these values. At level 4, for example, the XP button must
            // give 40.
            long level = (long)inventory.GetPlayerLevel();
            long hearts = inventory.GetHeartsNeeded();
            inventory.OnCurrencyModified += onModified;
            // The try/finally removes the handler even if a tap's assertion throws, so later tests
            // do not keep adding to this list.
            try
            {
                Tap("GiveSCButton", "GiveHCButton", "GiveFCButton", "GiveXPButton", "GiveHearts");
            }
            finally
            {
                inventory.OnCurrencyModified -= onModified;
            }

            // Only the first transaction in each currency is compared, so later transactions in
            // the same currency do not affect the result. The expected order matches the currency
            // array: SC 50, HC 50, Tokens 100, XP level×10, Hearts.
            Assert.Equal(new long[] { 50, 50, 100, level * 10, hearts },
                new[] { Currency.SC, Currency.HC, Currency.Tokens, Currency.XP, Currency.Hearts }.Select(c => given.First(t => t.Currency == c).Delta));
            Assert.Equal(backend + 50, cafe.BackendHC());

            // The GiveItems button is checked against the last upgrade item in the database,
            // relative to the count owned before the tap.
            CatUpgradeItemData item = cafe.Get<DataManager>().CatUpgradeItemDB.Items.Last();
            long owned = inventory.GetCatUpgradeItemQuantityForID(item.ID);
            Tap("GiveItems");
            Assert.Equal(owned + 50, inventory.GetCatUpgradeItemQuantityForID(item.ID));
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void DevWorldButtonsGiveCatsAndFurnitureLevelCatsMoveTheClockAndGiveADelivery()
        {
            WorldManager world = cafe.Get<WorldManager>();
            DataManager data = cafe.Get<DataManager>();

            Tap("GiveAllCatsButton");
            // Only cats whose data status is Active must be unlocked. Cats with any other status
            // are not checked.
            Assert.All(data.CatsDB.Items.Where(c => c.IsActiveStatus == CatIsActiveStatus.Active), c => Assert.True(world.HasPlayerUnlockedCat(c.ID)));
            // Each cat's level is recorded before levelling so the next check can compare cat by
            // cat.
            Dictionary<CatInstance, int> levels = world.GetAllCats().ToDictionary(c => c, c => c.Level);
            Tap("LevelUpAllCats");
            // A cat at level 0 or level 10 keeps its level, and every other cat gains one. For
            // example, 3 becomes 4 and 10 stays 10.
            Assert.All(levels, l => Assert.Equal(l.Value == 0 || l.Value == 10 ? l.Value : l.Value + 1, l.Key.Level));
            Tap("GiveCatHearts");
            // At least 50 rather than exactly 50, because hearts already earned stay in the total.
            Assert.All(world.GetAllCats(), c => Assert.True(c.TotalHeartsEarned >= 50));

            FurnitureItemData furniture = data.FurnitureDB.Items.First();
            // The stored count is read first so that the check after the tap is relative.
            long stored = cafe.Get<InventoryManager>().GetFurnitureQuantityStoredForID(furniture.ID);
            Tap("GiveFurnitureButton");
            Assert.Equal(stored + 1, cafe.Get<InventoryManager>().GetFurnitureQuantityStoredForID(furniture.ID));

            DateTime before = cafe.Get<TimeManager>().GetTime();
            Tap("CheatTimeButton");
            // The upper bound of 2.1 hours leaves room for clock time that passes while the tap
            // runs.
            Assert.InRange(cafe.Get<TimeManager>().GetTime() - before, TimeSpan.FromHours(2), TimeSpan.FromHours(2.1));

            Tap("Free Delivery");
            Assert.Contains(world.GetAllFreeDeliveries(), d => d.DeliveryID == "FC01");
            // A few frames run before the error check so that anything the delivery raises is
            // counted.
            cafe.Run("frames 10");
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void DevVisitorButtonsQueueVIPsAndUniqueCustomersPlaceAnAdChestStopMinigamesAndToggleTheShareIncentive()
        {
            VIPManager vips = cafe.Get<VIPManager>();
            CustomerManager customers = cafe.Get<CustomerManager>();

            Tap("IntroduceVIPCustomer");
            // Later taps in this test choose which VIP is pending.
            Assert.True(vips.NextCustomerShouldBeVIP);
            string[] introductions = { "IntroduceCherry", "IntroduceSarah", "IntroduceRiley", "IntroduceJunSeo", "IntroduceJordan", "IntroduceSuzy" };
            // The buttons are tapped in the array's order, and the i-th must set VIP_00(i+1). For
            // example, IntroduceCherry at i = 0 expects VIP_001 and IntroduceSuzy at i = 5 expects
            // VIP_006. The fixed "VIP_00" prefix works only while i + 1 stays below 10.
            for (int i = 0; i < introductions.Length; i++)
            {
                Tap(introductions[i]);
                Assert.Equal("VIP_00" + (i + 1), vips.PendingVIP.ID);
            }

            Tap("IntroduceShelby");
            Assert.True(customers.ForceUniqueCustomer);
            Assert.Equal("CUST_008", customers.PendingUniqueCustomer.ID);
            // Cleared so that the flag being true after the next tap shows that this button sets
            // it.
            customers.ForceUniqueCustomer = false;
            Tap("IntroduceUniqueCustomer");
            Assert.True(customers.ForceUniqueCustomer);

            // Chests already in the scene are counted so the check after the tap is relative. The
            // five frames give the new chest time to appear.
            int chests = UnityEngine.Object.FindObjectsOfType<CatCafe.Behaviours.MinigameInitiator>().Length;
            Tap("TriggerAdMinigame");
            cafe.Run("frames 5");
            Assert.Equal(chests + 1, UnityEngine.Object.FindObjectsOfType<CatCafe.Behaviours.MinigameInitiator>().Length);
            // Reset first for the same reason as the unique-customer flag above: the tap must be
            // the thing that sets it.
            cafe.Get<MinigameManager>().StopMinigames = false;
            Tap("StopMinigames");
            Assert.True(cafe.Get<MinigameManager>().StopMinigames);

            SnapshotModeManager snapshots = cafe.Get<SnapshotModeManager>();
            // The button toggles, so the result is compared with the state before the tap rather
            // than with a fixed value.
            bool sharing = snapshots.IsSharingIncentiveActive();
            Tap("ToggleShareIncentive");
            Assert.NotEqual(sharing, snapshots.IsSharingIncentiveActive());
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void TheWaffleButtonOffersTheWafflesToAServedCustomerAndTheGamePlayedWithDragsPays()
        {
            // No timer offers the customer another game meanwhile.
            Tap("StopMinigames");
            ServeACustomer();
            // HC is read after serving the customer, so only the minigame's payout is measured.
            long hc = cafe.Get<InventoryManager>().GetCurrency(Currency.HC);

            Tap("TriggerWaffleMinigame");
            cafe.Run("frames 5");
            // Single fails the test if more than one customer, or none, can run a minigame after
            // the button.
            CustomerBehaviour offered = UnityEngine.Object.FindObjectsOfType<CustomerBehaviour>().Single(c => ((CustomerAI)c.AI).CanRunMinigame);
            cafe.Run("tap " + Cafe.PathOf(offered), "frames 20");
            MinigameMakeWaffles game = UnityEngine.Object.FindObjectOfType<MinigameMakeWaffles>();
            Assert.NotNull(game);
            // Each ingredient onto the plate (those not ordered are refused), then the plate onto the order.
            Component plate = (Component)game.GetComponentInChildren<IServeCustomerDropTarget>();
            foreach (ServeCustomerMGDraggable piece in game.GetComponentsInChildren<ServeCustomerMGDraggable>())
            {
                cafe.Run("drag " + Cafe.PathOf(piece) + " " + Cafe.PathOf(plate));
            }
            // Once every piece has been dragged, no ingredient of the order may still be needed.
            Assert.Empty(game.CustomerOrderCard.Needs);
            cafe.Run("drag " + Cafe.PathOf(plate) + " " + Cafe.PathOf(game.CustomerOrderCard));

            // The payout is checked against this config value. The loop waits until the minigame
            // container is hidden and HC equals the earlier balance plus this reward.
            long reward = cafe.Get<DataManager>().MiscConfigDB.Items[0].KittenCurrencyRewardMinigame;
            cafe.ClockUntil(() => !Cafe.Shown("Canvas/MinigameContainer") && cafe.Get<InventoryManager>().GetCurrency(Currency.HC) == hc + reward);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void DevResetIsSavedOnTheBackendForTheNextLoad()
        {
            Tap("ResetGameButton");
            cafe.Run("frames 60");

            // Stays null until the backend's callback delivers the user data. The RunUntil below
            // keeps the game running until then.
            UserData<WorldInstance, CatCafePublicData> saved = null;
            cafe.Get<PlatformServer<WorldInstance, CatCafePublicData>>().GetUser(d => saved = d);
            cafe.RunUntil(() => saved != null);
            // The saved JSON is read into a new WorldInstance, so the flag is checked as it was
            // stored, not as it is in memory.
            WorldInstance world = new WorldInstance();
            world.FromJson(saved.userGameBucketsJson);
            Assert.True(world.ShouldResetStateOnLoad);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void CustomerViewerDressesACustomerAndGoesBackToTheCafe()
        {
            // Lets earlier feedback finish and clears dialogs before the scene is replaced.
            Settle();
            Tap("CustomerViewer");
            cafe.Run("frames 30");

            Assert.Equal("CustomerViewer", SceneManager.GetActiveScene().name);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<CustomerViewerManager>());
            // The hairstyle shown before the arrow tap. Tapping the right arrow must change it.
            string hair = Cafe.Text("Canvas/Controllers/Hairstyles/PartValue");
            cafe.Run("tap Canvas/Controllers/Hairstyles/R_Arrow", "frames 5");
            Assert.NotEqual(hair, Cafe.Text("Canvas/Controllers/Hairstyles/PartValue"));

            // Exit must reload MainScene and start the game again, leaving the shared fixture
            // usable for later tests.
            cafe.Run("tap Canvas/MiscButtons/Exit", "frames 120");
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            Assert.True(cafe.Get<StartableManager>().IsGameStarted());
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void GoalTestsForceNewGoals()
        {
            WorldManager world = cafe.Get<WorldManager>();
            // The AllComplete entry is left out of both lists, so the counts compare only regular
            // goals.
            GoalInstance[] goals = world.GetAllGoals().Where(g => g.Type != GoalType.AllComplete).ToArray();
            Assert.NotEmpty(goals);

            Tap("Tests/ForceNewGoals");

            GoalInstance[] newGoals = world.GetAllGoals().Where(g => g.Type != GoalType.AllComplete).ToArray();
            Assert.Equal(goals.Length, newGoals.Length);
            // None of the earlier goals may be among the new ones, so the button must replace
            // every regular goal.
            Assert.Empty(newGoals.Intersect(goals));
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void HelpshiftTestsTurnTheSupportBadgeOnAndOffAndOpenTheFAQInTheBrowser()
        {
            HelpshiftAttentionBadge badge = EngineHost.FindPath("SideButtonsCanvas/SideButtonsPanel/SettingsButtonRoot/Button/HelpshiftAttentionBadge").GetComponent<HelpshiftAttentionBadge>();

            Tap("Tests/TurnAttentionBadgesOn");
            Assert.True(badge.gameObject.activeSelf);
            Tap("Tests/TurnAttentionBadgesOff");
            Assert.False(badge.gameObject.activeSelf);

            // Turned on first so that the check after OpenFAQ shows that opening the FAQ hides the
            // badge.
            Tap("Tests/TurnAttentionBadgesOn");
            // Counted before the tap so Skip looks only at URLs opened by the tap. Exactly one of
            // them must contain "faq".
            int opened = Application.OpenedUrls.Count;
            Tap("Tests/OpenFAQ");
            Assert.Single(Application.OpenedUrls.Skip(opened), url => url.Contains("faq"));
            Assert.False(badge.gameObject.activeSelf);
        }

        [Fact]
        public void ItemGiftingTestsGiveTheItemsOfTheirGifts()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            IList<CatUpgradeItemData> items = cafe.Get<DataManager>().CatUpgradeItemDB.Items;
            // Summed over every upgrade item so that the check does not depend on which rarity
            // each gift lands in.
            long upgradeItems = items.Sum(i => inventory.GetCatUpgradeItemQuantityForID(i.ID));
            // Cleared so the transaction checks below see only what these gift taps made.
            cafe.Made.Clear();

            Tap("Tests/RunGiftTest1", "Tests/RunGiftTest2", "Tests/RunGiftCatTest", "Tests/RunGiftHC", "Tests/RunGiftFC", "Tests/RunGiveEpicItems");

            // Two brushes, then upgrade items of a rarity: 1 uncommon, and 100 common, 90 uncommon, 50 rare, 30 epic and 15
            // legendary (of the rarity or the next lower one that the player's cats use).
            Assert.Equal(upgradeItems + 2 + 1 + 100 + 90 + 50 + 30 + 15, items.Sum(i => inventory.GetCatUpgradeItemQuantityForID(i.ID)));
            Assert.Contains(cafe.Get<CatManager>().GetAllActiveCats(), c => c.ItemID == "CAT_003");
            Assert.Contains(cafe.Made, t => t.Currency == Currency.HC && t.Delta == 10);
            Assert.Contains(cafe.Made, t => t.Currency == Currency.Tokens && t.Delta == 100);
            // The SC check needs a single transaction of exactly 537, not a total of several.
            Assert.Contains(cafe.Made, t => t.Currency == Currency.SC && t.Delta == 537);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void SharingTestsAddAndRemoveTheSnapshotShareIncentive()
        {
            SnapshotModeManager snapshots = cafe.Get<SnapshotModeManager>();

            Tap("Tests/AddShapshotShareIncentive");
            Assert.True(snapshots.IsSharingIncentiveActive());
            Tap("Tests/RemoveSnapshotShareIncentive");
            Assert.False(snapshots.IsSharingIncentiveActive());
        }

        [Fact]
        public void ShopTestsMoveTheIAPTierTheClubDaysAndTheClockRollNewShopItemsAndLogTheirChecks()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            FCMManager club = cafe.Get<FCMManager>();

            // Reset first so the tier counts below start from a known value of 1.
            Tap("Tests/ResetIAPTier");
            Assert.Equal(1, inventory.GetIAPTier());
            Tap("Tests/IncrementIAPTier", "Tests/IncrementIAPTier", "Tests/IncrementIAPTier");
            Assert.Equal(3, inventory.GetIAPTier());
            Tap("Tests/DecrementIAPTier", "Tests/DecrementIAPTier");
            Assert.Equal(2, inventory.GetIAPTier());
            // Reset again so later tests in the shared fixture see the base tier.
            Tap("Tests/ResetIAPTier");

            // Cancelling first clears any membership left by an earlier run, so the days given
            // produce exactly 3 remaining.
            Tap("Tests/CancelFCM", "Tests/GiveFCMDays");
            Assert.True(club.IsPlayerFCM());
            Assert.Equal(3, club.GetPortionalDaysOfMembershipRemaining());
            Tap("Tests/FCMLastDay");
            Assert.Equal(1, club.GetPortionalDaysOfMembershipRemaining());
            Tap("Tests/FCMDayAfter");
            // The frames let the game notice that the membership has lapsed before IsPlayerFCM is
            // read.
            cafe.Run("frames 5");
            Assert.False(club.IsPlayerFCM());
            Tap("Tests/CancelFCM");
            Assert.Equal(FCMState.NonMember, club.GetCurrentFCMState());

            DateTime before = cafe.Get<TimeManager>().GetTime();
            Tap("Tests/SkipOneWeek");
            // The upper bound of 7.01 days leaves room for clock time that passes during the tap.
            Assert.InRange(cafe.Get<TimeManager>().GetTime() - before, TimeSpan.FromDays(7), TimeSpan.FromDays(7.01));

            // A snapshot of the current items. After the tap, none of these instances may still be
            // listed.
            ShopItemInstance[] items = cafe.Get<ShopManager>().GetNonIAPInstances().ToArray();
            Tap("Tests/ForceNewShopItems");
            Assert.NotEmpty(cafe.Get<ShopManager>().GetNonIAPInstances());
            Assert.Empty(cafe.Get<ShopManager>().GetNonIAPInstances().Intersect(items));

            // The purchase checks and the sample of IAP packs are logged.
            List<string> log = new List<string>();
            // Every log message is collected while these buttons are tapped, and the handler is
            // removed right after.
            Application.LogCallback onLog = (condition, stack, type) => log.Add(condition);
            Application.logMessageReceived += onLog;
            Tap("Tests/CheckCanGiveBonChan", "Tests/CheckCanGiveOri", "Tests/CheckCanGiveBasicFloor", "Tests/CheckCanGiveLightFloor",
                "Tests/GetSampleTieredIAPID", "Tests/RatePrompt");
            Application.logMessageReceived -= onLog;
            ShopManager shop = cafe.Get<ShopManager>();
            // The expected lines are built by calling the same shop queries, so the test checks
            // the log format rather than the answer. For example, the line is "CAT_003: " followed
            // by the query's bool.
            foreach (string cat in new[] { "CAT_003", "CAT_032" })
            {
                Assert.Contains(cat + ": " + shop.PlayerCanPurchasePackContainingCatID(cat), log);
            }
            foreach (string floor in new[] { "FURN_018", "FURN_021" })
            {
                Assert.Contains(floor + ": " + shop.PlayerCanPurchasePackContainingFurnitureID(floor), log);
            }
            // The log line must match the active IAP packs joined with commas, with no spaces.
            Assert.Contains(string.Join(",", shop.GetActiveAndAvailableIAPPacks(false)), log);
            // The rate prompt can appear after the tap's own frames, so the game runs until it
            // shows.
            cafe.RunUntil(() => Cafe.Shown(Dialogs + "RatePromptDialoguePanel"));
            Assert.True(Cafe.Shown(Dialogs + "RatePromptDialoguePanel"));
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void DevButtonsQueueDialogsGiveHeartsBlockInputStopMinigamesAndShowTheErrorLog()
        {
            InputBlockerManager blocker = cafe.Get<InputBlockerManager>();

            // The queued dialogs show one at a time. The first has the title "Title: 0", and
            // closing it brings up "Title: 1".
            Tap("DevButtons/MakeMultipleModalDialogues");
            cafe.Run("frames 20");
            Assert.Equal("Title: 0", Cafe.TextAt(Dialogs + "ModalNotificationDialoguePanel/Title"));
            Tap("DevButtons/CloseModal");
            cafe.Run("frames 20");
            Assert.Equal("Title: 1", Cafe.TextAt(Dialogs + "ModalNotificationDialoguePanel/Title"));
            // The rest of the queue is cleared so it does not cover the menu for later taps.
            cafe.DismissDialogs();

            // Cleared so Single finds exactly one Hearts transaction, and that one comes from this
            // button.
            cafe.Made.Clear();
            Tap("DevButtons/GiveHearts");
            Assert.Equal(50, cafe.Made.Single(t => t.Currency == Currency.Hearts).Delta);

            // The same button toggles the blocker: the first tap sets it and the second clears it.
            Tap("DevButtons/OpenInputBlocker");
            Assert.True(blocker.UIBlocked);
            Tap("DevButtons/OpenInputBlocker");
            Assert.False(blocker.UIBlocked);

            // Reset so the tap must set the flag itself.
            cafe.Get<MinigameManager>().StopMinigames = false;
            Tap("DevButtons/MakeStopMinigames");
            Assert.True(cafe.Get<MinigameManager>().StopMinigames);

            Tap("DevButtons/ComingSoonTapped");
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text == cafe.Get<LocalizationManager>().GetString("TOOLTIP_COMING_SOON"));

            Tap("DevButtons/GetError");
            cafe.Run("frames 20");
            // With no error recorded, the viewer shows this placeholder text.
            Assert.Equal("No error data available", Cafe.Text(Dialogs + "ModalErrorViewerDialoguePanel/Description"));
            cafe.DismissDialogs();

            // The furniture areas' debug rectangles take their rect's size each frame.
            DebugRectangle area = UnityEngine.Object.FindObjectsOfType<DebugRectangle>().First();
            Assert.Equal(((RectTransform)area.transform).rect.size, area.Size);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void ADevelopmentStartShowsTheDevMenuBuildInformationAndDevAreasUnderTheMasterSwitch()
        {
            GlobalSettings settings = cafe.Get<GlobalSettings>();
            // Even in a development start, purchases are not free.
            Assert.False(settings.FreePurchases);
            Assert.True(settings.ShowDetailedErrors);
            Assert.True(Cafe.Shown(Menu + "GiveSCButton"));
            Assert.StartsWith("Version: ", Cafe.TextAt("Canvas/BuildInfo/Text"));
            // The menu closes, and opens again.
            Tap("CloseButton");
            Assert.False(Cafe.Shown(Menu + "GiveSCButton"));
            cafe.Run("tap Canvas/DevMenuPanel/OpenButton");
            Assert.True(Cafe.Shown(Menu + "GiveSCButton"));
            // The settings show their developer areas.
            cafe.Run("tap SideButtonsCanvas/SideButtonsPanel/SettingsButtonRoot/Button", "frames 30");
            Assert.All(new[] { "1", "2", "3" }, n => Assert.True(Cafe.Shown("Canvas/SettingsContainer/Window/ScrollView/Viewport/Content/DevMenuArea" + n)));
            cafe.Run("tap Canvas/SettingsContainer/Window/FakeCloseButton", "frames 60");
            // The try/finally restores the master switch and reloads the café, so later tests in
            // the shared fixture keep the dev menu even if an assert here fails.
            try
            {
                settings.EnableDeveloperFeatures = false;
                ReloadCafe();
                Assert.False(Cafe.Shown("Canvas/DevMenuPanel"));
                Assert.False(Cafe.Shown("Canvas/BuildInfo"));
            }
            finally
            {
                settings.EnableDeveloperFeatures = true;
                ReloadCafe();
            }
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void TestDoublesPriceAndRefuseWhatIsNotSoldAndShareNothingWithoutAnAccount()
        {
            // The fake store: it prices what the storefront sells and fails a product it does not sell; it is given no
            // sku that it would hand out, since that would pass a purchase without payment.
            TestRunawayIAPManager store = new GameObject("TestRunawayIAPManager").AddComponent<TestRunawayIAPManager>();
            // A delay of zero lets the purchase result arrive within the few frames run below.
            store.Delay = 0f;
            ShopManager shop = cafe.Get<ShopManager>();
            List<IAPErrors> failures = new List<IAPErrors>();
            IAPFailedEventHandler onFailed = (sender, e) => failures.Add(e.IAPError);
            shop.OnIAPPurchaseFailed += onFailed;
            try
            {
                // The store is given the shop, so its failures come through the shop's
                // OnIAPPurchaseFailed event, which this test records.
                store.InitialisePurchasing(shop);
                Assert.Equal("$2.99", store.getLocalisedPriceString("sku_hc_small"));
                store.PurchaseProduct("sku_not_sold");
                cafe.Run("frames 3");
            }
            finally
            {
                shop.OnIAPPurchaseFailed -= onFailed;
                // The store's object is destroyed so it does not remain in the scene shared by
                // later tests.
                UnityEngine.Object.Destroy(store.gameObject);
            }
            // Exactly one failure, with the reason ProductUnavailable, must come from the unsold
            // sku.
            Assert.Equal(new[] { IAPErrors.ProductUnavailable }, failures);
            // A failed purchase can leave a dialog open, so dialogs are dismissed before
            // continuing.
            cafe.DismissDialogs();

            // The share tests: no Java here, and no account to share to.
            List<string> log = new List<string>();
            Application.LogCallback onLog = (condition, stack, type) => log.Add(condition);
            Application.logMessageReceived += onLog;
            try
            {
                ShareProvider.TestFacebookShare();
                ShareProvider.TestImageShare(SharePlatform.Facebook);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            // These two log lines show that the share paths ran without Java and without a
            // logged-in account.
            Assert.Contains(log, l => l.Contains("FacebookImageSharer.getMessage not run"));
            Assert.Contains(log, l => l.StartsWith("Share image result = LogInError"));
            Assert.Empty(cafe.Errors);
        }

        /// <summary>Taps the dev menu's buttons (a command's, or a dev button's or test hook's below its holder), one after the other.</summary>
        void Tap(params string[] buttons)
        {
            foreach (string button in buttons)
            {
                // Run returns an empty string when the tap succeeds. Any other text fails the test
                // and shows that text. No frames run between taps.
                Assert.Equal("", cafe.Run("tap " + Menu + button));
            }
        }

        /// <summary>
        /// A customer served as a player serves one: the first cat adopted if none is yet, the waiting customer tapped and
        /// a free cat's card dropped on them.
        /// </summary>
        void ServeACustomer()
        {
            // Adopts the first cat, passing 30 to the helper.
            cafe.AdoptFirstCat(30);
            CustomerBehaviour customer = cafe.WaitForCustomer();
            cafe.Run("tap " + Cafe.PathOf(customer), "frames 10");
            // The first card that is active in the hierarchy is taken as a free cat's card.
            CatCard card = UnityEngine.Object.FindObjectsOfType<CatCard>().First(c => c.gameObject.activeInHierarchy);
            cafe.Run("drag " + Cafe.PathOf(card) + " " + Cafe.PathOf(customer));
            // The game keeps running until the cat's card has turned into an interaction.
            cafe.ClockUntil(() => ((CustomerAI)customer.AI).CurrentAction == CustomerAction.InteractWithCat);
        }

        /// <summary>Loads the café's scene again, as the customer viewer's way back does.</summary>
        void ReloadCafe()
        {
            Settle();
            SceneManager.LoadScene("MainScene");
            // Gives the reloaded scene 120 frames to load and start before the check.
            cafe.Run("frames 120");
            Assert.True(cafe.Get<StartableManager>().IsGameStarted());
        }

        /// <summary>
        /// Lets the feedback of earlier steps (currency bars, baskets, collectibles) play out before the scene goes, as a
        /// player at the dev menu would.
        /// </summary>
        void Settle()
        {
            cafe.DismissDialogs();
            cafe.Run("frames 300");
            // Dismissed again because the 300 frames can raise new dialogs.
            cafe.DismissDialogs();
        }
    }
}
