/*
 * Drives the running game through the shared Cafe fixture to check deliveries from start to
 * finish: earning them with hearts, the countdown, hurrying with HC, opening and revealing reward
 * cards, and free deliveries. xUnit builds a new instance of this class for each test but shares
 * one Cafe, so the constructor first removes earned deliveries, empties the hearts bar and clears
 * the screen. The helpers turn each step into manager calls or scripted taps and frame waits
 * passed to cafe.Run. ServerHC reads the server's balance through the game's own client.
 * Free-delivery tests call ReadyForFreeDeliveries first so their clock starts from now.
 */
using System;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.Delivery;
using CatCafe.UI.ModalDialogue;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.UI;
using UPlatform;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Deliveries: earning one by filling the hearts bar, starting its countdown, hurrying it with HC,
    /// opening it and revealing the reward cards, free deliveries claimed from the shop button.
    /// </summary>
    public class DeliveryTests : IClassFixture<Cafe>
    {
        /// <summary>
        /// Scene path of the menu panel; a child name is appended to it to build a tap target for
        /// cafe.Run.
        /// </summary>
        const string Menu = "MenuPanelCanvasInstance/ResizableCanvas/MenuPanelRoot/MenuPanel/";
        /// <summary>
        /// Shared by every test in the class, so anything one test leaves behind is seen by the
        /// next unless the constructor or a finally block undoes it.
        /// </summary>
        readonly Cafe cafe;
        readonly DeliveryManager deliveries;
        readonly InventoryManager inventory;
        readonly WorldManager world;

        public DeliveryTests(Cafe cafe)
        {
            this.cafe = cafe;
            deliveries = cafe.Get<DeliveryManager>();
            inventory = cafe.Get<InventoryManager>();
            world = cafe.Get<WorldManager>();
            // Each test starts with no earned delivery, an empty hearts bar and no dialog.
            foreach (DeliveryInstance delivery in deliveries.EarnedDeliveries.ToList())
            {
                // The loop walks a ToList copy, so removing deliveries does not change the
                // collection being enumerated.
                world.RemoveEarnedDelivery(delivery);
            }
            // Starts each test from an empty bar, which EarnDelivery and the hearts arithmetic
            // below depend on.
            world.GetInventory().Hearts = 0;
            cafe.ClearScreen();
        }

        /// <summary>
        /// From the empty bar the constructor leaves, adding GetHeartsNeeded hearts fills it
        /// exactly and earns one delivery, returned through LastEarnedDelivery. With the rack full
        /// nothing new is earned, so call this only while a slot is free.
        /// </summary>
        DeliveryInstance EarnDelivery()
        {
            inventory.ModifyCurrency(Currency.Hearts, inventory.GetHeartsNeeded());
            return deliveries.LastEarnedDelivery;
        }

        DeliverySlot OpenSlot()
        {
            // Waits 40 frames after the tap so the delivery UI is built before it is searched for.
            // FindObjectOfType returns null if no slot exists, which callers assert against.
            cafe.Run("tap " + Menu + "DeliveryButton", "frames 40");
            return UnityEngine.Object.FindObjectOfType<DeliverySlot>();
        }

        /// <summary>A tap on the slot's object at that path below its card (DeliveryAvailable), as a finger gives it.</summary>
        void Tap(DeliverySlot slot, string path, int frames = 30)
        {
            // Cafe.PathOf gives the slot's full scene path, so the tap reaches this slot's own
            // card and not another one.
            cafe.Run("tap " + Cafe.PathOf(slot) + "/DeliveryAvailable/" + path, "frames " + frames);
        }

        /// <summary>
        /// Relative to the card's DeliveryAvailable object, the form that Tap expects.
        /// </summary>
        const string Basket = "DeliveryRoot/DeliveryInfo/Basket";
        const string RewardScreen = "Canvas/DeliveryRewards/";

        /// <summary>The server's HC balance, asked through the game's own client (an earn of nothing).</summary>
        int ServerHC()
        {
            // Nullable, so the wait below can tell when the server's reply has arrived.
            int? balance = null;
            // An AddHC of 0 changes nothing but still brings back a reply whose current_hc is read
            // into balance.
            cafe.Get<PlatformServer<WorldInstance, CatCafePublicData>>().AddHC("Generic", 0, d => balance = d.current_hc);
            // Blocks until the callback has run; the balance is read only after that.
            cafe.Until(() => balance != null);
            return balance.Value;
        }

        [Fact]
        public void FillingTheHeartsBarEarnsADeliveryAndRaisesTheNextTarget()
        {
            // Read before any hearts are added, because filling the bar raises the target that
            // later assertions compare against.
            long needed = inventory.GetHeartsNeeded();

            // One heart short of the target, so no delivery may exist yet.
            inventory.ModifyCurrency(Currency.Hearts, needed - 1);
            Assert.Empty(deliveries.EarnedDeliveries);
            inventory.ModifyCurrency(Currency.Hearts, 1);
            cafe.Run("frames 30");

            DeliveryInstance earned = Assert.Single(deliveries.EarnedDeliveries);
            Assert.NotNull(earned.DeliveryItemData);
            Assert.False(earned.TimerIsCountingDown);
            Assert.Equal(0, world.GetInventory().Hearts);
            // Filling the bar empties it and raises the next target by five, for example from 20
            // to 25.
            Assert.Equal(needed + 5, inventory.GetHeartsNeeded());
            cafe.NoErrors();
        }

        [Fact]
        public void BurntInDeliveriesComeFirstInTheirOrderAndAFullRackDiscardsHearts()
        {
            EarnedDeliveryTrackerInstance tracker = world.GetEarnedDeliveryTrackerInstance();
            // The pool is cleared and then filled in B02, B01 order, so the test can check that
            // fixed deliveries keep their insertion order and come before random ones.
            tracker.BurntInDeliveryPool.Clear();
            tracker.BurntInDeliveryPool.Add(new PooledEarnedDeliveryInstance("B02"));
            tracker.BurntInDeliveryPool.Add(new PooledEarnedDeliveryInstance("B01"));

            // One gift that fills two bars earns two deliveries, the burnt-in ones in order, and keeps the rest.
            long twoBars = inventory.GetHeartsNeeded() + inventory.GetHeartsNeeded(1);
            // Enough for both bar targets plus 3. For example, with targets of 25 and 30 a gift of
            // 58 fills two bars and leaves 3 hearts.
            TransactionReceiptInstance receipt = inventory.ModifyCurrency(Currency.Hearts, twoBars + 3);
            // BarFills counts how many bars one transaction filled.
            Assert.Equal(2, receipt.BarFills);
            Assert.Equal(new[] { "B02", "B01" }, deliveries.EarnedDeliveries.Select(d => d.DeliveryID));
            Assert.Equal(3, world.GetInventory().Hearts);
            Assert.Empty(tracker.BurntInDeliveryPool);
            // The burnt-in pool is now empty, so the third delivery comes from the random pool as
            // a Normal type.
            Assert.Equal(DeliveryType.Normal, EarnDelivery().DeliveryItemData.DeliveryType);      // then the random pool

            // With the rack full (four for a non-member), hearts are thrown away and nothing is earned.
            EarnDelivery();
            // Two burnt-in deliveries plus two earned ones make four, the non-member limit.
            Assert.True(deliveries.EarnedDeliveryLimitReached());
            // With the rack full, the receipt reports failure.
            receipt = inventory.ModifyCurrency(Currency.Hearts, 1000);
            Assert.False(receipt.TransactionSuccessful);
            Assert.Equal(4, deliveries.EarnedDeliveries.Count);
            // The hearts are thrown away rather than kept on the bar.
            Assert.Equal(0, world.GetInventory().Hearts);
            // Sorted before the comparison, so each of slots 0 to 3 must be used exactly once in
            // any order.
            Assert.Equal(new[] { 0, 1, 2, 3 }, deliveries.EarnedDeliveries.Select(d => d.SlotIndex).OrderBy(i => i));
        }

        [Fact]
        public void TappingADeliveryCardTwiceStartsItsCountdownUntilItCanBeOpened()
        {
            DeliveryInstance delivery = EarnDelivery();
            DeliverySlot slot = OpenSlot();
            Assert.NotNull(slot);
            Assert.Same(delivery, slot.DeliveryInstance);

            // The first tap on the basket shows the card's info side; the card's info button turns it back and over again.
            GameObject info = slot.transform.Find("DeliveryAvailable/DeliveryRoot/MoreInfo").gameObject;
            // The first tap on the basket turns the card to its info side.
            Tap(slot, Basket);
            Assert.True(info.activeSelf);
            Tap(slot, "DeliveryRoot/InfoButton");
            Assert.False(info.activeSelf);
            Tap(slot, "DeliveryRoot/InfoButton");
            Assert.True(info.activeSelf);
            Assert.False(delivery.TimerIsCountingDown);
            // Only this button starts the countdown; the taps before it leave the timer idle, as
            // checked just above.
            Tap(slot, "DeliveryRoot/MoreInfo/StartDeliveryButton/Button");

            Assert.True(delivery.TimerIsCountingDown);
            Assert.False(delivery.IsOpenable);
            Text timer = slot.transform.Find("DeliveryAvailable/DeliveryCountingTimer").GetComponent<Text>();
            // The label must match TimeManager's formatting of the time left, and must not be
            // blank.
            Assert.Equal(TimeManager.GetFriendlyTimeString(deliveries.GetTimeRemainingForDelivery(delivery)), timer.text);
            Assert.NotEqual("", timer.text);

            // Moves the game clock past the delivery's duration, with a 2 second margin, so it
            // arrives.
            cafe.Get<TimeManager>().CheatTime(TimeSpan.FromSeconds(delivery.DeliveryItemData.Time + 2));
            cafe.Run("frames 30");
            Assert.False(delivery.TimerIsCountingDown);
            Assert.True(delivery.IsOpenable);
            // The arrived card shows its collect prompt.
            Assert.True(slot.transform.Find("DeliveryAvailable/TapToCollect").gameObject.activeSelf);
            cafe.NoErrors();
        }

        [Fact]
        public void ADeliveryThatArrivesWhileTheMenuIsOpenShowsTheReadyIconOnceTheMenuCloses()
        {
            DeliveryInstance delivery = EarnDelivery();
            // Starts the countdown directly, without going through the card's buttons.
            deliveries.BeginEarnedDeliveryCountdown(delivery);
            // The menu is open when the delivery arrives.
            OpenSlot();

            cafe.Get<TimeManager>().CheatTime(TimeSpan.FromSeconds(delivery.DeliveryItemData.Time + 2));
            // The first frames let the arrival happen while the menu is open; the button tap then
            // closes the menu.
            cafe.Run("frames 30", "tap " + Menu + "DeliveryButton", "frames 30");

            Assert.True(delivery.IsOpenable);
            Assert.False(cafe.Get<DeliveryController>().IsShowing);
            // Compared by sprite name: the menu button's image must be the DeliveryReady icon.
            Assert.Equal(cafe.Get<ResourceManager>().GetSpriteFromEnum(IconSpriteType.DeliveryReady).name,
                EngineHost.FindPath(Menu + "DeliveryButton/DeliveryImage").GetComponent<Image>().sprite.name);
            cafe.NoErrors();
        }

        [Fact]
        public void HurryingACountdownSpendsHCHereAndOnTheServer()
        {
            cafe.ReachLevel(3);     // the level from which the card offers its hurry button
            // An earn that the server also records, so the server has HC for the hurry to spend.
            inventory.ModifyCurrency(Currency.HC, 20);      // an earn the server mirrors, so it has HC to spend
            cafe.Until(() => ServerHC() >= 20);
            // The server balance after the earn; the spend is checked against this value.
            int serverBefore = ServerHC();
            DeliveryInstance delivery = EarnDelivery();
            deliveries.BeginEarnedDeliveryCountdown(delivery);
            DeliverySlot slot = OpenSlot();
            long before = world.GetInventory().HC;
            // Cost rounds up to whole 10-minute blocks with a minimum of 1. For example, 1500 s
            // gives 2.5, which rounds to 3 HC, and 120 s gives 1.
            int cost = Mathf.Max(1, Mathf.CeilToInt(deliveries.GetTotalSecondsRemainingForDelivery(delivery) / 600f));     // 10 minutes a HC

            // Only 10 frames, so the second tap still finds the confirmation step open.
            Tap(slot, "DeliveryRoot/DeliveryInfo/HurryButton/Button", 10);     // first tap: asks to confirm
            Assert.Equal(before, world.GetInventory().HC);
            Tap(slot, "DeliveryRoot/DeliveryInfo/HurryButton/Button", 10);

            Assert.True(delivery.IsOpenable);
            Assert.False(delivery.TimerIsCountingDown);
            Assert.Equal(before - cost, world.GetInventory().HC);
            // The server is polled until it shows the same cost spent.
            cafe.Until(() => ServerHC() == serverBefore - cost);
            cafe.NoErrors();
        }

        [Fact]
        public void HurryingWithoutEnoughHCPromptsToBuyAndSpendsNothing()
        {
            DeliveryInstance delivery = EarnDelivery();
            deliveries.BeginEarnedDeliveryCountdown(delivery);
            DeliverySlot slot = OpenSlot();
            // Saved so that the finally block restores the balance for later tests, even if an
            // assertion fails.
            long saved = world.GetInventory().HC;
            world.GetInventory().HC = 0;
            try
            {
                Tap(slot, Basket, 10);
                // With HC at zero, the taps end in a buy-more dialog instead of a spend; the
                // assertions check that HC, the timer and the openable state stay unchanged.
                Tap(slot, Basket);

                Assert.True(cafe.Get<ModalDialogueController>().ContainsOrIsShowingDialogueOfType<PurchaseMoreCurrencyBase>());
                Assert.Equal(0, world.GetInventory().HC);
                Assert.True(delivery.TimerIsCountingDown);
                Assert.False(delivery.IsOpenable);
            }
            finally
            {
                world.GetInventory().HC = saved;
            }
        }

        [Fact]
        public void OpeningADeliveryGivesItsContentsAndRevealsACardForEach()
        {
            DeliveryInstance delivery = EarnDelivery();
            // Makes the delivery openable at once without spending HC through the card.
            deliveries.SpeedUpDelivery(delivery);
            DeliverySlot slot = OpenSlot();
            long sc = world.GetInventory().SC;
            // Read before opening, because opening removes the delivery from EarnedDeliveries.
            int scInBasket = deliveries.GetAmountOfFishInDeliveryInstance(delivery);

            // Tapping the arrived basket opens it, pays its SC and shows the reward screen.
            Tap(slot, "BasketArrived", 10);

            Assert.Empty(deliveries.EarnedDeliveries);
            Assert.Equal(sc + scInBasket, world.GetInventory().SC);
            Assert.True(cafe.Get<DeliveryController>().RewardsShowing);
            DeliveryRewardContainer rewards = cafe.Get<DeliveryRewardContainer>();
            // Three parents up from the card container is the reward screen root that is switched
            // on and off.
            Transform root = rewards.transform.parent.parent.parent;
            Assert.True(root.gameObject.activeSelf);

            // Waits 90 frames, then an upward drag of 300 from the fast-forward button opens the
            // basket.
            cafe.Run("frames 90", "drag " + RewardScreen + "FastForwardButton +0,+300");      // a swipe up opens the basket
            GameObject close = root.Find("Close").gameObject;
            // The loop is capped at 300 taps, so a reveal that never finishes fails the assertion
            // below instead of hanging.
            for (int i = 0; i < 300 && !close.activeSelf; i++)
            {
                cafe.Run("tap " + RewardScreen + "FastForwardButton");      // a tap hurries the card on
            }
            Assert.True(close.activeSelf);
            // One revealed card for each reward card the manager holds.
            Assert.Equal(deliveries.DeliveryRewardCards.Count, rewards.GetComponentsInChildren<DeliveryRewardCard>().Length);

            cafe.Run("tap " + RewardScreen + "Close", "frames 10");
            // Closing hides the screen and clears the RewardsShowing flag.
            Assert.False(root.gameObject.activeSelf);
            Assert.False(cafe.Get<DeliveryController>().RewardsShowing);
            cafe.NoErrors();
        }

        /// <summary>Free deliveries begin at level 3; none is waiting and the last one arrived now.</summary>
        void ReadyForFreeDeliveries()
        {
            // XP is added only below level 3, and any dialogs the gain raises are closed so they
            // do not block later taps.
            if (inventory.GetPlayerLevel() < 3)
            {
                inventory.ModifyCurrency(Currency.XP, 50);
                cafe.CloseDialogs();
            }
            foreach (DeliveryInstance free in deliveries.FreeDeliveries.ToList())
            {
                // Loops over a ToList copy while removing, as the constructor does.
                world.RemoveFreeDelivery(free);
            }
            // With the last arrival set to now, the next free delivery is a full interval away.
            world.GetFreeDeliveryTrackerInstance().LastDeliveryArrivedTime = cafe.Get<TimeManager>().GetTime();
            cafe.Run("frames 5");
            Assert.Empty(deliveries.FreeDeliveries);
        }

        [Fact]
        public void FreeDeliveriesArriveEveryThreeHoursAndTheShopButtonOpensOne()
        {
            ReadyForFreeDeliveries();

            // 3.1 hours is one three-hour interval plus a margin, so exactly one delivery arrives.
            cafe.Get<TimeManager>().CheatTime(TimeSpan.FromHours(3.1));
            cafe.Run("frames 5");
            DeliveryInstance free1 = Assert.Single(deliveries.FreeDeliveries);
            long sc = world.GetInventory().SC;

            // The shop button claims the waiting free delivery and pays its SC.
            cafe.Run("tap " + Menu + "ShopButton", "frames 10");

            Assert.Empty(deliveries.FreeDeliveries);
            Assert.Equal(sc + deliveries.GetAmountOfFishInDeliveryInstance(free1), world.GetInventory().SC);
            Assert.True(cafe.Get<DeliveryController>().RewardsShowing);
            // Hidden so the reward screen does not cover the next test.
            cafe.Get<DeliveryController>().HideRewards();
            cafe.NoErrors();
        }

        [Fact]
        public void FreeDeliveriesStopAtTheCapAndAClaimFromAFullListRestartsTheClock()
        {
            ReadyForFreeDeliveries();
            TimeManager clock = cafe.Get<TimeManager>();

            // 9.5 hours would bring three deliveries, but only two are kept.
            clock.CheatTime(TimeSpan.FromHours(9.5));       // three deliveries' time, but a non-member holds two
            cafe.Run("frames 5");
            Assert.Equal(2, deliveries.FreeDeliveries.Count);

            // Claiming from a full list restarts the clock from the claim.
            Assert.True(deliveries.AttemptToClaimNextFreeDelivery());
            cafe.Get<DeliveryController>().HideRewards();
            cafe.Run("frames 5");
            Assert.Single(deliveries.FreeDeliveries);
            // More than 2.9 hours remain, rather than the half hour left over from the 9.5 hours.
            Assert.True(deliveries.GetTimeUntilNextFreeDelivery() > TimeSpan.FromHours(2.9));

            // A new full interval brings the list back to two.
            clock.CheatTime(TimeSpan.FromHours(3.1));
            cafe.Run("frames 5");
            Assert.Equal(2, deliveries.FreeDeliveries.Count);
            cafe.NoErrors();
        }
    }
}
