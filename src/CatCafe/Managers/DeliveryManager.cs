/*
 * Manages two kinds of timed reward deliveries: earned deliveries, which sit in numbered slots and
 * unlock after a countdown, and free deliveries, which build up over time. Delivery instances live
 * in WorldManager, and the tracker objects it hands out hold the draw pools, counters and
 * timestamps. Zenject calls Initialise, then Tick on every frame; DeliveryInitialization has to
 * run before earned deliveries are drawn, because it attaches item data and seeds the burnt-in
 * pool. Opening any delivery goes through AwardDeliveryContents, which gives the items and refills
 * DeliveryRewardCards for the UI to read. Timers compare TimeManager.GetTime against stored start
 * or arrival times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Instances;
using CatCafe.UI.Delivery;
using CatCafe.UI.Panel;
using Runaway.Extensions;
using UnityEngine.Events;
using Zenject;
using Random = UnityEngine.Random;
using UnityEngine;

namespace CatCafe.Managers
{
    /// <summary>
    /// Zenject's ITickable makes Tick run once per frame, so both the free-delivery accrual and the
    /// earned-delivery countdown checks are polled rather than scheduled.
    /// </summary>
    public class DeliveryManager : ITickable
    {
        private WorldManager _worldManager;
        private DataManager _dataManager;
        private TimeManager _timeManager;
        private InventoryManager _inventoryManager;
        private ModalDialogueManager _modalDialogueManager;
        private StatisticsManager _statsManager;
        private ItemManager _itemManager;
        private IGEventManager _igEventManager;
        private MenuManager _menuManager;
        private FCMManager _FCMManager;
        private StatusPanel _statusPanel;

        /// <summary>
        /// Free deliveries accrue one per whole block of this many hours since the last arrival
        /// time that was stamped.
        /// </summary>
        public const int HOURS_BETWEEN_FREE_DELIVERIES = 3;

        /// <summary>
        /// Takes the larger cap whatever the player's status is, so it suits sizing that has to
        /// cover both cases; with the defaults below it is 3.
        /// </summary>
        public int MAX_POSSIBLE_FREE_DELIVERIES
        {
            get { return Mathf.Max(MAX_NUM_FREE_DELIVERIES_DEFAULT, MAX_NUM_FREE_DELIVERIES_FCM); }
        }

        /// <summary>
        /// The cap in force right now: 3 when IsPlayerFCM is true, otherwise 2, using the field
        /// values below.
        /// </summary>
        public int CURRENT_MAX_NUM_FREE_DELIVERIES
        {
            get { return _FCMManager.IsPlayerFCM() ? MAX_NUM_FREE_DELIVERIES_FCM : MAX_NUM_FREE_DELIVERIES_DEFAULT; }
        }

        /// <summary>
        /// Larger of the two earned caps, 6 with the defaults below, whatever the player's status
        /// is.
        /// </summary>
        public int MAX_POSSIBLE_EARNED_DELIVERIES
        {
            get { return Mathf.Max(MAX_NUM_EARNED_DELIVERIES_FCM, MAX_NUM_EARNED_DELIVERIES_DEFAULT); }
        }

        /// <summary>
        /// Earned slot count in force: 6 when IsPlayerFCM is true, otherwise 4.
        /// GetSlotForNewDelivery and EarnedDeliveryLimitReached both read it.
        /// </summary>
        public int CURRENT_MAX_NUM_EARNED_DELIVERIES
        {
            get { return _FCMManager.IsPlayerFCM() ? MAX_NUM_EARNED_DELIVERIES_FCM : MAX_NUM_EARNED_DELIVERIES_DEFAULT; }
        }

        /// <summary>
        /// These caps are mutable public fields rather than constants, so every property above
        /// reads whatever value they hold at the moment of the call.
        /// </summary>
        public int MAX_NUM_FREE_DELIVERIES_DEFAULT = 2;
        public int MAX_NUM_FREE_DELIVERIES_FCM = 3;

        public int MAX_NUM_EARNED_DELIVERIES_DEFAULT = 4;
        public int MAX_NUM_EARNED_DELIVERIES_FCM = 6;

        /// <summary>
        /// Both trackers come from WorldManager, so changes made through them land in the world
        /// state and not in a private copy.
        /// </summary>
        private FreeDeliveryTrackerInstance _freeDeliveryTracker;
        private EarnedDeliveryTrackerInstance _earnedDeliveryTracker;

        /// <summary>
        /// Cleared and rebuilt on each call to AwardDeliveryContents, so it only ever holds the
        /// rewards of the delivery opened most recently.
        /// </summary>
        public List<DeliveryRewardBase> DeliveryRewardCards = new List<DeliveryRewardBase>();
        public int LastDeliveryRarity;

        /// <summary>
        /// The pool entries carry a remaining quantity; drawing decrements it and removes the entry
        /// at zero, so the pool behaves like a bag that runs down.
        /// </summary>
        private List<PooledEarnedDeliveryInstance> _earnedDeliveryPool
        {
            get { return _earnedDeliveryTracker.EarnedDeliveryPool; }
        }

        /// <summary>
        /// Entries here are drawn strictly in list order and before any random earned draw; see
        /// TryToGetNextBurntInDelivery.
        /// </summary>
        private List<PooledEarnedDeliveryInstance> _burntInDeliveryPool
        {
            get { return _earnedDeliveryTracker.BurntInDeliveryPool; }
        }

        /// <summary>
        /// Fetched from WorldManager on every access, so callers that read it several times trigger
        /// several lookups.
        /// </summary>
        public List<DeliveryInstance> EarnedDeliveries
        {
            get { return _worldManager.GetAllEarnedDeliveries(); }
        }

        public List<DeliveryInstance> FreeDeliveries
        {
            get { return _worldManager.GetAllFreeDeliveries(); }
        }

        public DeliveryInstance LastEarnedDelivery
        {
            // Returns null when there are no earned deliveries.
            get { return EarnedDeliveries.Any() ? EarnedDeliveries.Last() : null; }
        }

        public bool IsPlayerEligibleForFreeDeliveries
        {
            // Free deliveries start once the player reaches level 3; below that level
            // CheckForNewFreeDeliveries returns straight away.
            get { return _inventoryManager.GetPlayerLevel() >= 3f; }
        }

        public delegate void OnEarnedDeliveryStatusModifiedHandler();

        public event OnEarnedDeliveryStatusModifiedHandler OnEarnedDeliveryStatusModified;

        public delegate void OnFreeDeliveryStatusModifiedHandler();

        public event OnFreeDeliveryStatusModifiedHandler OnFreeDeliveryStatusModified;

        public event EventHandler<DeliveryEventArgs> OnEarnedDeliveryOpened;

        public event EventHandler<DeliveryEventArgs> OnFreeDeliveryOpened;

        /// <summary>
        /// Zenject method injection. Subscribing this class's own handlers to its two status events
        /// makes sure they always have a subscriber, and that is why the rest of the class can
        /// invoke them directly with no null check.
        /// </summary>
        [Inject]
        private void Initialise(WorldManager worldManager,
            DataManager dataManager,
            TimeManager timeManager,
            InventoryManager inventoryManager,
            ModalDialogueManager modalDialogueManager,
            StatisticsManager statsManager,
            ItemManager itemManager,
            IGEventManager igEventManager,
            LocalizationManager localizationManager,
            MenuManager menuManager,
            FCMManager fcmManager,
            StatusPanel statusPanel)
        {
            Debug.Log("INITIALIZING DELIVERY MANAGER");
            _worldManager = worldManager;
            _dataManager = dataManager;
            _timeManager = timeManager;
            _inventoryManager = inventoryManager;
            _modalDialogueManager = modalDialogueManager;
            _statsManager = statsManager;
            _itemManager = itemManager;
            _igEventManager = igEventManager;
            _menuManager = menuManager;
            _FCMManager = fcmManager;
            _statusPanel = statusPanel;

            // The trackers are read at injection time. DeliveryInitialization fetches the earned
            // tracker again later.
            _freeDeliveryTracker = _worldManager.GetFreeDeliveryTrackerInstance();
            _earnedDeliveryTracker = _worldManager.GetEarnedDeliveryTrackerInstance();

            _igEventManager.OnEventFinished += HandleIGEventFinished;
            OnEarnedDeliveryStatusModified += HandleEarnedDeliveryStatusModified;
            OnFreeDeliveryStatusModified += HandleFreeDeliveryStatusModified;
        }

        /// <summary>
        /// Call before any earned delivery is drawn. The instances hold only a DeliveryID, so each
        /// one gets its DeliveryItemData looked up here.
        /// </summary>
        public void DeliveryInitialization()
        {
            _earnedDeliveryTracker = _worldManager.GetEarnedDeliveryTrackerInstance();
            
            foreach (DeliveryInstance deliveryInstance in EarnedDeliveries)
            {
                deliveryInstance.DeliveryItemData = _dataManager.DeliveryItemsDB.GetByID(deliveryInstance.DeliveryID);
            }

            foreach (DeliveryInstance deliveryInstance in FreeDeliveries)
            {
                deliveryInstance.DeliveryItemData = _dataManager.DeliveryItemsDB.GetByID(deliveryInstance.DeliveryID);
            }

            // Seeding happens once per tracker. Clearing the flag keeps later calls from adding
            // the Burnt-type deliveries to the pool a second time.
            if (_earnedDeliveryTracker.firstTimeDeliverySetup)
            {
                DeliveryItemData[] burntInDelivery =
                    _dataManager.DeliveryItemsDB.Items.Where(i => i.DeliveryType == DeliveryType.Burnt).ToArray();

                foreach (DeliveryItemData data in burntInDelivery)
                {
                    _earnedDeliveryTracker.BurntInDeliveryPool.Add(new PooledEarnedDeliveryInstance(data.PackID));
                }

                _earnedDeliveryTracker.firstTimeDeliverySetup = false;
            }
        }

        /// <summary>
        /// Picks the content first, then the lowest free slot; if every slot is taken the slot
        /// index comes back as -1.
        /// </summary>
        public void GetNewEarnedDelivery()
        {
            AddEarnedDelivery(new DeliveryInstance(GetDataForRandomEarnedDelivery(), GetSlotForNewDelivery()));
        }

        public void AddEarnedDelivery(DeliveryInstance delivery)
        {
            // NumDeliveries counts every earned delivery ever added, not how many are held now.
            _earnedDeliveryTracker.NumDeliveries++; //increment total number
            _worldManager.AddEarnedDelivery(delivery);
            OnEarnedDeliveryStatusModified();
        }

        public void AddFreeDelivery(DeliveryInstance delivery)
        {
            _worldManager.AddFreeDelivery(delivery);
            // Stamping the arrival time restarts the three-hour wait measured by
            // CheckForNewFreeDeliveries and GetTimeUntilNextFreeDelivery.
            _freeDeliveryTracker.LastDeliveryArrivedTime = _timeManager.GetTime();
            OnFreeDeliveryStatusModified();
        }

        /// <summary>
        /// Burnt-in deliveries take priority: a random Normal delivery is drawn only once the
        /// burnt-in pool is empty.
        /// </summary>
        private DeliveryItemData GetDataForRandomEarnedDelivery()
        {
            DeliveryItemData burntDelivery = TryToGetNextBurntInDelivery();

            if (burntDelivery != null)
            {
                return burntDelivery;
            }

            return GetRandomNonBurntEarnedDelivery();
        }

        private DeliveryItemData TryToGetNextBurntInDelivery()
        {
            // Takes the head of the pool, consumes one unit of it, and then resolves the data by
            // ID; FirstOrDefault yields null when no item has that ID.
            if (_earnedDeliveryTracker.BurntInDeliveryPool.Any())
            {
                string burntDeliveryID = _earnedDeliveryTracker.BurntInDeliveryPool[0].DeliveryID;
                StripEarnedDeliveryFromPool(burntDeliveryID, _burntInDeliveryPool);

                return _dataManager.DeliveryItemsDB.Items.Where(i => i.ID == burntDeliveryID).FirstOrDefault();
            }

            return null;
        }

        private DeliveryItemData GetRandomNonBurntEarnedDelivery()
        {
            // The pool is rebuilt when the configured delivery version differs from the one stored
            // on the tracker, so a data update refills the bag, and it is also rebuilt whenever
            // the bag has run out.
            int dataVersionNumber = _dataManager.MiscConfigDB.Items[0].DeliveryVersionNumber;

            if (_earnedDeliveryTracker.DeliveryVersionNumber != dataVersionNumber ||
                !_worldManager.GetEarnedDeliveryTrackerInstance().EarnedDeliveryPool.Any())
            {
                RemakeEarnedDeliveryPool();
                _earnedDeliveryTracker.DeliveryVersionNumber = dataVersionNumber;
            }

            // RandomItem picks a pool entry and then one unit of it is consumed, so each delivery
            // can come up at most PoolQuantity times before the pool is remade.
            string earnedDeliveryID = _earnedDeliveryTracker.EarnedDeliveryPool.RandomItem().DeliveryID;
            StripEarnedDeliveryFromPool(earnedDeliveryID, _earnedDeliveryPool);

            return _dataManager.DeliveryItemsDB.Items.Where(i => i.ID == earnedDeliveryID).FirstOrDefault();
        }

        private void CheckForNewFreeDeliveries()
        {
            if (!IsPlayerEligibleForFreeDeliveries)
            {
                return;
            }

            // Example, non-FCM cap of 2, one free delivery waiting, 7 hours since the last
            // arrival: slots = 2 - min(1, 2) = 1, deliveries = 7 / 3 = 2, capped to 1.
            TimeSpan timeSinceLastDeliveryArrived = _timeManager.GetTime() - _freeDeliveryTracker.LastDeliveryArrivedTime;

            // The cast truncates, so 5.9 hours counts as 5.
            int hoursSinceLastFreeDelivery = (int)timeSinceLastDeliveryArrived.TotalHours;

            // Min keeps the slot count from going negative when more deliveries are held than the
            // current cap allows, for example after the cap drops from 3 to 2.
            int numSlotsAvailable =
                CURRENT_MAX_NUM_FREE_DELIVERIES - Mathf.Min(FreeDeliveries.Count, CURRENT_MAX_NUM_FREE_DELIVERIES);

            int numDeliveriesToDeliver = hoursSinceLastFreeDelivery / HOURS_BETWEEN_FREE_DELIVERIES;

            numDeliveriesToDeliver = numDeliveriesToDeliver > numSlotsAvailable
                ? numSlotsAvailable
                : numDeliveriesToDeliver;

            // Each AddFreeDelivery stamps the arrival time as now, so hours beyond the last whole
            // three-hour block are not carried over into the next wait.
            for (int i = 0; i < numDeliveriesToDeliver; i++)
            {
                AddFreeDelivery(GetRandomFreeDelivery());
            }
        }

        private void CheckStatusOfEarnedDeliveries()
        {
            // When a delivery's remaining time reaches zero or goes below it, the delivery is
            // flipped to openable once. Clearing TimerIsCountingDown stops it from matching again
            // on later ticks, so each delivery raises the event only once.
            foreach (DeliveryInstance delivery in EarnedDeliveries)
            {
                if (delivery.TimerIsCountingDown && GetTimeRemainingForDelivery(delivery) <= TimeSpan.Zero)
                {
                    delivery.TimerIsCountingDown = false;
                    delivery.IsOpenable = true;
                    OnEarnedDeliveryStatusModified();
                }
            }
        }

        /// <summary>
        /// The start time recorded here, together with DeliveryItemData.Time, drives
        /// GetTimeRemainingForDelivery.
        /// </summary>
        public void BeginEarnedDeliveryCountdown(DeliveryInstance delivery)
        {
            delivery.TimerIsCountingDown = true;
            delivery.DeliveryOpenStartTime = _timeManager.GetTime();
            OnEarnedDeliveryStatusModified();
            _statsManager.SendEvent(TrackedEvent.StartBasket, null);
        }

        /// <summary>
        /// Removes the delivery and then awards it; this method does not check IsOpenable.
        /// </summary>
        public void ClaimEarnedDelivery(DeliveryInstance delivery)
        {
            _worldManager.RemoveEarnedDelivery(delivery);
            OpenEarnedDeliveryInstance(delivery);
        }
        
        /// <summary>
        /// Claims the first free delivery in the list and returns false only when none are waiting.
        /// </summary>
        public bool AttemptToClaimNextFreeDelivery()
        {
            if (!FreeDeliveries.Any())
            {
                return false;
            }
            
            ClaimFreeDelivery(FreeDeliveries.First());
            return true;
        }

        public void ClaimFreeDelivery(DeliveryInstance delivery)
        {
            // While the queue sits at the cap Tick adds nothing, but the time since the last
            // arrival keeps growing. Restamping here starts the next three-hour wait at the claim;
            // otherwise the elapsed time could refill the slot on the very next tick.
            if (FreeDeliveries.Count >= CURRENT_MAX_NUM_FREE_DELIVERIES)
            {
                _freeDeliveryTracker.LastDeliveryArrivedTime = _timeManager.GetTime();
            }

            _worldManager.RemoveFreeDelivery(delivery);
            OpenFreeDeliveryInstance(delivery);
            OnFreeDeliveryStatusModified();
        }

        /// <summary>
        /// With showAnimation false the contents are still awarded; only the opened event is
        /// skipped.
        /// </summary>
        public void OpenEarnedDeliveryInstance(DeliveryInstance delivery, bool showAnimation = true)
        {
            AwardDeliveryContents(delivery);

            if (showAnimation && OnEarnedDeliveryOpened != null)
            {
                OnEarnedDeliveryOpened(this, new DeliveryEventArgs(delivery, DeliveryType.Normal));
            }
        }

        public void OpenFreeDeliveryInstance(DeliveryInstance delivery)
        {
            AwardDeliveryContents(delivery);

            if (OnFreeDeliveryOpened != null)
            {
                OnFreeDeliveryOpened(this, new DeliveryEventArgs(delivery, DeliveryType.Free));
            }
        }

        /// <summary>
        /// Goes through each content string, asks ItemManager to expand it into item instances,
        /// gives them out and builds one reward card per instance for the UI. Upgrade items are
        /// gathered and handed to InventoryManager in a single batch at the end.
        /// </summary>
        private void AwardDeliveryContents(DeliveryInstance delivery)
        {
            DeliveryItemData deliveryData = delivery.DeliveryItemData;
            int amountOfSC = 0;

            _statsManager.SendEvent(TrackedEvent.BasketOpened, null);

            DeliveryRewardCards.Clear();
            LastDeliveryRarity = deliveryData.Rarity;
            List<UpgradeItemProxy> upgradedItems = new List<UpgradeItemProxy>();

            foreach (string item in deliveryData.Contents)
            {
                List<ItemInfoInstance> itemInfoInstances = _itemManager.CreateGiftItemInstanceList(item);

                // A null expansion ends the whole award at once, which also skips the event bonus
                // and the upgrade batch below.
                if (itemInfoInstances == null)
                {
                    return;
                }

                DeliveryRewardBase deliveryReward = null;

                foreach (ItemInfoInstance itemInfo in itemInfoInstances)
                {
                    switch (itemInfo.ItemType)
                    {
                        // Cats are given using the raw content string, and the card shows the cat
                        // that WorldManager resolves from the item ID.
                        case ItemType.Cats:
                            //item is a cat
                            _itemManager.GiveItem(item);
                            deliveryReward =
                                new DeliveryRewardBase(_worldManager.GetCatForItemID(itemInfo.ItemID),
                                    itemInfo.Quantity);
                            break;

                        // Furniture is not given here.
                        case ItemType.Furniture:
                            //do nothing
                            break;

                        case ItemType.GenericCurrency:
                            // The event modifier is cast to int before the multiply, so a modifier
                            // of 2 turns 50 into 100.
                            itemInfo.Quantity *=
                                (int)_igEventManager.GetModifierForCurrency(itemInfo.Currency);
                            //item is an inventory item
                            _itemManager.GiveItem(item);
                            deliveryReward = new DeliveryRewardBase(itemInfo.Currency, itemInfo.Quantity);
                            if (itemInfo.Currency == Currency.SC)
                            {
                                // The quantity has already been multiplied above, so it is used
                                // as is for the SC total of the event bonus.
                                amountOfSC = itemInfo.Quantity;
                            }
                            break;

                        // Upgrade items are only collected in this loop and are applied by
                        // ModifyItems after it finishes.
                        case ItemType.CatUpgradeItem:
                            //item is an upgrade item
                            upgradedItems.Add(new UpgradeItemProxy(itemInfo.ItemID,
                                itemInfo.Quantity));
                            deliveryReward =
                                new DeliveryRewardBase(_dataManager.CatUpgradeItemDB.GetByID(itemInfo.ItemID),
                                    itemInfo.Quantity);

                            break;
                    }

                    if (deliveryReward != null)
                    {
                        deliveryReward.GiftItemInstance = itemInfo;
                        DeliveryRewardCards.Add(deliveryReward);
                    }
                }
            }

            // A regular event adds a bonus in event currency, based on the SC in this delivery,
            // only when the delivery is not itself an event basket and held some SC.
            if (_igEventManager.EventIsActive &&
                _igEventManager.ActiveIGEvent.EventType == IGEventType.RegularEvent &&
                !delivery.IsEventBasket && amountOfSC > 0)
            {
                int eventCurrencyAmount = GetEventCurrencyAmountForBasketRarity(amountOfSC);

                if (eventCurrencyAmount > 0)
                {
                    DeliveryRewardBase eventCurrencyReward =
                        new DeliveryRewardBase(Currency.EventCurrency, eventCurrencyAmount);
                    eventCurrencyReward.GiftItemInstance =
                        new ItemInfoInstance(Currency.EventCurrency, eventCurrencyAmount);

                    _itemManager.GiveItem(eventCurrencyReward.GiftItemInstance, true);
                    // Inserting at index 0 puts the event bonus card ahead of the delivery's own
                    // cards.
                    DeliveryRewardCards.Insert(0, eventCurrencyReward);
                }
            }

            _inventoryManager.ModifyItems(upgradedItems);
        }

        private DeliveryInstance GetRandomFreeDelivery()
        {
            // Free deliveries do not use earned slots, so the slot index is always 0.
            return new DeliveryInstance(GetRandomFreeDeliveryData(), 0);
        }

        private DeliveryItemData GetRandomFreeDeliveryData()
        {
            // Picks among all Free-type deliveries on every call; unlike earned deliveries there
            // is no pool, so repeats are not limited.
            return _dataManager.DeliveryItemsDB.Items.Where(i => i.DeliveryType == DeliveryType.Free).ToArray()
                .RandomItem();
        }

        /// <summary>
        /// Marks the delivery openable right away, whatever time is left on it, and stops its
        /// countdown.
        /// </summary>
        public void SpeedUpDelivery(DeliveryInstance deliveryInstance)
        {
            deliveryInstance.TimerIsCountingDown = false;
            deliveryInstance.IsOpenable = true;
            OnEarnedDeliveryStatusModified();
        }

        /// <summary>
        /// Makes one pool entry for each Normal-type delivery, with that delivery's PoolQuantity as
        /// its number of draws.
        /// </summary>
        private void RemakeEarnedDeliveryPool()
        {
            _earnedDeliveryPool.Clear();
            List<DeliveryItemData> earnedDeliveries =
                _dataManager.DeliveryItemsDB.Items.Where(i => i.DeliveryType == DeliveryType.Normal).ToList();

            foreach (DeliveryItemData deliveryData in earnedDeliveries)
            {
                _earnedDeliveryPool.Add(new PooledEarnedDeliveryInstance(deliveryData.ID, deliveryData.PoolQuantity));
            }
        }

        /// <summary>
        /// Runs on every earned status change and fills in DeliveryItemData for any instance that
        /// lacks it, for example one added before its data was attached.
        /// </summary>
        public void HandleEarnedDeliveryStatusModified()
        {
            //Make sure delivery instances have up to date data
            foreach (DeliveryInstance delivery in _earnedDeliveryTracker.EarnedDeliveries.Items)
            {
                if (delivery.DeliveryItemData == null)
                {
                    delivery.DeliveryItemData = _dataManager.DeliveryItemsDB.GetByID(delivery.DeliveryID);
                }
            }
        }

        public void HandleFreeDeliveryStatusModified()
        {
        }

        /// <summary>
        /// When a regular event ends, every reward tier the player qualifies for but has not
        /// unlocked is granted. The second argument is true once NumCompletions is above zero.
        /// </summary>
        public void HandleIGEventFinished(IGEventData eventData)
        {
            if (eventData.EventType == IGEventType.RegularEvent)
            {
                for (int i = 0; i < _igEventManager.ActiveIGEvent.TierRewards.Count; i++)
                {
                    if (_igEventManager.CanPlayerReceiveReward(i) && !_igEventManager.HasPlayerUnlockedReward(i))
                    {
                        _itemManager.GiveEventReward(i, _igEventManager.NumCompletions > 0, false);
                    }
                }
            }
        }

        /// <summary>
        /// Unity's float Random.Range includes both ends, so with a modifier of 0.2 the percent
        /// falls in [-0.2, 0.2]. Example: 100 SC and a roll of -0.15 give a variation of -15, so 85
        /// event currency; the int cast truncates toward zero.
        /// </summary>
        private int GetEventCurrencyAmountForBasketRarity(float amountOfSC)
        {
            float randomPercent = Random.Range(-_igEventManager.ActiveIGEvent.EventCurrencyEarnRateModifier,
                _igEventManager.ActiveIGEvent.EventCurrencyEarnRateModifier);

            float variation = amountOfSC * randomPercent;

            Debug.Log(randomPercent);

            int calculatedCurrencyAmount = (int)(amountOfSC + variation);

            return calculatedCurrencyAmount;
        }

        public int GetAmountOfFishInDeliveryInstance(DeliveryInstance deliveryInstance)
        {
            // Adds up the numbers after the colon in each content entry that contains "SC"; for
            // example "SC:50" and "SC:25" give 75. int.Parse throws if that part is not a number.
            string[] contents = deliveryInstance.DeliveryItemData.Contents;

            List<string> contentsContainingFish = new List<string>();
            int amount = 0;

            for (int i = 0; i < contents.Length; i++)
            {
                if (contents[i].Contains("SC"))
                {
                    contentsContainingFish.Add(contents[i]);
                }
            }

            foreach (string content in contentsContainingFish)
            {
                string[] split = content.Split(':');
                amount += int.Parse(split[1]);
            }

            return amount;
        }

        /// <summary>
        /// True once the held count reaches the current cap; it can stay true after the cap
        /// shrinks.
        /// </summary>
        public bool EarnedDeliveryLimitReached()
        {
            return EarnedDeliveries.Count >= CURRENT_MAX_NUM_EARNED_DELIVERIES;
        }

        /// <summary>
        /// Removes one unit of the first entry whose ID matches. The entry is dropped at zero, and
        /// an ID that is not found leaves the pool as it was.
        /// </summary>
        private void StripEarnedDeliveryFromPool(string deliveryID, List<PooledEarnedDeliveryInstance> pool)
        {
            PooledEarnedDeliveryInstance delivery = pool.FirstOrDefault(i => i.DeliveryID == deliveryID);

            if (delivery != null)
            {
                delivery.PoolQuantity--;

                if (delivery.PoolQuantity == 0)
                {
                    pool.Remove(delivery);
                }
            }
        }

        /// <summary>
        /// Makes an openable delivery with no timer from a pack ID. IDs that contain "BASK" keep
        /// only the text after their last underscore, so "A_BASK_B" becomes "B". basket is null
        /// when no PackID matches.
        /// </summary>
        public DeliveryInstance GetInstantBasket(string basketID, bool eventBasket = false)
        {
            if (basketID.Contains("BASK"))
            {
                // With no underscore LastIndexOfAny returns -1, the +1 turns that into 0, and
                // Remove(0, 0) leaves the ID unchanged.
                int lastIndexOfUnderscore = basketID.LastIndexOfAny(new char[] { '_' }) + 1;
                string newID = basketID.Remove(0, lastIndexOfUnderscore);

                basketID = newID;
            }

            DeliveryItemData basket = _dataManager.DeliveryItemsDB.Items.FirstOrDefault(i => i.PackID == basketID);

            DeliveryInstance instantBasket = new DeliveryInstance(basket, 0)
            {
                IsOpenable = true,
                IsInstantBasket = true,
                IsEventBasket = eventBasket,
                DeliveryID = basketID
            };

            return instantBasket;
        }

        /// <summary>
        /// Goes negative once the wait is over. Example: last arrival at 10:00 and now 11:30 leaves
        /// 1:30.
        /// </summary>
        public TimeSpan GetTimeUntilNextFreeDelivery()
        {
            DateTime lastDeliveryArrivedTimePlusWaitTime =
                _freeDeliveryTracker.LastDeliveryArrivedTime + TimeSpan.FromHours(HOURS_BETWEEN_FREE_DELIVERIES);

            TimeSpan timeRemaining = lastDeliveryArrivedTimePlusWaitTime - _timeManager.GetTime();

            return timeRemaining;
        }

        public string GetReadableTimeUntilNextFreeDelivery()
        {
            return TimeManager.GetFriendlyTimeString(GetTimeUntilNextFreeDelivery(), true);
        }

        /// <summary>
        /// Not yet started returns the full duration in seconds. Counting down returns end time
        /// minus now, which goes below zero after the end, and CheckStatusOfEarnedDeliveries relies
        /// on that.
        /// </summary>
        public TimeSpan GetTimeRemainingForDelivery(DeliveryInstance delivery)
        {
            if (delivery.TimerIsCountingDown)
            {
                //For some reason, adding an extra second makes it more accurate with what the player sees...
                return delivery.DeliveryOpenStartTime +
                       TimeSpan.FromSeconds(delivery.DeliveryItemData.Time + 1) -
                       _timeManager.GetTime();
            }
            else
            {
                return TimeSpan.FromSeconds(delivery.DeliveryItemData.Time);
            }
        }

        public string GetReadableTimeRemainingStringForDelivery(DeliveryInstance delivery)
        {
            string readableTimeString = TimeManager.GetFriendlyTimeString(GetTimeRemainingForDelivery(delivery), true);

            // An empty friendly string, for zero or less time, is shown as "0s".
            if (readableTimeString == string.Empty)
            {
                readableTimeString = "0s";
            }

            return readableTimeString;
        }

        public int GetTotalSecondsRemainingForDelivery(DeliveryInstance delivery)
        {
            // The cast truncates toward zero, so 4.9 seconds gives 4.
            return (int)GetTimeRemainingForDelivery(delivery).TotalSeconds;
        }

        public string GetTotalTimeForDelivery(DeliveryInstance deliveryInstance)
        {
            TimeSpan totalTimeForDelivery =
                TimeSpan.FromSeconds(deliveryInstance.DeliveryItemData.Time);

            return TimeManager.GetFriendlyTimeString(totalTimeForDelivery, true);
        }

        /// <summary>
        /// Adds up the number after the first colon in each entry, starting from the second entry,
        /// so the first one is never counted. Example: {"X:1", "C:3", "R:1"} gives 4. Entries that
        /// cannot be parsed are logged and skipped.
        /// </summary>
        public int GetTotalItemsInDelivery(DeliveryItemData deliveryItemData)
        {
            string[] contents = deliveryItemData.Contents;

            int amount = 0;

            for (int i = 1; i < contents.Length; i++)
            {
                string item = contents[i];
                int itemAmount;

                if (
                    int.TryParse(item.Remove(0, item.IndexOf(":", StringComparison.Ordinal) + 1), out itemAmount)
                )
                {
                    amount += itemAmount;
                }
                else
                {
                    Debug.Log("GetTotalItemsInDelvery ERROR: Couldn't parse end of this item: " + item);
                }
            }


            return amount;
        }

        public int GetTotalItemsInDelivery(DeliveryInstance deliveryInstance)
        {
            return GetTotalItemsInDelivery(deliveryInstance.DeliveryItemData);
        }

        public string GetAmountOfCard(string contentFromDeliveryInstance)
        {
            // "C:3" gives "3". Without a colon IndexOf returns -1, the +1 makes it 0, and the
            // whole string comes back.
            int index = contentFromDeliveryInstance.IndexOf(":", StringComparison.Ordinal) + 1;
            return contentFromDeliveryInstance.Remove(0, index);
        }

        /// <summary>
        /// Walks back from the last entry past any entry whose text after its first two characters
        /// is "0". Example: {"C:5", "U:2", "R:0"} gives "U:2".
        /// </summary>
        public string GetStringOfHighestRarityCards(DeliveryItemData deliveryItemData)
        {
            int currentIndex = deliveryItemData.Contents.Length - 1;

            string currentString = deliveryItemData.Contents[currentIndex];

            while (currentString.Remove(0, 2) == 0.ToString())
            {
                currentIndex--;
                currentString = deliveryItemData.Contents[currentIndex];
            }

            return currentString;
        }

        public string GetStringOfHighestRarityCards(DeliveryInstance deliveryInstance)
        {
            return GetStringOfHighestRarityCards(deliveryInstance.DeliveryItemData);
        }

        private bool CheckItemOfRarityIsAvailable(ItemRarity rarity)
        {
            return _itemManager.GetAvailableCatUpgradeItemsOfRarity(new List<ItemRarity>() { rarity }).Any();
        }

        /// <summary>
        /// The prefix before the colon chooses the rarity; if no upgrade item of that rarity is
        /// available, it falls back step by step L, E, R, U, C. Example: "R:2" with no rare items
        /// but uncommon ones available gives Uncommon. Unknown prefixes give Common, and the input
        /// must contain a colon.
        /// </summary>
        public ItemRarity GetRarityOfCard(string contentFromDeliveryInstance)
        {
            string rarityString =
                contentFromDeliveryInstance.Remove(contentFromDeliveryInstance.IndexOf(":",
                    StringComparison.Ordinal));

            switch (rarityString)
            {
                case "C":
                    return ItemRarity.Common;
                case "U":
                    if (CheckItemOfRarityIsAvailable(ItemRarity.Uncommon))
                    {
                        return ItemRarity.Uncommon;
                    }
                    else
                    {
                        return GetRarityOfCard("C:");
                    }
                case "R":
                    if (CheckItemOfRarityIsAvailable(ItemRarity.Rare))
                    {
                        return ItemRarity.Rare;
                    }
                    else
                    {
                        return GetRarityOfCard("U:");
                    }
                case "E":
                    if (CheckItemOfRarityIsAvailable(ItemRarity.Epic))
                    {
                        return ItemRarity.Epic;
                    }
                    else
                    {
                        return GetRarityOfCard("R:");
                    }
                case "L":
                    if (CheckItemOfRarityIsAvailable(ItemRarity.Legendary))
                    {
                        return ItemRarity.Legendary;
                    }
                    else
                    {
                        return GetRarityOfCard("E:");
                    }
                default:
                    return ItemRarity.Common;
            }
        }

        /// <summary>
        /// Returns the lowest slot in 0 to cap-1 that no earned delivery holds, or -1 when all are
        /// taken. Example: cap 4 with slots 0 and 2 taken gives 1.
        /// </summary>
        public int GetSlotForNewDelivery()
        {
            List<int> availableSlots = new List<int>();
            List<int> takenSlots = new List<int>();

            for (int i = 0; i < CURRENT_MAX_NUM_EARNED_DELIVERIES; i++)
            {
                availableSlots.Add(i);
            }

            foreach (DeliveryInstance instance in EarnedDeliveries)
            {
                takenSlots.Add(instance.SlotIndex);
            }

            int lowestOpenIndex = -1;

            foreach (int availableSlot in availableSlots)
            {
                if (!takenSlots.Contains(availableSlot))
                {
                    if (lowestOpenIndex == -1 || availableSlot < lowestOpenIndex)
                    {
                        lowestOpenIndex = availableSlot;
                    }
                }
            }

            return lowestOpenIndex;
        }

        public void Tick()
        {
            // Free accrual is checked only while below the cap; earned countdowns are checked on
            // every tick.
            if (FreeDeliveries.Count < CURRENT_MAX_NUM_FREE_DELIVERIES)
            {
                CheckForNewFreeDeliveries();
            }

            CheckStatusOfEarnedDeliveries();
        }
    }
}
