using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe;
using CatCafe.AI;
using CatCafe.Animators;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.CustomScrollRect;
using CatCafe.UI.Minigame;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A minigame is offered and opened; making coffee, salad, sundae, smoothie and waffles for a customer,
    /// brushing the cat, giving it a treat, cleaning paw prints or a coffee spill (and the hairball game), opening the
    /// compartments; each won game pays its reward and closes. The rules: wrong ingredients, offers that run out, what
    /// the compartments cost.
    /// </summary>
    public class MinigameTests : IClassFixture<Cafe>
    {
        const string Container = "Canvas/MinigameContainer";
        readonly Cafe _cafe;
        readonly MinigameManager _minigames;
        readonly InventoryManager _inventory;
        readonly CatInstance _cat;

        public MinigameTests(Cafe cafe)
        {
            _cafe = cafe;
            _minigames = cafe.Get<MinigameManager>();
            _inventory = cafe.Get<InventoryManager>();
            WorldManager world = cafe.Get<WorldManager>();
            if (_cafe.AdoptFirstCat(30))
            {
                // The first cat walks in soon after.
                _cafe.ClockUntil(() => world.GetAllCats().Any(c => c.Level > 0 && c.Behaviour != null));
            }
            _cat = world.GetAllCats().Single(c => c.Level > 0);
        }

        [Fact]
        public void TheTimerOffersTheRewardChestOnTheFloorAndATapOpensIt()
        {
            while (_inventory.GetPlayerLevel() < 4f)
            {
                _inventory.ModifyCurrency(Currency.XP, _inventory.GetXPRequiredForNextLevel());
            }
            _cafe.Run("frames 60");
            for (int i = 0; i < 5 && EngineHost.FindPath("Canvas/ModalDialogueContainer/ModalLevelUpDialoguePanel").activeSelf; i++)
            {
                _cafe.Run("key Escape", "frames 20");
            }

            // The chest comes back a cadence after the last one, then after a few seconds' delay.
            _cafe.Cheat(TimeSpan.FromSeconds(_cafe.Get<DataManager>().MinigameSettingsDB.Items.Single(s => s.Type == MinigameType.OpenCompartments).Cadence));
            _cafe.ClockUntil(() => Chest() != null);
            _cafe.Run("frames 10");
            Assert.True(Chest().ThoughtBubble.gameObject.activeInHierarchy);
            _cafe.Tap(Chest());
            _cafe.Run("frames 20");

            Assert.NotNull(Game<MinigameOpenCompartments>());
            Assert.True(_minigames.IsMinigameActive);
            Assert.True(EngineHost.FindPath(Container).activeSelf);
            Assert.Null(Chest());
            // Closing it pays nothing.
            long hc = _inventory.GetCurrency(Currency.HC);
            _cafe.Get<MinigameContainer>().CloseButtonClicked();
            _cafe.ClockUntil(() => !EngineHost.FindPath(Container).activeSelf);
            Assert.False(_minigames.IsMinigameActive);
            Assert.Equal(hc, _inventory.GetCurrency(Currency.HC));
            Assert.Empty(_cafe.Errors);
            // The dev menu's switch: no other minigame is offered by the timers during the other tests.
            UnityEngine.Object.FindObjectOfType<DebugCommands>().StopMinigamesHandler();
        }

        [Fact]
        public void CoffeeOfferedToAServedCustomerIsMadeToOrderAndPays()
        {
            CustomerInstance customer = WaitingCustomer();
            CustomerAI ai = (CustomerAI)customer.Behaviour.AI;
            _cafe.Tap(customer.Behaviour);
            Assert.True(ai.CanStartCatInteraction(_cat));
            ai.StartCatInteraction(_cat);
            _cafe.ClockUntil(() => ai.CurrentAction == CustomerAction.InteractWithCat);
            long hc = _inventory.GetCurrency(Currency.HC);

            _minigames.StartMinigame(customer, MinigameType.Coffee);
            _cafe.Run("frames 5");
            Assert.True(ai.CanRunMinigame && ai.IsThoughtBubbleActive());
            _cafe.Tap(customer.Behaviour);
            _cafe.Run("frames 20");
            MakeTheOrder(Game<MinigameMakeCoffee>());

            Paid(hc);
            // The session goes on to its end; the customer pays and leaves.
            _cafe.Cheat(TimeSpan.FromMinutes(5));
            _cafe.ClockUntil(() => !_cafe.Get<WorldManager>().GetAllCustomersInWorld().Contains(customer));
        }

        [Fact]
        public void MakingTheSaladTheCustomerOrderedAfterACoffeeShowsItsTitleAndPays()
        {
            // A served order hides the title; the next game shows its own and lets the finger in.
            PlayForACustomer<MinigameMakeCoffee>(MinigameType.Coffee);
            PlayForACustomer<MinigameMakeSalad>(MinigameType.MakeSalad);
        }

        [Fact]
        public void MakingTheSundaeTheCustomerOrderedPays()
        {
            PlayForACustomer<MinigameMakeSundae>(MinigameType.MakeSundae);
        }

        [Fact]
        public void MakingTheSmoothieTheCustomerOrderedPays()
        {
            PlayForACustomer<MinigameMakeSmoothie>(MinigameType.MakeSmoothie);
        }

        [Fact]
        public void MakingTheWafflesTheCustomerOrderedPays()
        {
            PlayForACustomer<MinigameMakeWaffles>(MinigameType.MakeWaffles);
        }

        [Fact]
        public void BrushingTheCatOfferingItUntilCleanPays()
        {
            long hc = _inventory.GetCurrency(Currency.HC);
            OpenForTheCat(MinigameType.Brush);

            MinigameBrushCat game = Game<MinigameBrushCat>();
            Rub(game.GetComponentInChildren<MinigameBrushCatMGCat>());
            Assert.Equal(1f, game.CurrentProgress);
            Paid(hc);
        }

        [Fact]
        public void ATreatPickedSinksItsBoxAndDraggedOntoACatPays()
        {
            long hc = _inventory.GetCurrency(Currency.HC);
            OpenForTheCat(MinigameType.GiveCatTreat);

            // A treat picked sinks and darkens its box; let go away from the cats, the box comes back up.
            MinigameGiveCatTreat game = Game<MinigameGiveCatTreat>();
            TreatMGTreatBox box = game.GetComponentInChildren<TreatMGTreatBox>();
            UnityEngine.UI.Image image = box.GetComponent<UnityEngine.UI.Image>();
            _cafe.Drag(box, "+0,+300");
            _cafe.Run("frames 12");
            Assert.Equal(-121.775f, ((RectTransform)box.transform).anchoredPosition.y, 3);
            Assert.Equal(Color.white, image.color);

            _cafe.Drag(box, game.transform.Find("MainContainer/CatContainer/Cat1"));
            Paid(hc);
        }

        [Fact]
        public void ScrubbingAwayTheMessTheCatLeftPays()
        {
            long hc = _inventory.GetCurrency(Currency.HC);
            _minigames.StartMinigame(_cat, MinigameType.CleanPawPrints);
            _cafe.Run("frames 10");
            MinigameInitiator mess = UnityEngine.Object.FindObjectsOfType<MinigameInitiator>().Single(i => i.ReferenceInstance == _cat);
            _cafe.Tap(mess);
            _cafe.Run("frames 20");

            // Paw prints, or now and then a coffee spill: the same scrubbing, on other art.
            MinigameCleanPawPrints game = Game<MinigameCleanPawPrints>();
            Assert.Equal(mess.CleaningMGType == CleaningMGType.Paws ? typeof(MinigameCleanPawPrints) : typeof(MinigameCleanCoffee), game.GetType());
            Rub(game.GetComponentInChildren<PawPrintsMGPaws>());
            Assert.True(game.CurrentProgress >= 1f);
            Paid(hc);
        }

        [Fact]
        public void TheHairballGameCanBeMadeAndRubbedCleanThoughNothingOffersIt()
        {
            long hc = _inventory.GetCurrency(Currency.HC);
            _minigames.CreateMinigame(new MinigameInitiatorInstance { MinigameType = MinigameType.ScrubHairball });
            _cafe.Run("frames 20");

            Rub(Game<MinigameCleanHairball>().GetComponentInChildren<HairballMGHairball>());
            Assert.Equal(1f, Game<MinigameCleanHairball>().CurrentProgress);
            Paid(hc);
        }

        [Fact]
        public void TheFirstCompartmentIsFreeWithNoVideoToWatchTheNextCostsHCAndAnItemPaysNoHC()
        {
            MinigameOpenCompartments game = OpenChest();
            MGCompartment sc = Compartment(game, Currency.SC);
            MGCompartment item = game.GetComponentsInChildren<MGCompartment>().Single(c => c.RewardInstance.ItemType == ItemType.CatUpgradeItem);
            string itemId = item.RewardInstance.ItemID;
            long scHeld = _inventory.GetCurrency(Currency.SC);
            long itemsHeld = _inventory.GetCatUpgradeItemQuantityForID(itemId);
            long hc = _inventory.GetCurrency(Currency.HC);

            _cafe.Tap(sc);
            _cafe.ClockUntil(() => _inventory.GetCurrency(Currency.SC) == scHeld + sc.RewardInstance.Quantity && Button("VideoButtonHolder").activeSelf);
            _cafe.Tap(item);
            _cafe.Run("frames 60");
            Assert.Equal(itemsHeld, _inventory.GetCatUpgradeItemQuantityForID(itemId));
            // The rewarded-video stand-in never has an ad, so the extra compartment is bought with HC.
            Assert.False(_cafe.Get<VideoPlayer>().IsVideoAvailable);
            int cost = _cafe.Get<DataManager>().CompartmentMinigameDataDB.Items[0].ButtonCost[0];
            Assert.Contains("\"" + cost + "\"", _cafe.Run("dump " + Container + "/VideoMinigameExtraUI/VideoButtonHolder"));
            _cafe.Run("tap " + Container + "/VideoMinigameExtraUI/VideoButtonHolder");
            _cafe.Tap(item);
            _cafe.ClockUntil(() => _inventory.GetCatUpgradeItemQuantityForID(itemId) == itemsHeld + item.RewardInstance.Quantity && Button("ContinueButtonHolder").activeSelf);
            _cafe.Run("tap " + Container + "/VideoMinigameExtraUI/ContinueButtonHolder");
            _cafe.ClockUntil(() => !EngineHost.FindPath(Container).activeSelf);

            // Continuing closes the chest without the minigame reward; the item pays no HC.
            Assert.Equal(hc - cost, _inventory.GetCurrency(Currency.HC));
            Assert.False(_minigames.IsMinigameActive);
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void AWrongIngredientIsRefusedAndAnUnfinishedOrderCannotBeServed()
        {
            _minigames.CreateMinigame(WaitingCustomer(), MinigameType.Coffee);
            _cafe.Run("frames 20");
            MinigameMakeCoffee game = Game<MinigameMakeCoffee>();
            Drink drink = game.GetComponentInChildren<Drink>();
            ServeCustomerMGDraggable[] pieces = game.GetComponentsInChildren<ServeCustomerMGDraggable>();
            // No drink takes all four ingredients.
            ServeCustomerMGDraggable wrong = pieces.First(d => !game.ingredientsNeeded.Contains((MinigameMakeCoffee.Ingredient)d.myIngredient));
            ServeCustomerMGDraggable right = pieces.First(d => d.myIngredient == (int)game.ingredientsNeeded[0]);

            _cafe.Drag(wrong, drink);
            Assert.Empty(drink.contents);
            Assert.True(game.transform.Find("Window/Table/WrongFeedback").gameObject.activeSelf);
            _cafe.Drag(drink, game.CustomerOrderCard);
            _cafe.Run("frames 10");
            Assert.True(_minigames.IsMinigameActive);
            // An ingredient goes in once.
            _cafe.Drag(right, drink);
            _cafe.Drag(right, drink);
            Assert.Single(drink.contents);
            Assert.Equal(game.ingredientsNeeded.Count - 1, game.CustomerOrderCard.Needs.Count);

            // Leaving without finishing pays nothing.
            long hc = _inventory.GetCurrency(Currency.HC);
            _minigames.DestroyMinigame(false);
            _cafe.ClockUntil(() => !EngineHost.FindPath(Container).activeSelf);
            Assert.Equal(hc, _inventory.GetCurrency(Currency.HC));
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void AnOfferNotTakenInTimeEndsAndATapThenOpensNothing()
        {
            _minigames.StartMinigame(_cat, MinigameType.Brush);
            _cafe.Run("frames 5");
            Assert.True(_minigames.IsMinigameWaitingToStart);

            _cafe.Cheat(TimeSpan.FromSeconds(30));
            _cafe.Run("frames 5");
            _cafe.Tap(_cat.Behaviour);
            _cafe.Run("frames 20");

            Assert.False(_minigames.IsMinigameWaitingToStart);
            Assert.False(_minigames.IsMinigameActive);
            Assert.Null(Game<MinigameBase>());
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void EachFurtherCompartmentCostsMoreHCAndIsRefusedWhenThePlayerCannotPay()
        {
            MinigameOpenCompartments game = OpenChest();
            int[] costs = _cafe.Get<DataManager>().CompartmentMinigameDataDB.Items[0].ButtonCost;
            MGCompartment[] compartments = game.GetComponentsInChildren<MGCompartment>();
            List<long> spent = new List<long>();
            InventoryManager.OnCurrencyModifiedHandler record = r =>
            {
                if (r.TransactionInstance.Currency == Currency.HC && r.TransactionInstance.Delta < 0)
                {
                    spent.Add(-r.TransactionInstance.Delta);
                }
            };
            _inventory.OnCurrencyModified += record;

            _cafe.Tap(compartments[0]);
            for (int i = 1; i < 3; i++)
            {
                _cafe.ClockUntil(() => Button("VideoButtonHolder").activeSelf);
                _cafe.Run("tap " + Container + "/VideoMinigameExtraUI/VideoButtonHolder");
                _cafe.Tap(compartments[i]);
            }
            _cafe.ClockUntil(() => Button("VideoButtonHolder").activeSelf);
            Assert.Equal(new long[] { costs[0], costs[1] }, spent);
            // Short of the third price (once the last reward has landed): refused, nothing spent, the last compartment stays shut.
            _cafe.Run("frames 60");
            _inventory.ModifyCurrency(Currency.HC, costs[2] - 1 - _inventory.GetCurrency(Currency.HC));
            spent.Clear();
            _cafe.Run("tap " + Container + "/VideoMinigameExtraUI/VideoButtonHolder");
            Assert.Equal(_cafe.Get<LocalizationManager>().GetString("NEED_HC"), UnityEngine.Object.FindObjectOfType<CatCafe.UI.Effects.FloatyTextBehaviour>().Text);
            _cafe.Tap(compartments[3]);
            _cafe.Run("frames 90");
            _inventory.OnCurrencyModified -= record;

            Assert.Empty(spent);
            Assert.Equal(0, game.CanOpenCompartment);
            Assert.True(Button("VideoButtonHolder").activeSelf);
            _cafe.Run("tap " + Container + "/VideoMinigameExtraUI/ContinueButtonHolder");
            _cafe.ClockUntil(() => !EngineHost.FindPath(Container).activeSelf);
            Assert.Empty(_cafe.Errors);
        }

        /// <summary>The chest as the timer offers it, tapped open.</summary>
        MinigameOpenCompartments OpenChest()
        {
            _minigames.StartOpenCompartmentsMinigame();
            _cafe.ClockUntil(() => Chest() != null);
            _cafe.Run("frames 10");
            _cafe.Tap(Chest());
            _cafe.Run("frames 60");
            return Game<MinigameOpenCompartments>();
        }

        static MGCompartment Compartment(MinigameOpenCompartments game, Currency currency)
        {
            return game.GetComponentsInChildren<MGCompartment>().Single(c => c.RewardInstance.ItemType != ItemType.CatUpgradeItem && c.RewardInstance.Currency == currency);
        }

        static GameObject Button(string name)
        {
            return EngineHost.FindPath(Container + "/VideoMinigameExtraUI/" + name);
        }

        /// <summary>Offers the minigame on the cat, as the timers do, and taps the cat.</summary>
        void OpenForTheCat(MinigameType type)
        {
            _minigames.StartMinigame(_cat, type);
            _cafe.Run("frames 5");
            Assert.True(((CatAI)_cat.Behaviour.AI).BehaviourThoughtBubble.isActiveAndEnabled);
            _cafe.Tap(_cat.Behaviour);
            _cafe.Run("frames 20");
        }

        /// <summary>Opens the minigame for a waiting customer, as a tap on the customer offering it does, and makes the order.</summary>
        void PlayForACustomer<T>(MinigameType type) where T : ServeCustomerMinigame
        {
            long hc = _inventory.GetCurrency(Currency.HC);
            _minigames.CreateMinigame(WaitingCustomer(), type);
            _cafe.Run("frames 20");
            Assert.Equal(Game<T>().TitleText, Cafe.TextAt(Container + "/TitleText/Text"));
            Assert.False(Cafe.Shown(Container + "/InputBlocker"));
            MakeTheOrder(Game<T>());
            Paid(hc);
        }

        /// <summary>Drops each ingredient the order card still lists on the drink, bowl, glass, blender or plate, and that on the order.</summary>
        void MakeTheOrder(ServeCustomerMinigame game)
        {
            Component target = (Component)game.GetComponentInChildren<IServeCustomerDropTarget>();
            for (int i = 0; i < 4 && game.CustomerOrderCard.Needs.Count > 0; i++)
            {
                int need = game.CustomerOrderCard.Needs[0];
                _cafe.Drag(game.GetComponentsInChildren<ServeCustomerMGDraggable>().Single(d => d.myIngredient == need), target);
            }
            Assert.Empty(game.CustomerOrderCard.Needs);
            _cafe.Drag(target, game.CustomerOrderCard);
        }

        /// <summary>A finger pressed on the middle of the object and rubbed to one side, then to the other.</summary>
        void Rub(Component target)
        {
            _cafe.Drag(target, "+45,+0");
            _cafe.Drag(target, "+-45,+0");
        }

        /// <summary>The won minigame celebrates, pays its HC reward and closes.</summary>
        void Paid(long hc)
        {
            long reward = _cafe.Get<DataManager>().MiscConfigDB.Items[0].KittenCurrencyRewardMinigame;
            _cafe.ClockUntil(() => !EngineHost.FindPath(Container).activeSelf && _inventory.GetCurrency(Currency.HC) == hc + reward);
            Assert.False(_minigames.IsMinigameActive);
            Assert.Null(Game<MinigameBase>());
            Assert.Empty(_cafe.Errors);
        }

        /// <summary>The customer waiting for service, after moving the clock on for one to come if there is none.</summary>
        CustomerInstance WaitingCustomer()
        {
            WorldManager world = _cafe.Get<WorldManager>();
            if (!world.GetAllCustomersInWorld().Any(c => !c.HasPaired))
            {
                _cafe.Cheat(TimeSpan.FromSeconds(10));
            }
            _cafe.ClockUntil(() => world.GetAllCustomersInWorld().Any(c => ((CustomerAI)c.Behaviour.AI).CurrentAction == CustomerAction.WaitForService));
            return world.GetAllCustomersInWorld().First(c => ((CustomerAI)c.Behaviour.AI).CurrentAction == CustomerAction.WaitForService);
        }

        MinigameInitiator Chest()
        {
            return UnityEngine.Object.FindObjectsOfType<MinigameInitiator>().SingleOrDefault(i => i.ReferenceInstance == null);
        }

        static T Game<T>() where T : MinigameBase
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

    }

    /// <summary>
    /// Paw prints, in a café of its own with a box to play in: the mess is offered while the cat plays in the box.
    /// </summary>
    public class PawPrintsWhileTheCatPlaysTests : IClassFixture<Cafe>
    {
        const string CardRow = "FurnitureCanvas/FurnitureScrollRectContainer/View/Contents";
        readonly Cafe _cafe;

        public PawPrintsWhileTheCatPlaysTests(Cafe cafe)
        {
            _cafe = cafe;
        }

        [Fact]
        public void TheMessOfferedWhileTheCatPlaysInABoxEndsThePlayAndTheCatGoesOn()
        {
            CatInstance mochi = CatTests.Adopted(_cafe);
            // A box from storage, pulled up from its card (the row swiped until it shows) onto the floor.
            _cafe.Get<FurnitureManager>().GiveFurniture("FURN_123");
            _cafe.CloseDialogs();
            _cafe.Run("tap " + FurnitureTests.FurnitureButton, "frames 30");
            FurnitureCard card = FurnitureTests.Card("FURN_123");
            for (int i = 0; i < 5 && card.transform.position.x > 2f; i++)
            {
                _cafe.Run("drag " + CardRow + "/FurnitureCard[3] +-300,+0", "frames 60");
            }
            _cafe.Drag(card, FurnitureTests.Point(FurnitureTests.Above(card, 2f)));
            _cafe.Run("tap " + FurnitureTests.FurnitureButton, "frames 30");
            InteractiveFurnitureAnimatorBase box = UnityEngine.Object.FindObjectOfType<InteractiveFurnitureBehaviour>().InteractiveFurnitureAnimator;

            // The cat goes to play in the box now and then; what the minigame timer does comes while it plays.
            for (int i = 0; i < 200 && !box.IsInteractingWithCat; i++)
            {
                _cafe.Run("frames 150");
            }
            Assert.True(box.IsInteractingWithCat);
            _cafe.Get<MinigameManager>().StartMinigame(mochi, MinigameType.CleanPawPrints);
            _cafe.Run("frames 30");

            Assert.False(box.IsInteractingWithCat);
            Assert.NotEqual(CatAction.InteractWithFurniture, ((CatAI)mochi.Behaviour.AI).CurrentAction);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<MinigameInitiator>(), i => i.ReferenceInstance == mochi);
            Assert.Empty(_cafe.Errors);
        }
    }
}
