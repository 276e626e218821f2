/*
 * Keeps the player's wallet, XP level, heart bar, cat upgrade items and purchase tier in the
 * world's inventory, and reports each change to statistics and to cat upgrade status. Currency
 * changes enter through the ModifyCurrency overloads. These mirror HC to the platform server and
 * event currency to the event manager. ProcessTransaction then sends XP to GiveXP, hearts to
 * GiveHearts, and every other currency to a plain balance update that refuses overdrafts. Each
 * change raises OnCurrencyModified. XP gains raise level-up events whose handler grants that
 * level's rewards back through ModifyCurrency and unlocks cats. Dependencies arrive through
 * Zenject's Initialise, which must run before any other member is used.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.UI;
using UPlatform;
using UnityEngine;
using Zenject;

#endregion

namespace CatCafe.Managers
{
    public class InventoryManager
    {
        public delegate void OnCurrencyModifiedHandler(TransactionReceiptInstance receipt);

        public delegate void OnLatePlayerLevelUpHandler(float newLevel);

        public delegate void OnPlayerGainedXPHandler(float level);

        public delegate void OnPlayerLevelUpHandler(float newLevel);

        /// <summary>
        /// Purchase tier that marks a paying player; ResetIAPTier uses 1 as the starting tier below
        /// it.
        /// </summary>
        private const int BASE_PAYING_TIER = 2;
        /// <summary>
        /// Public delegate fields, invoked directly by this class; Initialise attaches a handler to
        /// each one.
        /// </summary>
        public OnCurrencyModifiedHandler OnCurrencyModified;
        public OnPlayerGainedXPHandler OnPlayerGainedXP;
        public OnPlayerLevelUpHandler OnPlayerLevelUp;
        public OnPlayerLevelUpHandler OnLatePlayerLevelUp;
        private CatManager _catManager;
        private DataManager _dataManager;
        private DeliveryManager _deliveryManager;
        private IGEventManager _igEventManager;
        private InventoryInstance _playerInventory;
        private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;
        private ResourceManager _resourceManager;
        private StatisticsManager _statsManager;
        private TimeManager _timeManager;

        private WorldManager _worldManager;

        public InventoryManager()
        {
        }

        /// <summary>
        /// Zenject calls this after construction. The inventory reference is captured once here and
        /// read by most members, while some fetch it again from the world manager. Empty handlers
        /// are attached so that every delegate is non-null, because the class invokes them directly
        /// without a null check.
        /// </summary>
        [Inject]
        private void Initialise(WorldManager worldManager, DataManager dataManager, DeliveryManager deliveryManager,
            ResourceManager resourceManager, TimeManager timeManager, CatManager catManager,
            StatisticsManager statsManager, PlatformServer<WorldInstance, CatCafePublicData> platformServer,
            IGEventManager igEventManager)
        {
            _worldManager = worldManager;
            _dataManager = dataManager;
            _deliveryManager = deliveryManager;
            _resourceManager = resourceManager;
            _timeManager = timeManager;
            _catManager = catManager;
            _statsManager = statsManager;
            _platformServer = platformServer;
            _igEventManager = igEventManager;

            OnCurrencyModified += HandleCurrencyModified;
            OnPlayerLevelUp += HandlePlayerLevelUp;
            OnLatePlayerLevelUp += HandleLatePlayerLevelUpEmpty;
            OnPlayerGainedXP += HandlePlayerGainedXPEmpty;
            _playerInventory = _worldManager.GetInventory();
        }

        private void HandlePlayerGainedXPEmpty(float level)
        {
        }

        /// <summary>
        /// Runs inside GiveXP's loop, once for each level gained. Rewards are matched by comparing
        /// the table's Level text with the float's ToString, so level 5 has to be stored as "5". A
        /// displayable parses each reward string.
        /// </summary>
        private void HandlePlayerLevelUp(float newLevel)
        {
            var rewardsData =
                _dataManager.PlayerLevelUpRewardsDB.Items.Where(i => i.Level == newLevel.ToString()).FirstOrDefault();

            var displayables = new List<PlayerLevelUpRewardDisplayable>();

            for (var i = 0; i < rewardsData.Rewards.Count; i++)
            {
                var playerLevelUpRewardDisplayable =
                    new PlayerLevelUpRewardDisplayable(i, _resourceManager, _dataManager);
                playerLevelUpRewardDisplayable.SetRewardString(rewardsData.Rewards[i]);
                displayables.Add(playerLevelUpRewardDisplayable);
            }

            // Only currency rewards are granted here. They go through the full ModifyCurrency
            // path, so each one raises its own currency and stats events.
            foreach (var displayable in displayables)
                if (displayable.CurrencyReward)
                    ModifyCurrency(displayable.Currency, displayable.itemQuantity);

            CheckForUnlockedCats();

            var parameters = new Dictionary<string, string>
                {{"NewLevel", newLevel.ToString()}};

            _statsManager.SendEvent(TrackedEvent.PlayerLevelUp, parameters);

            // Upgrade status is recomputed last, after the rewards and new cats are in place.
            _catManager.OnCatUpgradeStatusChanged(_catManager.CatsAreAvailableForUpgrade());
        }

        public IList<ShelfItemType> GetVisitedShelfItems()
        {
            return _playerInventory.VisitedShelfItems;
        }

        /// <summary>
        /// Adds the item only if it is absent, so repeated visits leave a single entry.
        /// </summary>
        public void SetShelfItemVisited(ShelfItemType shelfItem)
        {
            if (!_playerInventory.VisitedShelfItems.Contains(shelfItem))
                _playerInventory.VisitedShelfItems.Add(shelfItem);
        }

        /// <summary>
        /// Calling this again adds nothing new. A cat is created only when the world has no
        /// instance for its ID and its obtain method is Default, so cats with any other obtain
        /// method are skipped. New cats start at level 0.
        /// </summary>
        public void CheckForUnlockedCats()
        {
            var playerLevelUnlockedCats = _catManager.GetCatsUnlockedAtPlayerLevel();

            foreach (var catDataItem in playerLevelUnlockedCats)
            {
                var catInstance = _worldManager.GetCatForItemID(catDataItem.ID);
                if (catInstance == null && catDataItem.ObtainMethod == CatObtainMethod.Default)
                {
                    var newCat = new CatInstance(catDataItem);
                    newCat.Level = 0;
                    _worldManager.AddCat(newCat);
                }
            }
        }

        private void HandleLatePlayerLevelUpEmpty(float newLevel)
        {
        }

        /// <summary>
        /// Fires for every receipt, including refused ones, because ModifyCurrency raises the event
        /// without checking success. Only SC, hearts, tokens and HC map to stats events; XP, kitten
        /// and event currency send nothing. An SC change can make an upgrade affordable or not, so
        /// only SC recomputes upgrade status.
        /// </summary>
        private void HandleCurrencyModified(TransactionReceiptInstance receipt)
        {
            Debug.Log(receipt);
            var parameters = new Dictionary<string, string>
            {
                {"NewValue", receipt.NewValue.ToString()},
                {"OriginalValue", receipt.OriginalValue.ToString()},
                {"Amount", receipt.TransactionInstance.Delta.ToString()},
                {"EarnType", receipt.TransactionInstance.Currency.ToString()}
            };

            switch (receipt.TransactionInstance.Currency)
            {
                case Currency.SC:
                    _statsManager.SendEvent(TrackedEvent.EarnSC, parameters);
                    break;
                case Currency.Hearts:
                    _statsManager.SendEvent(TrackedEvent.EarnHeart, parameters);
                    break;
                case Currency.Tokens:
                    _statsManager.SendEvent(TrackedEvent.EarnFurnitureToken, parameters);
                    break;
                case Currency.HC:
                    _statsManager.SendEvent(TrackedEvent.EarnHC, parameters);
                    break;
            }

            if (receipt.TransactionInstance.Currency == Currency.SC)
                _catManager.OnCatUpgradeStatusChanged(_catManager.CatsAreAvailableForUpgrade());
        }

        /// <summary>
        ///     Returns the quantity of an item based on the item id and the item type Furniture, FurnitureStorage, CatUpgradeItem
        /// </summary>
        public long GetQuantity(string itemID, ItemType itemType)
        {
            long itemQuantity = 0;

            // Any other item type falls through, and the method returns 0.
            switch (itemType)
            {
                case ItemType.Furniture:
                    itemQuantity = GetFurnitureQuantityInWorldForID(itemID);
                    break;
                case ItemType.FurnitureStorage:
                    itemQuantity = GetFurnitureQuantityStoredForID(itemID);
                    break;
                case ItemType.CatUpgradeItem:
                    itemQuantity = GetCatUpgradeItemQuantityForID(itemID);
                    break;
            }

            return itemQuantity;
        }

        public long GetFurnitureQuantityForID(string id)
        {
            // Total owned: placed copies plus stored copies.
            return GetFurnitureQuantityInWorldForID(id) + GetFurnitureQuantityStoredForID(id);
        }

        public long GetFurnitureQuantityInWorldForID(string id)
        {
            return _worldManager.GetFurnitureQuantityInWorldForID(id);
        }

        public long GetFurnitureQuantityStoredForID(string id)
        {
            return _worldManager.GetFurnitureQuantityStoredForID(id);
        }

        public long GetCatUpgradeItemQuantityForID(string id)
        {
            return _worldManager.GetInventory().GetItemAmount(id);
        }

        public float GetPlayerLevel()
        {
            // Fractional level: whole level plus progress toward the next one, for example level 4
            // with 50 of 200 XP gives 4.25. At the last level (the -1 end-of-table sentinel) there
            // is no next one, so XP left over adds nothing.
            long xpRequired = GetXPRequiredForNextLevel();
            return _worldManager.GetInventory().Level +
                   (xpRequired < 0 ? 0 : _worldManager.GetInventory().XP / (float)xpRequired);
        }

        /// <summary>
        /// Changes the count without logging and without any upgrade-status notification.
        /// ModifyItems relies on this so it can notify once per batch instead of once per item.
        /// </summary>
        public void QuietModifyItem(CatUpgradeItemData item, long delta)
        {
            _playerInventory.ModifyItem(item.ID, delta);
        }

        public void ModifyItem(CatUpgradeItemData item, long delta)
        {
            // Amounts are read before and after the change only for the log line.
            var itemAmountBefore = _playerInventory.GetItemAmount(item.ID);

            QuietModifyItem(item, delta);

            var itemAmountAfter = _playerInventory.GetItemAmount(item.ID);

            Debug.LogFormat("+{0} Item {1} updated: {2} -> {3}", delta, item.ID, itemAmountBefore, itemAmountAfter);
            _catManager.OnCatUpgradeStatusChanged(_catManager.CatsAreAvailableForUpgrade());
        }

        /// <summary>
        /// Applies each proxy's amount, then recomputes upgrade status once. An empty list still
        /// triggers that single recompute.
        /// </summary>
        public void ModifyItems(List<UpgradeItemProxy> itemProxies)
        {
            foreach (var itemProxy in itemProxies)
            {
                // The item record is fetched to satisfy QuietModifyItem's parameter, which reads
                // only its ID.
                var catUpgradeItem = _dataManager.CatUpgradeItemDB.GetByID(itemProxy.id);

                var itemAmountBefore = _playerInventory.GetItemAmount(itemProxy.id);

                QuietModifyItem(catUpgradeItem, itemProxy.amount);

                var itemAmountAfter = _playerInventory.GetItemAmount(itemProxy.id);

                Debug.LogFormat("+{0} Item {1} updated: {2} -> {3}", itemProxy.amount, itemProxy.id, itemAmountBefore,
                    itemAmountAfter);
            }

            _catManager.OnCatUpgradeStatusChanged(_catManager.CatsAreAvailableForUpgrade());
        }

        /// <summary>
        /// Stamps the transaction with the TimeManager's current time; waitForFeedback defaults to
        /// false.
        /// </summary>
        public TransactionReceiptInstance ModifyCurrency(Currency currency, long delta)
        {
            var transaction = new TransactionInstance(currency, delta, _timeManager.GetTime());

            return ModifyCurrency(transaction);
        }

        public TransactionReceiptInstance ModifyCurrency(Currency currency, long delta, bool waitForFeedback)
        {
            var transaction = new TransactionInstance(currency, delta, _timeManager.GetTime());

            return ModifyCurrency(transaction, waitForFeedback);
        }

        public TransactionReceiptInstance ModifyCurrency(TransactionInstance transaction)
        {
            return ModifyCurrency(transaction, false);
        }

        /// <summary>
        /// Every overload ends here. The steps run in order: external mirrors first, then the local
        /// balance change, then the feedback instance is attached, and only then is
        /// OnCurrencyModified raised. Listeners therefore always receive a receipt that already
        /// carries its feedback instance.
        /// </summary>
        public TransactionReceiptInstance ModifyCurrency(TransactionInstance transaction,
            bool waitForFeedback)
        {
            // HC is mirrored to the server before the local change is made. The server callback
            // stores the returned transaction id, which the next HC call sends back. This local
            // change does not wait for that callback. A spend the wallet refuses below is not sent.
            if (transaction.Currency == Currency.HC)
            {
                // Delta is cast to int for the server calls. A spend sends the positive magnitude
                // with a quantity of 1.
                if (transaction.Delta > 0)
                    _platformServer.AddHC("Generic", (int) transaction.Delta, _playerInventory.LastHCTransaction,
                        data => { _playerInventory.LastHCTransaction = (int) data.hc_transaction_id; });
                else if (CanAfford(Currency.HC, -transaction.Delta))
                    _platformServer.SpendHC("Generic", (int) -transaction.Delta, 1, _playerInventory.LastHCTransaction,
                    data => { _playerInventory.LastHCTransaction = (int) data.hc_transaction_id; });
            }
            else if (transaction.Currency == Currency.EventCurrency)
            {
                // Event currency is credited to the event manager here and still goes through
                // ProcessTransaction's general path below, which also changes the inventory's own
                // balance for it. GetCurrency reports the event manager's figure instead.
                _igEventManager.AddEventCurrency((int) transaction.Delta);
            }

            var receipt = ProcessTransaction(transaction);

            var transactionFeedback = new TransactionFeedbackInstance(waitForFeedback);

            receipt.TransactionFeedbackInstance = transactionFeedback;

            // Raised whether the receipt succeeded or was refused.
            OnCurrencyModified(receipt);

            // For XP this runs after GiveXP has finished every level-up, so listeners get the
            // final fractional level, for example 6.25.
            if (receipt.TransactionInstance.Currency == Currency.XP)
                OnPlayerGainedXP(GetPlayerLevel());

            return receipt;
        }

        public long GetCurrency(Currency currency)
        {
            if (currency == Currency.EventCurrency)
            {
                return _igEventManager.CurrentEventCurrencyQuantity;
            }
            else
            {
                return _playerInventory.GetCurrency(currency);
            }
        }

        /// <summary>
        /// Dispatches on currency: XP and hearts have their own rules, and all others share the
        /// balance check below.
        /// </summary>
        private TransactionReceiptInstance ProcessTransaction(TransactionInstance transaction)
        {
            if (transaction.Currency == Currency.XP)
                return GiveXP(transaction);

            if (transaction.Currency == Currency.Hearts)
                return GiveHearts(transaction);

            var inventory = _worldManager.GetInventory();

            var originalValue = inventory.GetCurrency(transaction.Currency);

            // Refuses overdrafts. With 30 held and a delta of -50, 30 < 50, so nothing changes and
            // the receipt reads 30 -> 30 as unsuccessful. Positive deltas have no upper bound
            // here.
            if (transaction.Delta < 0 && originalValue < -transaction.Delta)
            {
                var receiptCanFalse = new TransactionReceiptInstance(transaction, originalValue, originalValue,
                    false);

                return receiptCanFalse;
            }

            inventory.ModifyCurrency(transaction.Currency, transaction.Delta);

            var receipt = new TransactionReceiptInstance(transaction, originalValue,
                inventory.GetCurrency(transaction.Currency), true);

            return receipt;
        }

        /// <summary>
        /// Levels are looked up by ID text from "1" to the row count. If the next level number
        /// exceeds the row count, or no row has that ID, a new PlayerLevelData with XPRequired -1
        /// marks that there is no further level. For example, with 10 rows at level 10 the next
        /// level is 11 &gt; 10, which gives -1.
        /// </summary>
        private PlayerLevelData GetNextPlayerLevelData()
        {
            var nextLevel = _worldManager.GetInventory().Level + 1;
            PlayerLevelData nextPlayerLevelData = null;
            if (_dataManager.PlayerLevelDB.Items.Count() >= nextLevel)
                nextPlayerLevelData = _dataManager.PlayerLevelDB.GetByID(nextLevel.ToString());

            if (nextPlayerLevelData == null)
            {
                nextPlayerLevelData = new PlayerLevelData();
                nextPlayerLevelData.XPRequired = -1;
            }

            return nextPlayerLevelData;
        }

        public long GetXPRequiredForNextLevel()
        {
            var nextPlayerData = GetNextPlayerLevelData();

            return nextPlayerData.XPRequired;
        }

        public long GetHeartsNeeded()
        {
            return GetHeartsNeeded(0);
        }

        /// <summary>
        /// Requirement is initial + rate × (deliveries + modifier), capped at the maximum. With
        /// initial 10, rate 5, 3 deliveries and modifier 0 this gives 25, and a cap of 20 lowers it
        /// to 20. A modifier of 1 gives the requirement one delivery further on.
        /// </summary>
        public long GetHeartsNeeded(int deliveryNumberModifier)
        {
            var heartsRequired = _dataManager.MiscConfigDB.Items[0].InitalHeartsForDelivery;

            heartsRequired += _dataManager.MiscConfigDB.Items[0].HeartRequirementIncrementRate *
                              (_worldManager.GetEarnedDeliveryTrackerInstance().NumDeliveries +
                               deliveryNumberModifier);

            heartsRequired = Mathf.Min(heartsRequired, _dataManager.MiscConfigDB.Items[0].HeartRequirementMaxCap);

            return heartsRequired;
        }

        /// <summary>
        /// Hearts fill a bar. Each time the total reaches the current requirement, an earned
        /// delivery is granted and the remainder carries over. Once the earned-delivery limit has
        /// been reached, hearts are cleared and the gain is refused.
        /// </summary>
        private TransactionReceiptInstance GiveHearts(TransactionInstance transaction)
        {
            var inventory = _worldManager.GetInventory();
            var originalValue = inventory.GetCurrency(transaction.Currency);

            if (_deliveryManager.EarnedDeliveryLimitReached())
            {
                inventory.Hearts = 0;

                return new TransactionReceiptInstance(transaction, originalValue, originalValue, false);
            }

            var nextRawValue = inventory.Hearts + transaction.Delta;

            var nextValue = GetHeartsNeeded();

            var barFills = 0;

            if (nextRawValue >= nextValue)
            {
                var nextRawValueAdjusted = nextRawValue;
                // Example: holding 8 hearts, a delta of 20 and a requirement of 10 give a raw
                // total of 28. The first fill leaves 18. If the requirement then becomes 15, the
                // second fill leaves 3, and the loop stops unless the next requirement is 3 or
                // less.
                while (nextRawValueAdjusted >= nextValue)
                {
                    // Checked before each fill. Reaching the limit part-way clears hearts and
                    // refuses the receipt, yet the deliveries already granted in this call remain,
                    // and BarFills counts them.
                    if (_deliveryManager.EarnedDeliveryLimitReached())
                    {
                        inventory.Hearts = 0;
                        return new TransactionReceiptInstance(transaction, originalValue, originalValue,
                            false) {BarFills = barFills};
                    }

                    nextRawValueAdjusted -= nextValue;

                    _statsManager.SendEvent(TrackedEvent.BasketEarned, null);
                    _deliveryManager.GetNewEarnedDelivery();

                    // Recomputed after each delivery because the requirement depends on the
                    // delivery count.
                    nextValue = GetHeartsNeeded();

                    barFills++;
                }

                inventory.Hearts = nextRawValueAdjusted;
            }
            else
            {
                // Below the requirement the delta is applied as it is. This branch also takes
                // negative deltas, with no floor check here.
                inventory.ModifyCurrency(transaction.Currency, transaction.Delta);
            }

            return new TransactionReceiptInstance(transaction, originalValue, inventory.GetCurrency(transaction.Currency),
                true) {BarFills = barFills};
        }

        /// <summary>
        /// XP is added only while a next level exists with a positive requirement. At the last
        /// level the gain is dropped, yet the receipt still reports success with BarFills 0.
        /// </summary>
        private TransactionReceiptInstance GiveXP(TransactionInstance transaction)
        {
            var levelUpIterations = 0;
            var inventory = _worldManager.GetInventory();
            var originalValue = inventory.XP;

            if (GetXPRequiredForNextLevel() > 0)
            {
                var nextRawValue = originalValue + transaction.Delta;

                var nextValue = GetXPRequiredForNextLevel();

                if (nextRawValue >= nextValue)
                {
                    var nextRawValueAdjusted = nextRawValue;
                    // Example: XP 150, a delta of 300, and requirements of 200 then 400. The raw
                    // 450 drops to 250 as the level rises by one; 250 < 400 stops the loop,
                    // leaving XP 250 and BarFills 1.
                    while (nextRawValueAdjusted >= nextValue)
                    {
                        nextRawValueAdjusted -= nextValue;
                        inventory.Level++;

                        nextValue = GetXPRequiredForNextLevel();

                        // Both events fire synchronously inside the loop, once per level and in
                        // order. Handlers therefore run while inventory XP still holds its value
                        // from before the gain, and they may call ModifyCurrency themselves.
                        OnPlayerLevelUp(inventory.Level);
                        OnLatePlayerLevelUp(inventory.Level);

                        levelUpIterations++;

                        // A negative requirement marks the last configured level. The loop stops
                        // here, once that level's level-up events have been raised.
                        if (nextValue < 0)
                            break;
                    }

                    // The leftover after the last level-up becomes the progress toward the next
                    // level.
                    inventory.XP = nextRawValueAdjusted;
                }
                else
                {
                    inventory.XP += transaction.Delta;
                }
            }

            return new TransactionReceiptInstance(transaction, originalValue,
                inventory.GetCurrency(transaction.Currency), true) {BarFills = levelUpIterations};
        }

        /// <summary>
        /// Reads the inventory for every currency, including EventCurrency, which GetCurrency reads
        /// from the event manager instead. An amount equal to the balance counts as affordable.
        /// </summary>
        public bool CanAfford(Currency currency, long currencyValue)
        {
            var inventoryCurrency = _worldManager.GetInventory().GetCurrency(currency);

            return currencyValue <= inventoryCurrency;
        }

        /// <summary>
        /// Clears kitten currency directly, bypassing ProcessTransaction, then raises a receipt
        /// whose delta is minus the old amount; 40 held gives 40 -&gt; 0 with a delta of -40.
        /// HandleCurrencyModified sends no stats event for this currency.
        /// </summary>
        public void EmptyKittenCurrency()
        {
            var inventory = _worldManager.GetInventory();
            var kittenAmount = inventory.KittenCurrency;

            var transaction = new TransactionInstance(Currency.KittenCurrency, -kittenAmount, _timeManager.GetTime());

            inventory.KittenCurrency = 0;

            OnCurrencyModified(new TransactionReceiptInstance(transaction, kittenAmount, 0, true));
        }

        public void SetHasAcceptedRatePrompt()
        {
            _playerInventory.RatePromptAccepted = true;
        }

        public bool HasAcceptedRatePrompt()
        {
            return _playerInventory.RatePromptAccepted;
        }

        public void SetRatePromptProgress(int newValue)
        {
            _playerInventory.LastRatePromptProgress = newValue;
        }

        public int GetRatePromptProgress()
        {
            return _playerInventory.LastRatePromptProgress;
        }

        /// <summary>
        /// Raises the tier to the paying tier only if it is lower, so a higher tier is kept.
        /// </summary>
        public void SetPlayerPaid()
        {
            if (_playerInventory.IAPTier < BASE_PAYING_TIER)
                _playerInventory.IAPTier = BASE_PAYING_TIER;
        }

        public bool HasPlayerPaid()
        {
            return _playerInventory.IAPTier >= BASE_PAYING_TIER;
        }

        /// <summary>
        /// Moves up only when the shop data has at least one pack at the next tier, so this method
        /// never enters a tier that has no packs.
        /// </summary>
        public void IncrementIAPTier()
        {
            var nextTierExists = _dataManager.ShopPackDB.Items.Where(i => i.Tier == _playerInventory.IAPTier + 1)
                                     .Count() > 0;

            if (nextTierExists)
                _playerInventory.IAPTier++;
        }

        /// <summary>
        /// Floors at the paying tier: at 2 or below nothing changes, so a decrement never drops a
        /// paid player back to 1. Only ResetIAPTier returns the tier to 1.
        /// </summary>
        public void DecrementIAPTier()
        {
            if (_playerInventory.IAPTier > BASE_PAYING_TIER)
                _playerInventory.IAPTier--;
        }

        public int GetIAPTier()
        {
            return _playerInventory.IAPTier;
        }

        public void ResetIAPTier()
        {
            _playerInventory.IAPTier = 1;
        }

        /// <summary>
        /// The last tiered purchase ID and the shop version are stored on the inventory as given,
        /// with no checks.
        /// </summary>
        public string GetLastIAPID()
        {
            return _playerInventory.LastTieredIAPID;
        }

        public void SetLastIAPID(string newLastIAPID)
        {
            _playerInventory.LastTieredIAPID = newLastIAPID;
        }

        public int GetCurrentShopVersion()
        {
            return _playerInventory.CurrentShopVersion;
        }

        public void SetShopVersion(int shopVersion)
        {
            _playerInventory.CurrentShopVersion = shopVersion;
        }
    }
}
