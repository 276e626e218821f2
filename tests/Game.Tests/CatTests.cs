using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.AI;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.CatInfo;
using CatCafe.UI.CatInventory;
using CatCafe.UIControllers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Cats: browsing the collection, a cat's details and paging, adopting or levelling up a cat, topping up upgrade
    /// items, receiving a new cat, the kitten event (a cat's mini-interaction reward: CatMiniInteractionTests, below).
    /// </summary>
    public class CatTests : IClassFixture<Cafe>
    {
        const string CatInventoryButton = "MenuPanelCanvasInstance/ResizableCanvas/MenuPanelRoot/MenuPanel/CatInventoryButton";
        const string CatInfo = "Canvas/CatInfoContainer/Window";
        internal const string LevelUpSection = CatInfo + "/InfoBG/Mask/Container/Content/LevelUpSection";

        readonly Cafe cafe;
        readonly List<TransactionInstance> made;

        public CatTests(Cafe cafe)
        {
            this.cafe = cafe;
            made = cafe.Made;
            made.Clear();
        }

        [Fact]
        public void TheCollectionShowsEveryCatToAdoptOrOwnWithTheOwnedCount()
        {
            OpenCollection(cafe);

            // A card for each cat obtained in the café and not disabled (one is coming soon), bound to the player's cat
            // where there is one.
            WorldManager world = cafe.Get<WorldManager>();
            List<CatInventoryCards> cards = cafe.Get<CatInventoryContainer>().cardInventory;
            Assert.Equal(new[] { "CAT_001", "CAT_002", "CAT_003", "CAT_004", "CAT_005", "CAT_010", "CAT_011", "CAT_012", "CAT_013", "CAT_014" },
                cards.Select(c => c.CatItemData.ID).OrderBy(id => id));
            Assert.All(cards, c => Assert.Equal(world.GetCatForItemID(c.CatItemData.ID), c.ItemInstance));
            Assert.Equal(world.GetAllCats().Count + "/13", EngineHost.FindPath("Canvas/CatInventory/BG/AmountOfCatsHolder/AmountOfCatsTotal").GetComponent<Text>().text);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void ACatsCardOpensItsDetailsWhichPageThroughTheOwnedCatsAndClose()
        {
            cafe.ReachLevel(2);
            Adopted(cafe);
            OpenCollection(cafe);

            // Mochi is adopted; Pepper, unlocked at level 2, waits to be adopted under a hidden name.
            TapCard(cafe, "CAT_003");
            CatInfoContainer details = cafe.Get<CatInfoContainer>();
            Assert.True(cafe.Get<CatInfoController>().IsShowing);
            Assert.Equal("Mochi", CatName());
            cafe.Run("tap " + CatInfo + "/NextCatButton", "frames 10");
            Assert.Equal("CAT_001", details._catInstance.ItemID);
            Assert.Equal("? ? ?", CatName());
            cafe.Run("tap " + CatInfo + "/PreviousCatButton", "frames 10");
            Assert.Equal("Mochi", CatName());

            cafe.Run("tap " + CatInfo + "/CloseButton", "frames 60");
            Assert.False(EngineHost.FindPath("Canvas/CatInfoContainer").activeInHierarchy);
            Assert.True(cafe.Get<CatInventoryController>().IsShowing);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void AdoptingThenLevellingUpSpendsFishItemsAndHeartsAndGivesXP()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            CatInstance mochi = Adopted(cafe);
            Assert.Equal(1, mochi.Level);
            Assert.NotNull(mochi.Behaviour);

            // Level 2 for a common cat: 20 fish, 2 + 1 upgrade items, 10 hearts; 10 XP.
            inventory.ModifyItems(new List<UpgradeItemProxy> { new UpgradeItemProxy("I_UP_C1", 2 - inventory.GetCatUpgradeItemQuantityForID("I_UP_C1")),
                new UpgradeItemProxy("I_UP_C2", 1 - inventory.GetCatUpgradeItemQuantityForID("I_UP_C2")) });
            mochi.UpdateHeartsForLevel(10);
            OpenDetails(cafe, "CAT_003");
            made.Clear();
            cafe.Run("tap " + LevelUpSection + "/LevelUpButton", "frames 120");

            Assert.Equal(2, mochi.Level);
            Assert.Contains(made, t => t.Currency == Currency.SC && t.Delta == -20);
            Assert.Contains(made, t => t.Currency == Currency.XP && t.Delta == 10);
            Assert.Equal(0, inventory.GetCatUpgradeItemQuantityForID("I_UP_C1"));
            Assert.Equal(0, inventory.GetCatUpgradeItemQuantityForID("I_UP_C2"));
            Assert.Equal(0, mochi.HeartsForLevel);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void TopUpBuysTheMissingUpgradeItemsForFish()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            cafe.ReachLevel(3);
            CatInstance mochi = Adopted(cafe);
            List<UpgradeItemProxy> needed = cafe.Get<CatManager>().GetItemRequirementsToUpgradeForCatInstance(mochi);
            inventory.ModifyItems(needed.ConvertAll(i => new UpgradeItemProxy(i.id, -inventory.GetCatUpgradeItemQuantityForID(i.id))));
            OpenDetails(cafe, "CAT_003");

            Assert.True(EngineHost.FindPath(LevelUpSection + "/TopUpItemsButton").activeInHierarchy);
            long price = long.Parse(EngineHost.FindPath(LevelUpSection + "/TopUpItemsButton/Cost/CostValue").GetComponent<Text>().text);
            made.Clear();
            cafe.Run("tap " + LevelUpSection + "/TopUpItemsButton", "frames 30");

            Assert.All(needed, i => Assert.Equal(i.amount, inventory.GetCatUpgradeItemQuantityForID(i.id)));
            Assert.True(price > 0);
            Assert.Contains(made, t => t.Currency == Currency.SC && t.Delta == -price);
            Assert.False(EngineHost.FindPath(LevelUpSection + "/TopUpItemsButton").activeInHierarchy);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void ReachingALevelBringsItsCatToAdoptIntoTheCollection()
        {
            WorldManager world = cafe.Get<WorldManager>();
            cafe.ClearScreen();     // the collection opens afresh below, whatever ran before

            // The Bengal comes at level 3, to be adopted; the Siamese waits for level 4.
            cafe.ReachLevel(3);

            CatInstance bengal = world.GetCatForItemID("CAT_002");
            Assert.NotNull(bengal);
            Assert.Equal(0, bengal.Level);
            Assert.Null(world.GetCatForItemID("CAT_004"));
            OpenCollection(cafe);
            Assert.Equal(bengal, cafe.Get<CatInventoryContainer>().cardInventory.Single(c => c.CatItemData.ID == "CAT_002").ItemInstance);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void TheKittenEventLetsKittensOutForCustomersToHoldUntilItEnds()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            KittenEventManager kittens = cafe.Get<KittenEventManager>();
            CustomerBehaviour customer = WaitingCustomer();
            // Kitten mode on (the data has it off); its currency is earned in customer interactions. The save has had
            // none yet and no minigame, so each cat that comes is offered the first brushing, but no kitten.
            MiscConfigData config = cafe.Get<DataManager>().MiscConfigDB.Items[0];
            config.KittenModeEnabled = 1;
            Assert.Equal(0, cafe.Get<WorldManager>().GetTotalInteractionCount() + cafe.Get<WorldManager>().GetNumMinigamesCompleted());
            inventory.ModifyCurrency(Currency.KittenCurrency, config.KittenModeTarget);

            // The button starts the event: the kitten currency is spent and the box brings five kittens.
            cafe.Run("tap Canvas/KittenEventContainer/KittenEventHUD/KittenEventButton", "frames 300");
            Assert.True(kittens.IsKittenEventActive());
            Assert.Equal(0, inventory.GetCurrency(Currency.KittenCurrency));
            Assert.Equal(5, Object.FindObjectsOfType<KittenBehaviour>().Length);

            // A kitten dropped on the waiting customer is held, and its token comes.
            KittenBehaviour kitten = Object.FindObjectOfType<KittenBehaviour>();
            made.Clear();
            cafe.Drag(kitten, customer);
            cafe.Run("frames 1");
            Assert.IsType<KittenInteractionInstance>(((CustomerAI)customer.AI).InteractionInstance);
            Assert.True(((KittenInstance)kitten.ItemInstance).IsInCustomerInteraction);
            cafe.Run("frames 60");
            Assert.Contains(made, t => t.Currency == Currency.Tokens && t.Delta == KittenInteractionInstance.REWARD_PER_INTERACTION);

            // After 30 seconds the kittens go back, the box leaves and the customer waits for a cat again.
            cafe.Get<TimeManager>().CheatTime(TimeSpan.FromSeconds(31));
            cafe.Run("frames 300");
            Assert.False(kittens.IsKittenEventActive());
            Assert.Null(cafe.Get<WorldManager>().GetTimedEventInstanceForEventType(TimedEventType.KittenEvent));
            Assert.Empty(Object.FindObjectsOfType<KittenBehaviour>());
            Assert.Null(Object.FindObjectOfType<KittenBoxBehaviour>());
            Assert.Null(((CustomerAI)customer.AI).InteractionInstance);
            Assert.False(cafe.Get<MinigameManager>().StopMinigames);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void LevellingUpAndToppingUpAreRefusedWhenShortAndSpendNothing()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            CatManager cats = cafe.Get<CatManager>();
            cafe.ReachLevel(3);
            CatInstance mochi = Adopted(cafe);
            int level = mochi.Level;

            // Without the upgrade items the level-up button is covered and a tap does nothing.
            List<UpgradeItemProxy> needed = cats.GetItemRequirementsToUpgradeForCatInstance(mochi);
            inventory.ModifyItems(needed.ConvertAll(i => new UpgradeItemProxy(i.id, -inventory.GetCatUpgradeItemQuantityForID(i.id))));
            OpenDetails(cafe, "CAT_003");
            made.Clear();
            cafe.Run("tap " + LevelUpSection + "/LevelUpButton", "frames 30");
            Assert.False(cafe.Get<CatInfoContainer>().CanLevelUp);
            Assert.Equal(level, mochi.Level);
            Assert.DoesNotContain(made, t => t.Currency == Currency.SC);

            // Short of fish, the top-up offers more fish and buys nothing.
            long fish = inventory.GetCurrency(Currency.SC);
            inventory.ModifyCurrency(Currency.SC, 1 - fish);
            OpenDetails(cafe, "CAT_003");
            made.Clear();
            cafe.Run("tap " + LevelUpSection + "/TopUpItemsButton", "frames 30");
            Assert.True(EngineHost.FindPath("Canvas/ModalDialogueContainer/PurchaseMoreCurrencyPanel").activeInHierarchy);
            cafe.Run("tap Canvas/ModalDialogueContainer/PurchaseMoreCurrencyPanel/DenyButton", "frames 30");
            Assert.All(needed, i => Assert.Equal(0, inventory.GetCatUpgradeItemQuantityForID(i.id)));

            // With the items and hearts but short of fish, the level-up offers more fish too.
            inventory.ModifyItems(needed);
            mochi.UpdateHeartsForLevel(cats.GetHeartRequirementsToUpgradeForRarityAndLevel(((CatItemData)mochi.Data).Rarity, mochi.Level));
            OpenDetails(cafe, "CAT_003");
            cafe.Run("tap " + LevelUpSection + "/LevelUpButton", "frames 30");
            Assert.True(EngineHost.FindPath("Canvas/ModalDialogueContainer/PurchaseMoreCurrencyPanel").activeInHierarchy);
            cafe.Run("tap Canvas/ModalDialogueContainer/PurchaseMoreCurrencyPanel/DenyButton", "frames 30");

            Assert.Equal(level, mochi.Level);
            Assert.True(cats.HasCatUpgradeItems(mochi));
            Assert.DoesNotContain(made, t => t.Currency == Currency.SC);
            inventory.ModifyCurrency(Currency.SC, fish - 1);
            Assert.Empty(cafe.Errors);
        }

        [Fact]
        public void TheKittenEventNeedsTheWholeTargetAndItsBoxWaitsForTheKittensCustomersHold()
        {
            InventoryManager inventory = cafe.Get<InventoryManager>();
            KittenEventManager kittens = cafe.Get<KittenEventManager>();
            TimeManager time = cafe.Get<TimeManager>();
            CustomerBehaviour customer = WaitingCustomer();
            MiscConfigData config = cafe.Get<DataManager>().MiscConfigDB.Items[0];
            config.KittenModeEnabled = 1;

            // One short of the target, the button does nothing.
            inventory.ModifyCurrency(Currency.KittenCurrency, config.KittenModeTarget - 1 - inventory.GetCurrency(Currency.KittenCurrency));
            cafe.Run("tap Canvas/KittenEventContainer/KittenEventHUD/KittenEventButton", "frames 30");
            Assert.False(kittens.IsKittenEventActive());
            Assert.Equal(config.KittenModeTarget - 1, inventory.GetCurrency(Currency.KittenCurrency));

            // A customer holds three kittens at most.
            inventory.ModifyCurrency(Currency.KittenCurrency, 1);
            cafe.Run("tap Canvas/KittenEventContainer/KittenEventHUD/KittenEventButton", "frames 300");
            time.CheatTime(TimeSpan.FromSeconds(28));
            KittenBehaviour[] all = Object.FindObjectsOfType<KittenBehaviour>();
            foreach (KittenBehaviour kitten in all.Take(4))
            {
                cafe.Drag(kitten, customer);
                cafe.Run("frames 1");
            }
            Assert.Equal(3, all.Count(k => ((KittenInstance)k.ItemInstance).IsInCustomerInteraction));

            // The event ends at 30 seconds; the free kittens go back at once, the held ones when the customer lets them go.
            time.CheatTime(TimeSpan.FromSeconds(3));
            cafe.Run("frames 30");
            Assert.False(kittens.IsKittenEventActive());
            Assert.Equal(3, Object.FindObjectsOfType<KittenBehaviour>().Length);
            Assert.NotNull(Object.FindObjectOfType<KittenBoxBehaviour>());
            time.CheatTime(TimeSpan.FromSeconds(3));
            cafe.Run("frames 300");
            Assert.Empty(Object.FindObjectsOfType<KittenBehaviour>());
            Assert.Null(Object.FindObjectOfType<KittenBoxBehaviour>());
            Assert.Null(cafe.Get<WorldManager>().GetTimedEventInstanceForEventType(TimedEventType.KittenEvent));
            Assert.Empty(cafe.Errors);
        }

        internal static void OpenCollection(Cafe cafe)
        {
            if (!cafe.Get<CatInventoryController>().IsShowing)
            {
                cafe.Run("tap " + CatInventoryButton, "frames 30");
            }
        }

        internal static void TapCard(Cafe cafe, string catId)
        {
            cafe.Tap(Object.FindObjectsOfType<CatInventoryCards>().Single(c => c.CatItemData.ID == catId));
            cafe.Run("frames 30");
        }

        internal static void OpenDetails(Cafe cafe, string catId)
        {
            OpenCollection(cafe);
            TapCard(cafe, catId);
        }

        string CatName()
        {
            return EngineHost.FindPath(CatInfo + "/NamePanel/Name").GetComponent<Text>().text;
        }

        /// <summary>The first cat, adopted from its details as a new player does, if it is not yet.</summary>
        internal static CatInstance Adopted(Cafe cafe)
        {
            CatInstance mochi = cafe.Get<WorldManager>().GetCatForItemID("CAT_003");
            if (mochi.Level == 0)
            {
                OpenDetails(cafe, "CAT_003");
                cafe.Run("tap " + LevelUpSection + "/LevelUpButton", "frames 120");
            }
            cafe.Run("key Escape", "frames 30", "key Escape", "frames 30");
            // It comes into the café; the brushing it first asks for is left to lapse.
            for (int i = 0; i < 10 && (mochi.Behaviour == null || ((CatAI)mochi.Behaviour.AI).CurrentAction == CatAction.WaitForMinigame); i++)
            {
                cafe.Get<TimeManager>().CheatTime(TimeSpan.FromSeconds(5));
                cafe.Run("frames 10");
            }
            return mochi;
        }

        /// <summary>A customer waiting for a cat: the first cat is adopted, then the clock goes on until one waits.</summary>
        CustomerBehaviour WaitingCustomer()
        {
            Adopted(cafe);
            return cafe.WaitForCustomer();
        }

    }

    /// <summary>
    /// A cat's mini-interaction reward, in a café of its own: a minigame left waiting (the paw prints that come after
    /// some minutes of play) holds mini-interactions back until it is played.
    /// </summary>
    public class CatMiniInteractionTests : IClassFixture<Cafe>
    {
        readonly Cafe cafe;

        public CatMiniInteractionTests(Cafe cafe)
        {
            this.cafe = cafe;
        }

        [Fact]
        public void TappingTheTokenAboveAKneadingCatCollectsIt()
        {
            cafe.ReachLevel(3);
            CatInstance mochi = CatTests.Adopted(cafe);

            // What MiniInteractionManager.Tick does every 15 to 25 seconds from player level 3; it passes over a
            // sleeping cat, so the café goes on between tries.
            Assert.True(cafe.Get<MiniInteractionManager>().MiniInteractionsEnabled);
            CatAI ai = (CatAI)mochi.Behaviour.AI;
            for (int i = 0; i < 30 && ai.CurrentAction != CatAction.WaitForMiniInteraction; i++)
            {
                cafe.Get<TimeManager>().CheatTime(TimeSpan.FromSeconds(10));
                cafe.Run("frames 90");
                cafe.Get<MiniInteractionManager>().TriggerNewMiniInteraction();
                cafe.Run("frames 10");
            }
            Assert.Equal(CatAction.WaitForMiniInteraction, ai.CurrentAction);

            List<TransactionInstance> made = new List<TransactionInstance>();
            InventoryManager.OnCurrencyModifiedHandler record = receipt => made.Add(receipt.TransactionInstance);
            cafe.Get<InventoryManager>().OnCurrencyModified += record;
            cafe.Tap(Object.FindObjectOfType<GhostCollectibleBehaviour>());
            cafe.Run("frames 120");
            cafe.Get<InventoryManager>().OnCurrencyModified -= record;
            Assert.Contains(made, t => t.Currency == Currency.Tokens && t.Delta == 1);
            Assert.Null(Object.FindObjectOfType<GhostCollectibleBehaviour>());
            Assert.Empty(cafe.Errors);
        }
    }
}
