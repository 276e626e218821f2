using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe;
using CatCafe.CustomerViewer;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Injection;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.Tests;
using CatCafe.UI.AttentionBadge;
using CatCafe.UI.Dev;
using CatCafe.UI.ModalDialogue;
using CatCafe.UI.UIButton;
using Runaway.Extensions.Social;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UPlatform;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// L1 dev menu commands, L2 customer viewer, L3 GoalTests, L4 HelpshiftTests, L5 ItemGiftingTests, L6 SharingTests,
    /// L7 ShopTests, L8 misc dev buttons, L9 the dev switches of GlobalSettings, L10 the test doubles.
    /// </summary>
    public class DebugHookTests : IClassFixture<Cafe>
    {
        const string Dialogs = "Canvas/ModalDialogueContainer/";

        readonly Cafe cafe;

        public DebugHookTests(Cafe cafe)
        {
            this.cafe = cafe;
            cafe.DismissDialogs();
            cafe.Errors.Clear();
        }

        [Fact]
        public void DevCurrencyCommandsGiveWhatTheyNameAndTheHardCurrencyReachesTheBackend()
        {
            DebugCommands dev = cafe.Get<DebugCommands>();
            InventoryManager inventory = cafe.Get<InventoryManager>();
            List<TransactionInstance> given = new List<TransactionInstance>();
            InventoryManager.OnCurrencyModifiedHandler onModified = r => given.Add(r.TransactionInstance);
            int backend = cafe.BackendHC();
            long level = (long)inventory.GetPlayerLevel();
            long hearts = inventory.GetHeartsNeeded();
            inventory.OnCurrencyModified += onModified;
            try
            {
                dev.GiveSCButtonHandler();
                dev.GiveHCButtonHandler();
                dev.GiveFCHandler();
                dev.GiveXPButtonHandler();
                dev.GiveHeartsHandler();
            }
            finally
            {
                inventory.OnCurrencyModified -= onModified;
            }

            Assert.Equal(new long[] { 50, 50, 100, level * 10, hearts },
                new[] { Currency.SC, Currency.HC, Currency.Tokens, Currency.XP, Currency.Hearts }.Select(c => given.First(t => t.Currency == c).Delta));
            Assert.Equal(backend + 50, cafe.BackendHC());

            CatUpgradeItemData item = cafe.Get<DataManager>().CatUpgradeItemDB.Items.Last();
            long owned = inventory.GetCatUpgradeItemQuantityForID(item.ID);
            dev.GiveItemsHandler();
            Assert.Equal(owned + 50, inventory.GetCatUpgradeItemQuantityForID(item.ID));
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void DevWorldCommandsGiveCatsAndFurnitureLevelCatsMoveTheClockAndGiveADelivery()
        {
            DebugCommands dev = cafe.Get<DebugCommands>();
            WorldManager world = cafe.Get<WorldManager>();
            DataManager data = cafe.Get<DataManager>();

            dev.GiveAllCatsHandler();
            Assert.All(data.CatsDB.Items.Where(c => c.IsActiveStatus == CatIsActiveStatus.Active), c => Assert.True(world.HasPlayerUnlockedCat(c.ID)));
            Dictionary<CatInstance, int> levels = world.GetAllCats().ToDictionary(c => c, c => c.Level);
            dev.LevelUpAllCats();
            Assert.All(levels, l => Assert.Equal(l.Value == 0 || l.Value == 10 ? l.Value : l.Value + 1, l.Key.Level));
            dev.GiveCatHearts();
            Assert.All(world.GetAllCats(), c => Assert.True(c.TotalHeartsEarned >= 50));

            FurnitureItemData furniture = data.FurnitureDB.Items.First();
            long stored = cafe.Get<InventoryManager>().GetFurnitureQuantityStoredForID(furniture.ID);
            dev.GiveFurnitureButtonHandler();
            Assert.Equal(stored + 1, cafe.Get<InventoryManager>().GetFurnitureQuantityStoredForID(furniture.ID));

            DateTime before = cafe.Get<TimeManager>().GetTime();
            dev.SkipTimeButtonHandler();
            Assert.InRange(cafe.Get<TimeManager>().GetTime() - before, TimeSpan.FromHours(2), TimeSpan.FromHours(2.1));

            dev.FreeDelivery();
            Assert.Contains(world.GetAllFreeDeliveries(), d => d.DeliveryID == "FC01");
            cafe.Run("frames 10");
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void DevVisitorCommandsQueueVIPsAndUniqueCustomersPlaceAnAdChestStopMinigamesAndToggleTheShareIncentive()
        {
            DebugCommands dev = cafe.Get<DebugCommands>();
            VIPManager vips = cafe.Get<VIPManager>();
            CustomerManager customers = cafe.Get<CustomerManager>();

            dev.IntroduceVIPCustomerHandler();
            Assert.True(vips.NextCustomerShouldBeVIP);
            Action[] introductions = { dev.IntroduceCherryHandler, dev.IntroduceSarahHandler, dev.IntroduceRileyHandler, dev.IntroduceJunSeoHandler, dev.IntroduceJordanHandler, dev.IntroduceSuzyHandler };
            for (int i = 0; i < introductions.Length; i++)
            {
                introductions[i]();
                Assert.Equal("VIP_00" + (i + 1), vips.PendingVIP.ID);
            }

            dev.ArriveShelby();
            Assert.True(customers.ForceUniqueCustomer);
            Assert.Equal("CUST_008", customers.PendingUniqueCustomer.ID);

            int chests = UnityEngine.Object.FindObjectsOfType<CatCafe.Behaviours.MinigameInitiator>().Length;
            dev.TriggerAdMinigameHandler();
            cafe.Run("frames 5");
            Assert.Equal(chests + 1, UnityEngine.Object.FindObjectsOfType<CatCafe.Behaviours.MinigameInitiator>().Length);
            dev.StopMinigamesHandler();
            Assert.True(cafe.Get<MinigameManager>().StopMinigames);

            SnapshotModeManager snapshots = cafe.Get<SnapshotModeManager>();
            bool sharing = snapshots.IsSharingIncentiveActive();
            dev.ToggleIncentivisedShare();
            Assert.NotEqual(sharing, snapshots.IsSharingIncentiveActive());
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void DevResetIsSavedOnTheBackendForTheNextLoad()
        {
            cafe.Get<DebugCommands>().ResetGameButtonHandler();
            cafe.Run("frames 60");

            UserData<WorldInstance, CatCafePublicData> saved = null;
            cafe.Get<PlatformServer<WorldInstance, CatCafePublicData>>().GetUser(d => saved = d);
            cafe.RunUntil(() => saved != null);
            WorldInstance world = new WorldInstance();
            world.FromJson(saved.userGameBucketsJson);
            Assert.True(world.ShouldResetStateOnLoad);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void CustomerViewerDressesACustomerAndGoesBackToTheCafe()
        {
            Settle();
            cafe.Get<DebugCommands>().GoToCustomerViewerHandler();
            cafe.Run("frames 30");

            Assert.Equal("CustomerViewer", SceneManager.GetActiveScene().name);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<CustomerViewerManager>());
            string hair = Cafe.Text("Canvas/Controllers/Hairstyles/PartValue");
            cafe.Run("tap Canvas/Controllers/Hairstyles/R_Arrow", "frames 5");
            Assert.NotEqual(hair, Cafe.Text("Canvas/Controllers/Hairstyles/PartValue"));

            cafe.Run("tap Canvas/MiscButtons/Exit", "frames 120");
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
            Assert.True(cafe.Get<StartableManager>().IsGameStarted());
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void GoalTestsForceNewGoals()
        {
            WorldManager world = cafe.Get<WorldManager>();
            GoalInstance[] goals = world.GetAllGoals().Where(g => g.Type != GoalType.AllComplete).ToArray();
            Assert.NotEmpty(goals);

            Hook<CatCafe.Tests.GoalTests>().ForceNewGoals();

            GoalInstance[] newGoals = world.GetAllGoals().Where(g => g.Type != GoalType.AllComplete).ToArray();
            Assert.Equal(goals.Length, newGoals.Length);
            Assert.Empty(newGoals.Intersect(goals));
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void HelpshiftTestsTurnTheSupportBadgeOnAndOffAndOpenTheFAQInTheBrowser()
        {
            HelpshiftTests hooks = Hook<HelpshiftTests>();
            HelpshiftAttentionBadge badge = EngineHost.FindPath("SideButtonsCanvas/SideButtonsPanel/SettingsButtonRoot/Button/HelpshiftAttentionBadge").GetComponent<HelpshiftAttentionBadge>();

            hooks.TurnAttentionBadgesOn();
            Assert.True(badge.gameObject.activeSelf);
            hooks.TurnAttentionBadgesOff();
            Assert.False(badge.gameObject.activeSelf);

            hooks.TurnAttentionBadgesOn();
            int opened = Application.OpenedUrls.Count;
            hooks.OpenFAQ();
            Assert.Single(Application.OpenedUrls.Skip(opened), url => url.Contains("faq"));
            Assert.False(badge.gameObject.activeSelf);
        }

        [Fact]
        public void ItemGiftingTestsGiveNothing()
        {
            InventoryInstance wallet = cafe.Get<WorldManager>().GetInventory();
            string before = JsonUtility.ToJson(wallet);
            int cats = cafe.Get<WorldManager>().GetAllCats().Count;
            ItemGiftingTests hooks = Hook<ItemGiftingTests>();

            hooks.RunGiftTest1();
            hooks.RunGiftTest2();
            hooks.RunGiftCatTest();
            hooks.RunGiftHC();
            hooks.RunGiftFC();
            hooks.RunGiveEpicItems();

            Assert.Equal(before, JsonUtility.ToJson(wallet));
            Assert.Equal(cats, cafe.Get<WorldManager>().GetAllCats().Count);
        }

        [Fact]
        public void SharingTestsAddAndRemoveTheSnapshotShareIncentive()
        {
            SnapshotModeManager snapshots = cafe.Get<SnapshotModeManager>();
            SharingTests hooks = Hook<SharingTests>();

            hooks.AddShapshotShareIncentive();
            cafe.Run("frames 1");
            Assert.True(snapshots.IsSharingIncentiveActive());
            hooks.RemoveSnapshotShareIncentive();
            Assert.False(snapshots.IsSharingIncentiveActive());
        }

        [Fact]
        public void ShopTestsMoveTheIAPTierTheClubDaysAndTheClockAndRollNewShopItems()
        {
            ShopTests hooks = Hook<ShopTests>();
            InventoryManager inventory = cafe.Get<InventoryManager>();
            FCMManager club = cafe.Get<FCMManager>();

            hooks.ResetIAPTier();
            Assert.Equal(1, inventory.GetIAPTier());
            hooks.IncrementIAPTier();
            hooks.IncrementIAPTier();
            hooks.IncrementIAPTier();
            Assert.Equal(3, inventory.GetIAPTier());
            hooks.DecrementIAPTier();
            hooks.DecrementIAPTier();
            Assert.Equal(2, inventory.GetIAPTier());
            hooks.ResetIAPTier();

            hooks.CancelFCM();
            hooks.GiveFCMDays();
            Assert.True(club.IsPlayerFCM());
            Assert.Equal(3, club.GetPortionalDaysOfMembershipRemaining());
            hooks.FCMLastDay();
            Assert.Equal(1, club.GetPortionalDaysOfMembershipRemaining());
            hooks.FCMDayAfter();
            cafe.Run("frames 5");
            Assert.False(club.IsPlayerFCM());
            hooks.CancelFCM();
            Assert.Equal(FCMState.NonMember, club.GetCurrentFCMState());

            DateTime before = cafe.Get<TimeManager>().GetTime();
            hooks.SkipOneWeek();
            Assert.InRange(cafe.Get<TimeManager>().GetTime() - before, TimeSpan.FromDays(7), TimeSpan.FromDays(7.01));

            ShopItemInstance[] items = cafe.Get<ShopManager>().GetNonIAPInstances().ToArray();
            hooks.ForceNewShopItems();
            Assert.NotEmpty(cafe.Get<ShopManager>().GetNonIAPInstances());
            Assert.Empty(cafe.Get<ShopManager>().GetNonIAPInstances().Intersect(items));

            hooks.CheckCanGiveBonChan();
            hooks.CheckCanGiveOri();
            hooks.CheckCanGiveBasicFloor();
            hooks.CheckCanGiveLightFloor();
            hooks.GetSampleTieredIAPID();
            hooks.RatePrompt();
            cafe.RunUntil(() => Cafe.Shown(Dialogs + "RatePromptDialoguePanel"));
            Assert.True(Cafe.Shown(Dialogs + "RatePromptDialoguePanel"));
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void DevButtonsQueueDialogsGiveHeartsBlockInputStopMinigamesAndShowTheErrorLog()
        {
            Transform buttons = Hook<ModalDevButton>().transform;
            InputBlockerManager blocker = cafe.Get<InputBlockerManager>();

            buttons.GetComponent<ModalDevButton>().MakeMultipleModalDialogues(2);
            cafe.Run("frames 20");
            Assert.Equal("Title: 0", Cafe.Text(Dialogs + "ModalNotificationDialoguePanel/Title"));
            cafe.Run("tap " + Dialogs + "ModalNotificationDialoguePanel/DismissButton", "frames 20");
            Assert.Equal("Title: 1", Cafe.Text(Dialogs + "ModalNotificationDialoguePanel/Title"));
            cafe.DismissDialogs();

            List<TransactionInstance> given = new List<TransactionInstance>();
            InventoryManager.OnCurrencyModifiedHandler onModified = r => given.Add(r.TransactionInstance);
            cafe.Get<InventoryManager>().OnCurrencyModified += onModified;
            buttons.GetComponent<DeliveryDevButton>().GiveHearts();
            cafe.Get<InventoryManager>().OnCurrencyModified -= onModified;
            Assert.Equal(50, given.Single(t => t.Currency == Currency.Hearts).Delta);

            buttons.GetComponent<ToggleInputBlockerButton>().OpenInputBlocker();
            Assert.True(blocker.UIBlocked);
            buttons.GetComponent<ToggleInputBlockerButton>().OpenInputBlocker();
            Assert.False(blocker.UIBlocked);

            cafe.Get<MinigameManager>().StopMinigames = false;
            buttons.GetComponent<StopMinigamesButton>().MakeStopMinigames();
            Assert.True(cafe.Get<MinigameManager>().StopMinigames);

            buttons.GetComponent<ComingSoonButton>().ComingSoonTapped();
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text == cafe.Get<LocalizationManager>().GetString("TOOLTIP_COMING_SOON"));

            buttons.GetComponent<ModalDialogueButton>().GetError(true);
            cafe.Run("frames 20");
            Assert.Equal("No error data available", Cafe.Text(Dialogs + "ModalErrorViewerDialoguePanel/Description"));
            cafe.DismissDialogs();

            // The furniture areas' debug rectangles take their rect's size each frame.
            DebugRectangle area = UnityEngine.Object.FindObjectsOfType<DebugRectangle>().First();
            Assert.Equal(((RectTransform)area.transform).rect.size, area.Size);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void DevSwitchesShowTheDevMenuAndBuildInformationOnlyUnderTheMasterSwitch()
        {
            GlobalSettings settings = cafe.Get<GlobalSettings>();
            Assert.False(settings.FreePurchases);
            Assert.False(cafe.Get<DevMenu>().gameObject.activeSelf);
            Assert.False(EngineHost.FindPath("Canvas/BuildInfo").activeSelf);
            try
            {
                // As the inspector would set them; the scene reads them when it loads.
                SetSwitch(settings, "_devMenuEnabled", true);
                SetSwitch(settings, "_showBuildInformation", true);
                ReloadCafe();
                Assert.True(cafe.Get<DevMenu>().gameObject.activeSelf);
                Assert.StartsWith("Version: ", Cafe.Text("Canvas/BuildInfo/Text"));
                long coins = cafe.Get<InventoryManager>().GetCurrency(Currency.SC);
                cafe.Run("tap Canvas/DevMenuPanel/GiveSCButton");
                Assert.Equal(coins + 50, cafe.Get<InventoryManager>().GetCurrency(Currency.SC));

                settings.EnableDeveloperFeatures = false;
                ReloadCafe();
                Assert.False(cafe.Get<DevMenu>().gameObject.activeSelf);
                Assert.False(EngineHost.FindPath("Canvas/BuildInfo").activeSelf);
            }
            finally
            {
                settings.EnableDeveloperFeatures = true;
                SetSwitch(settings, "_devMenuEnabled", false);
                SetSwitch(settings, "_showBuildInformation", false);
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
            store.Delay = 0f;
            ShopManager shop = cafe.Get<ShopManager>();
            List<IAPErrors> failures = new List<IAPErrors>();
            IAPFailedEventHandler onFailed = (sender, e) => failures.Add(e.IAPError);
            shop.OnIAPPurchaseFailed += onFailed;
            try
            {
                store.InitialisePurchasing(shop);
                Assert.Equal("$2.99", store.getLocalisedPriceString("sku_hc_small"));
                store.PurchaseProduct("sku_not_sold");
                cafe.Run("frames 3");
            }
            finally
            {
                shop.OnIAPPurchaseFailed -= onFailed;
                UnityEngine.Object.Destroy(store.gameObject);
            }
            Assert.Equal(new[] { IAPErrors.ProductUnavailable }, failures);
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
            Assert.Contains(log, l => l.Contains("FacebookImageSharer.getMessage not run"));
            Assert.Contains(log, l => l.StartsWith("Share image result = LogInError"));
            Assert.Empty(cafe.Errors);
        }

        /// <summary>A dev button or test hook of the game, as the scene holds it below the dev menu (injected at the scene's load).</summary>
        T Hook<T>() where T : MonoBehaviour
        {
            return cafe.Get<DevMenu>().GetComponentInChildren<T>(true);
        }

        /// <summary>Loads the café's scene again, as the customer viewer's way back does.</summary>
        void ReloadCafe()
        {
            Settle();
            SceneManager.LoadScene("MainScene");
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
            cafe.DismissDialogs();
        }

        static void SetSwitch(GlobalSettings settings, string field, bool value)
        {
            typeof(GlobalSettings).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(settings, value);
        }
    }
}
