/*
 * Checks the customer lifecycle by driving the running game through the shared Cafe fixture:
 * arrival on the game clock, serving by dragging a cat card onto a customer, payment, the bio
 * panel, level rules, and VIP and unique arrivals. The private helpers chain together.
 * WaitingCustomer brings a customer in if none is unpaired and returns the one in WaitForService.
 * CatCardFor taps that customer until the cat scroll view targets them. Serve drags the card and
 * waits for the session, and Next serves one customer and waits out their departure. Every test
 * shares one café, so each test first brings the world to a waiting customer rather than assuming
 * it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.AI;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.CustomScrollRect;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Customers arriving and leaving, serving a customer by dropping a cat on them, collecting the hearts they pay,
    /// reading a customer's bio; the arrival rules (free cats, VIPs, unique customers) and the level a cat must have.
    /// </summary>
    public class CustomerTests : IClassFixture<Cafe>
    {
        /// <summary>
        /// The scene path that the tap commands address; the bio test builds the info-icon path
        /// from it.
        /// </summary>
        const string Customer = "CustomersRoot/Customer";
        readonly Cafe _cafe;
        readonly WorldManager _world;

        public CustomerTests(Cafe cafe)
        {
            _cafe = cafe;
            _world = cafe.Get<WorldManager>();
            // xUnit builds a new instance for every test, so this runs before each test against
            // the same fixture, and its effects add up over the run.
            _cafe.AdoptFirstCat(100);
        }

        [Fact]
        public void ACustomerArrivesByTheGameClockAndWaitsInTheWaitingArea()
        {
            // The café is emptied here, so the WaitingCustomer call below finds no unpaired
            // customer and has to move the clock for a fresh arrival.
            EmptyCafe();
            Assert.Empty(_world.GetAllCustomersInWorld());
            CustomerInstance customer = WaitingCustomer();

            Assert.True(customer.HasRandomInstanceGenerated);
            Assert.Equal(_cafe.Get<CustomerManager>().GetCustomerName(customer), ((CustomerBehaviour)customer.Behaviour).NameTag.GetComponent<TextMesh>().text);
            Assert.True(_cafe.Get<WaitingAreaBounds>().IsPointInBounds(customer.Behaviour.transform.position));
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void DroppingACatFromTheScrollViewOnATappedCustomerStartsTheirSession()
        {
            CustomerInstance customer = WaitingCustomer();

            CatCard card = CatCardFor(customer);
            _cafe.Drag(card, customer.Behaviour);
            _cafe.Run("frames 30");

            // Single requires exactly one interaction for this customer, so a duplicate session
            // makes the test fail.
            CatInteractionInstance session = _world.GetAllCatInteractions().Single(i => i.CustomerID == customer.InstanceID);
            Assert.Equal(card.ItemInstance.ItemID, session.CatID);
            Assert.True(customer.HasPaired);
            Assert.Equal(CustomerAction.InteractWithCat, Ai(customer).CurrentAction);
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void AServedCustomerPaysHeartsThatATapCollectsAndThenLeaves()
        {
            CustomerInstance customer = WaitingCustomer();
            Serve(customer);
            List<TransactionReceiptInstance> receipts = new List<TransactionReceiptInstance>();
            // The handler is kept in a variable so that the same delegate can be removed at the
            // end of the test.
            InventoryManager.OnCurrencyModifiedHandler record = receipts.Add;
            _cafe.Get<InventoryManager>().OnCurrencyModified += record;
            // These are the collectibles lying in the scene before payment; Except leaves only the
            // one this customer drops.
            CollectibleBehaviour[] lying = UnityEngine.Object.FindObjectsOfType<CollectibleBehaviour>();

            _cafe.Cheat(TimeSpan.FromMinutes(5));
            _cafe.ClockUntil(() => customer.Paid);
            _cafe.Run("frames 30");
            CollectibleBehaviour payment = UnityEngine.Object.FindObjectsOfType<CollectibleBehaviour>().Except(lying)
                .Single(c => c.CollectibleInstance.Currency == Currency.Hearts && c.CollectibleInstance.CustomerName == _cafe.Get<CustomerManager>().GetCustomerName(customer));
            CatInstance cat = _world.GetCatForItemID(payment.CollectibleInstance.CatID);
            long hearts = cat.TotalHeartsEarned;
            long amount = payment.CollectibleInstance.CurrencyAmount;
            _cafe.Tap(payment);
            // This waits for the hearts to be credited and for the customer to leave; for example,
            // with 40 earned and a payment of 12, it waits until the total is 52.
            _cafe.ClockUntil(() => cat.TotalHeartsEarned == hearts + amount && !_world.GetAllCustomersInWorld().Contains(customer));
            _cafe.Get<InventoryManager>().OnCurrencyModified -= record;

            // The hearts count for the cat that served and go on the player's heart bar.
            Assert.True(amount > 0);
            Assert.Contains(receipts, r => r.TransactionInstance.Currency == Currency.Hearts && r.TransactionInstance.Delta == amount && r.TransactionSuccessful);
            Assert.Empty(_world.GetAllCatInteractions());
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void TappingTheInfoIconShowsTheCustomersBioUntilClosed()
        {
            CustomerInstance customer = WaitingCustomer();

            // The panel's text is dumped while it is open, and Escape then closes it.
            _cafe.Run("tap " + Customer + "/NameRenderer/InfoIcon", "frames 20");
            string bio = _cafe.Run("dump Canvas/ModalDialogueContainer/CustomerBioPanel");
            _cafe.Run("key Escape", "frames 20");

            // The dump lists each field as its name, two spaces, then the value in quotes.
            Assert.Contains("Name  \"" + _cafe.Get<CustomerManager>().GetCustomerName(customer) + "\"", bio);
            Assert.Contains("Occupation  \"" + _cafe.Get<CustomerManager>().GetDisplayableCustomerOccupation(customer) + "\"", bio);
            Assert.False(EngineHost.FindPath("Canvas/ModalDialogueContainer/CustomerBioPanel").activeSelf);
            // Closing the bio selects the waiting customer again, ready to be served.
            Assert.True(customer.Behaviour.IsSelected);
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void ACatBelowTheDesiredLevelIsRefusedAndNoOneElseComesWhileNoCatIsFree()
        {
            CustomerInstance customer = WaitingCustomer();
            CatInstance cat = (CatInstance)CatCardFor(customer).ItemInstance;

            // A level one above the cat's is refused and an equal level is accepted, so the cat's
            // level must be at least the desired level.
            customer.DesiredLevel = cat.Level + 1;
            Assert.False(Ai(customer).CanStartCatInteraction(cat));
            customer.DesiredLevel = cat.Level;
            Assert.True(Ai(customer).CanStartCatInteraction(cat));

            // One cat, one waiting customer: no one else comes, however long it is.
            _cafe.Cheat(TimeSpan.FromMinutes(2));
            _cafe.Run("frames 200");
            Assert.Single(_world.GetAllCustomersInWorld());
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void AfterEightHoursAVipComesAndAfterThreeDaysAUniqueCustomer()
        {
            InventoryManager inventory = _cafe.Get<InventoryManager>();
            // Each pass adds exactly the XP needed for the next level, until the player reaches
            // level 3.
            while (inventory.GetPlayerLevel() < 3f)
            {
                inventory.ModifyCurrency(Currency.XP, inventory.GetXPRequiredForNextLevel());
            }
            _cafe.Run("frames 60");
            // Up to five level-up dialogues are dismissed, stopping once none is active, so that a
            // chain of level-ups leaves no panel over the taps that follow.
            for (int i = 0; i < 5 && EngineHost.FindPath("Canvas/ModalDialogueContainer/ModalLevelUpDialoguePanel").activeSelf; i++)
            {
                _cafe.Run("key Escape", "frames 20");
            }
            // Three days pass while a customer waits, then the next two come one after the other.
            CustomerInstance waiting = WaitingCustomer();
            _cafe.Cheat(TimeSpan.FromHours(72));
            _cafe.Run("frames 10");
            // Each Next call serves the customer and moves the clock three hours, so the VIP and
            // then the unique customer arrive in turn.
            CustomerInstance vip = Next(waiting);
            CustomerInstance unique = Next(vip);

            Assert.True(vip.IsVIPInstance);
            Assert.True(_cafe.Get<DataManager>().VIPCustomerDB.GetByID(vip.ItemID).LevelUnlocked <= inventory.GetPlayerLevel());
            Assert.True(unique.RandomCustomerInstance.IsUniqueCustomer);
            Assert.Contains(_cafe.Get<DataManager>().UniqueCustomerDB.Items, u => u.ID == unique.ItemID);
            // The unique customer's arrival clears the flag that asks for a unique customer next.
            Assert.False(_cafe.Get<CustomerManager>().NextCustomerShouldBeUnique());
            Assert.Empty(_cafe.Errors);
        }

        [Fact]
        public void ASessionSavedAsItStartsStillEndsInPaymentAndTheGameKeepsSaving()
        {
            CustomerInstance customer = WaitingCustomer();
            _cafe.Drag(CatCardFor(customer), customer.Behaviour);
            // The world written out as a save writes it, in the frame the session begins.
            _world.WorldInstance.ToJson();
            _cafe.Run("frames 5");

            _cafe.Cheat(TimeSpan.FromMinutes(5));
            _cafe.ClockUntil(() => customer.Paid);
            Assert.True(_cafe.Get<PersistenceManager>().DataValid);
            Assert.Empty(_cafe.Errors);
        }

        /// <summary>Serves the waiting customer and gives the one who comes after them.</summary>
        CustomerInstance Next(CustomerInstance waiting)
        {
            // Serving first matters because an unserved customer would keep waiting, and the wait
            // below would never end.
            Serve(waiting);
            _cafe.Cheat(TimeSpan.FromHours(3));
            _cafe.ClockUntil(() => !_world.GetAllCustomersInWorld().Contains(waiting));
            return WaitingCustomer();
        }

        /// <summary>Lets every customer in the café be served and leave.</summary>
        void EmptyCafe()
        {
            // The list is copied because customers leave the world's collection while the loop
            // runs.
            foreach (CustomerInstance customer in _world.GetAllCustomersInWorld().ToList())
            {
                // Customers who already have a cat are not served again, but the loop still waits
                // for them to leave.
                if (!customer.HasPaired)
                {
                    Serve(customer);
                }
                _cafe.Cheat(TimeSpan.FromHours(3));
                _cafe.ClockUntil(() => !_world.GetAllCustomersInWorld().Contains(customer));
            }
        }

        /// <summary>The customer waiting for service, after moving the clock on for the next one to come if there is none.</summary>
        CustomerInstance WaitingCustomer()
        {
            // If every customer present is already paired, they are waited out and the clock is
            // moved ten seconds so that a new customer can arrive.
            if (!_world.GetAllCustomersInWorld().Any(c => !c.HasPaired))
            {
                EmptyCafe();
                _cafe.Cheat(TimeSpan.FromSeconds(10));
            }
            _cafe.ClockUntil(() => _world.GetAllCustomersInWorld().Any(c => Ai(c).CurrentAction == CustomerAction.WaitForService));
            // Single fails if two customers are waiting at the same time.
            return _world.GetAllCustomersInWorld().Single(c => Ai(c).CurrentAction == CustomerAction.WaitForService);
        }

        /// <summary>Taps the customer and drops the free cat's card of the scroll view on them.</summary>
        void Serve(CustomerInstance customer)
        {
            _cafe.Drag(CatCardFor(customer), customer.Behaviour);
            _cafe.ClockUntil(() => Ai(customer).CurrentAction == CustomerAction.InteractWithCat);
        }

        /// <summary>Taps the customer, for the scroll view of cats to open, and gives the card of the free cat.</summary>
        CatCard CatCardFor(CustomerInstance customer)
        {
            ItemSelectionScrollViewManager scrollView = _cafe.Get<ItemSelectionScrollViewManager>();
            // The customer is tapped at most twice, stopping as soon as the cat scroll view is
            // open and targets this customer.
            for (int i = 0; i < 2 && !(scrollView.IsCatScrollViewOpen() && scrollView.GetTargetCustomer() == customer.Behaviour); i++)
            {
                _cafe.Run("tap " + Customer, "frames 10");
            }
            // Exactly one card must be active, which is the free cat's card; a second active card
            // makes Single throw.
            return UnityEngine.Object.FindObjectsOfType<CatCard>().Single(c => c.gameObject.activeInHierarchy);
        }

        static CustomerAI Ai(CustomerInstance customer)
        {
            // This cast assumes every customer's behaviour carries a CustomerAI.
            return (CustomerAI)customer.Behaviour.AI;
        }
    }
}
