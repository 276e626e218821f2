/*
 * Checks the running timed event through the shared Cafe fixture: its panel, event currency earned
 * from opened baskets, milestone claims that pay a basket or a cat, and the payout when it ends.
 * The constructor raises the player to level 6 when needed and clears the screen. OpenABasket
 * earns, speeds up and claims a delivery, so its reward cards appear in
 * DeliveryManager.DeliveryRewardCards. OpenPanel taps the side button only when the panel is
 * hidden. Tests that change the level, currency or clock undo the change in finally blocks and
 * call GameStarted again, so the event is active for later tests.
 */
using System;
using System.Linq;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.Delivery;
using CatCafe.UI.InGameEvent;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Timed events (the data runs EVENT_001, a regular event, now): taking part and earning event currency from
    /// baskets, and claiming a milestone's reward.
    /// </summary>
    public class EventTests : IClassFixture<Cafe>
    {
        /// <summary>
        /// Scene path prefix of the event panel, joined with relative paths in PanelText and the
        /// claim taps.
        /// </summary>
        const string Panel = "Canvas/InGameEventPanel/";
        readonly Cafe cafe;
        readonly IGEventManager events;
        readonly InventoryManager inventory;

        public EventTests(Cafe cafe)
        {
            this.cafe = cafe;
            events = cafe.Get<IGEventManager>();
            inventory = cafe.Get<InventoryManager>();
            // Events begin at level 5; their button shows from level 6.
            if (inventory.GetPlayerLevel() < 6)
            {
                // Adds XP only below level 6, so a later test instance using the same fixture does
                // not level the player again.
                inventory.ModifyCurrency(Currency.XP, 640);
            }
            cafe.ClearScreen();
        }

        /// <summary>Earns a delivery with hearts and opens it at once, as a hurried one is opened.</summary>
        void OpenABasket()
        {
            foreach (DeliveryInstance old in cafe.Get<DeliveryManager>().EarnedDeliveries.ToList())
            {
                // Clears old deliveries so the rack has room and LastEarnedDelivery is the one
                // just earned.
                cafe.Get<WorldManager>().RemoveEarnedDelivery(old);
            }
            inventory.ModifyCurrency(Currency.Hearts, inventory.GetHeartsNeeded());
            DeliveryInstance delivery = cafe.Get<DeliveryManager>().LastEarnedDelivery;
            cafe.Get<DeliveryManager>().SpeedUpDelivery(delivery);
            // Claims the delivery straight after the speed-up, skipping the card UI; the claim
            // fills DeliveryRewardCards, which the tests read.
            cafe.Get<DeliveryManager>().ClaimEarnedDelivery(delivery);
        }

        /// <summary>The event button's tap; the panel also opens by itself when a reward is reached.</summary>
        void OpenPanel()
        {
            // The panel may already have opened by itself, so the button is tapped only when it is
            // hidden.
            if (!cafe.Get<IGEventController>().IsShowing)
            {
                cafe.Run("tap SideButtonsCanvas/SideButtonsPanel/InGameEventButtonRoot/Button", "frames 30");
            }
        }

        string PanelText(string path)
        {
            return Cafe.Text(Panel + path);
        }

        [Fact]
        public void TheRunningEventShowsItsPanelAndOpenedBasketsEarnItsCurrency()
        {
            Assert.True(events.EventIsActive);
            Assert.Equal("EVENT_001", events.ActiveIGEvent.ID);

            OpenPanel();
            Assert.True(cafe.Get<IGEventController>().IsShowing);
            Assert.Equal("Catnip festival", PanelText("Content/Title"));
            int before = events.CurrentEventCurrencyQuantity;
            // The counter shows the current event currency as a plain number.
            Assert.Equal(before.ToString(), PanelText("Content/ScoreSection/CurrencyCounter/CurrencyValue"));

            OpenABasket();
            cafe.Run("frames 10");

            // When an event is active, the first reward card holds the event currency.
            DeliveryRewardBase card = cafe.Get<DeliveryManager>().DeliveryRewardCards[0];
            Assert.Equal(Currency.EventCurrency, card.Currency);
            int sc = cafe.Get<DeliveryManager>().DeliveryRewardCards.Where(c => c.Currency == Currency.SC).Sum(c => c.Amount);
            // The event amount must fall between 80% and 120% of the basket's SC, truncated to
            // whole numbers; for example, 100 SC allows 80 to 120.
            Assert.InRange(card.Amount, (int)(sc * 0.8f), (int)(sc * 1.2f));
            Assert.Equal(before + card.Amount, events.CurrentEventCurrencyQuantity);
            // The panel counter follows the new total.
            Assert.Equal(events.CurrentEventCurrencyQuantity.ToString(), PanelText("Content/ScoreSection/CurrencyCounter/CurrencyValue"));
            cafe.Get<DeliveryController>().HideRewards();
            cafe.NoErrors();
        }

        [Fact]
        public void BelowLevelFiveThereIsNoEventAndBasketsEarnNoEventCurrency()
        {
            InventoryInstance saved = cafe.Get<WorldManager>().GetInventory();
            int level = saved.Level;
            // Kept so the test can check that nothing was added while the event was inactive.
            int currency = events.CurrentEventCurrencyQuantity;
            try
            {
                saved.Level = 4;
                // GameStarted checks the level again, and at 4 no event runs.
                events.GameStarted();
                Assert.False(events.EventIsActive);

                OpenABasket();
                cafe.Run("frames 10");
                // No card pays event currency while no event runs.
                Assert.DoesNotContain(cafe.Get<DeliveryManager>().DeliveryRewardCards, c => c.Currency == Currency.EventCurrency);
                Assert.Equal(currency, events.CurrentEventCurrencyQuantity);
                cafe.Get<DeliveryController>().HideRewards();
            }
            finally
            {
                saved.Level = level;
                // The level is restored and GameStarted called again, so the event is active for
                // later tests.
                events.GameStarted();
            }
            Assert.True(events.EventIsActive);
            Assert.Equal(currency, events.CurrentEventCurrencyQuantity);
            cafe.NoErrors();
        }

        [Fact]
        public void AReachedMilestoneIsClaimedOnceFromThePanelAndGivesItsBasket()
        {
            // The first RewardItem in the list, which is the first tier.
            const string claim = Panel + "Content/RewardsSection/RewardList/RewardItem/ClaimButton";     // the first tier's
            string reward = events.ActiveIGEvent.TierRewards[0];
            Assert.StartsWith("BASK_", reward);
            // The first tier must not be reached yet, or the first checks below would not hold.
            Assert.True(events.CurrentEventCurrencyQuantity < events.ActiveIGEvent.TierTargets[0]);
            OpenPanel();
            Assert.False(EngineHost.FindPath(claim).activeSelf);
            // Called directly because the button is hidden; before the target is reached it
            // unlocks nothing.
            cafe.Get<IGEventPanel>().GetComponentsInChildren<RewardItem>()[0].ClaimClick();      // not reached yet: nothing
            Assert.False(events.HasPlayerUnlockedReward(0));

            // Adds exactly the shortfall to the first target, for example 40 when the target is
            // 100 and 60 is held.
            inventory.ModifyCurrency(Currency.EventCurrency, events.ActiveIGEvent.TierTargets[0] - events.CurrentEventCurrencyQuantity);
            cafe.Run("frames 5");
            Assert.True(EngineHost.FindPath(claim).activeSelf);
            long sc = inventory.GetCurrency(Currency.SC);

            cafe.Run("tap " + claim + "/ButtonBacking", "frames 10");

            Assert.True(events.HasPlayerUnlockedReward(0));
            Assert.True(cafe.Get<DeliveryController>().RewardsShowing);
            // SC of the basket that the tier's reward ID stands for, the amount the claim must
            // pay.
            int basketSC = cafe.Get<DeliveryManager>().GetAmountOfFishInDeliveryInstance(cafe.Get<DeliveryManager>().GetInstantBasket(reward));
            Assert.Equal(sc + basketSC, inventory.GetCurrency(Currency.SC));
            cafe.Get<DeliveryController>().HideRewards();
            cafe.Run("frames 5");
            // Once claimed, the tier hides its claim button.
            Assert.False(EngineHost.FindPath(claim).activeSelf);

            // A second direct claim must neither open the rewards nor pay again.
            cafe.Get<IGEventPanel>().GetComponentsInChildren<RewardItem>()[0].ClaimClick();      // a second claim gives nothing
            Assert.False(cafe.Get<DeliveryController>().RewardsShowing);
            Assert.Equal(sc + basketSC, inventory.GetCurrency(Currency.SC));
            cafe.NoErrors();
        }

        [Fact]
        public void TheTopMilestonesCatIsClaimedIntoTheCafe()
        {
            // The last tier's reward is a cat that a new player does not own.
            const int top = 5;
            // Index 5 is the sixth and last tier.
            Assert.Equal("CAT_020", events.ActiveIGEvent.TierRewards[top]);
            WorldManager world = cafe.Get<WorldManager>();
            Assert.Null(world.GetCatForItemID("CAT_020"));
            // SumOfTargets gives the total currency needed for the top tier; subtracting what is
            // held gives the amount to add.
            int reach = events.SumOfTargets(top, events.NumCompletions) - events.CurrentEventCurrencyQuantity;
            inventory.ModifyCurrency(Currency.EventCurrency, reach);
            try
            {
                cafe.Run("frames 30");
                OpenPanel();
                // The [5] index in the path picks the sixth reward item.
                cafe.Run("tap " + Panel + "Content/RewardsSection/RewardList/RewardItem[" + top + "]/ClaimButton/ButtonBacking", "frames 10");

                // The cat comes into the café, once.
                CatInstance cat = world.GetCatForItemID("CAT_020");
                Assert.NotNull(cat);
                Assert.True(cat.IsInWorld);
                // Exactly one cat behaviour in the scene and one cat record, so the claim adds the
                // cat only once.
                Assert.Single(UnityEngine.Object.FindObjectsOfType<CatBehaviour>(), c => c.ItemInstance == cat);
                Assert.Single(world.GetAllCats(), c => c.ItemID == "CAT_020");
            }
            finally
            {
                // Removes the added currency again so later tests see their old totals.
                events.AddEventCurrency(-reach);
                cafe.CloseDialogs();
            }
            cafe.NoErrors();
        }

        [Fact]
        public void WhenTheEventEndsItsReachedRewardsArePaidAndItsButtonHides()
        {
            TimeManager clock = cafe.Get<TimeManager>();
            // One minute past the event's end.
            TimeSpan toEnd = events.GetTimeLeftForCurrentEvent() + TimeSpan.FromMinutes(1);
            // The first of the six tiers not yet unlocked; First throws if all of them are.
            int tier = Enumerable.Range(0, 6).First(i => !events.HasPlayerUnlockedReward(i));
            // Fills the currency up to that tier so it is reached but not claimed before the event
            // ends.
            inventory.ModifyCurrency(Currency.EventCurrency, events.SumOfTargets(tier, events.NumCompletions) - events.CurrentEventCurrencyQuantity);
            try
            {
                clock.CheatTime(toEnd);
                cafe.Run("frames 5");

                Assert.False(events.EventIsActive);
                Assert.Null(events.ActiveIGEvent);
                Assert.False(EngineHost.FindPath("SideButtonsCanvas/SideButtonsPanel/InGameEventButtonRoot/Button").activeInHierarchy);
                // Some modal dialog is showing for the end of the event.
                Assert.True(cafe.Get<ModalDialogueController>().ContainsOrIsShowingDialogueOfType<ModalDialogueBase>());
                // The reached tier is recorded as paid in the saved event status.
                Assert.Contains(tier, cafe.Get<WorldManager>().GetIGEventStatus().RewardsClaimedIndices);
            }
            finally
            {
                // A negative span winds the clock back; GameStarted then brings the event back.
                clock.CheatTime(-toEnd);
                events.GameStarted();
            }
            cafe.NoErrors();
        }
    }
}
