/*
 * Runs the game's store. It lists which shop packs are on offer and pays for in-game-currency
 * purchases straight from the inventory. Real-money purchases go to the IAP manager, and pack
 * contents are given once the store reports success. Stock comes in two kinds: a daily rotation of
 * upgrade items, deliveries and furniture, held in _shopItemInstances and mirrored in the world
 * manager, and IAP packs, some tracked as timed instances recorded the first time they are seen.
 * GameStarted must run before the rotation is used; results go out through the shop events.
 */
using System;
using System.Linq;
using UnityEngine;
using CatCafe.Managers;
using System.Collections.Generic;
using Runaway.Extensions;
using Zenject;
using CatCafe.Data;
using CatCafe.Events;
using CatCafe.Injection;
using UPlatform;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Interfaces;

namespace CatCafe.Managers
{
    /// <summary>
    /// Serves as the storefront handed to the IAP manager, supplying SKU lists and receiving
    /// completion and failure callbacks, and as a startable that finishes its setup in GameStarted.
    /// </summary>
    public class ShopManager : IRunawayStorefront, IGameStartable
    {
        /// <summary>
        /// Floor applied to the player level when judging furniture unlocks, so a level 2 player is
        /// treated as level 4.
        /// </summary>
        private const int CONSIDERED_LEVEL_FOR_FURNITURE = 4;

        /// <summary>
        /// Raised at the start of each Purchase call, before the pack is looked up, so it fires
        /// even for an unknown ID.
        /// </summary>
        public event ShopEventHandler OnPurchaseRequest;
        /// <summary>
        /// Raised after a currency purchase succeeds and after the store reports a real-money
        /// purchase; in the real-money case the transaction argument is null.
        /// </summary>
        public event ShopEventHandler OnPurchaseComplete;
        /// <summary>
        /// Raised when currency could not be taken for a currency purchase, or when the store
        /// reports a failed real-money purchase.
        /// </summary>
        public event ShopEventHandler OnPurchaseFailed;
        /// <summary>
        /// Raised only from the store failure callback, carrying the store's error code along with
        /// the pack ID.
        /// </summary>
        public event IAPFailedEventHandler OnIAPPurchaseFailed;

        private const int TIERED_IAP_RANDOM_SELECTION_COUNT = 1;   // unused
        private const long TIERED_IAP_RANDOM_SELECTION_FREQUENCY = (long)24 * 60 * 60;    // unused
        /// <summary>
        /// Compared with the player level; new tiered IAP offers are only rolled at level 5 and
        /// above.
        /// </summary>
        private const float TIERED_IAP_LEVEL_REQUIREMENT = 5;
        private const long TIERED_IAP_DELAY = (long)24 * 60 * 60;

        /// <summary>
        /// Reads the same IAP manager state as IAPManagerIsInitialised.
        /// </summary>
        public bool PurchasingAvailable { get { return _iapManager.IsInitialised(); } }

        /// <summary>
        /// Called by Zenject with every dependency. Subscribes to FCM status changes and registers
        /// with the startable manager, which leads on to GameStarted; no shop data is touched here.
        /// </summary>
        [Inject]
        private void Initialize(DataManager dataManager, InventoryManager inventoryManager, FurnitureManager furnitureManager, StatisticsManager statsManager, StartableManager startableManager, TimeManager timeManager, IAPManager iapManager, PlatformServer<WorldInstance, CatCafePublicData> platformServer, WorldManager worldManager, ItemManager itemManager, DeliveryManager deliveryManager, ModalDialogueManager modalDialogueManager, LocalizationManager localizationManager, GlobalSettings globalSettings, FCMManager fcmManager)
        {
            _dataManager = dataManager;
            _inventoryManager = inventoryManager;
            _furnitureManager = furnitureManager;
            _statsManager = statsManager;
            _iapManager = iapManager;
            _timeManager = timeManager;
            _startableManager = startableManager;
            _platformServer = platformServer;
            _worldManager = worldManager;
            _itemManager = itemManager;
            _deliveryManager = deliveryManager;
            _modalDialogueManager = modalDialogueManager;
            _localizationManager = localizationManager;
            _globalSettings = globalSettings;
            _fcmManager = fcmManager;
            _fcmManager.OnFCMStatusChanged += HandleFCMStatusChanged;

            _startableManager.RegisterForStartup(this);
        }

        private void HandleFCMStatusChanged(FCMState newState)
        {
        }

        public bool IAPManagerIsInitialised()
        {
            return _iapManager.IsInitialised();
        }

        /// <summary>
        /// Discards the whole rotation, in both the local list and the world manager, along with
        /// every timed shop pack record, then builds fresh rotation items. The IAP query at the end
        /// runs only for its side effects: availability checks recreate timed pack records and may
        /// roll a tiered offer. Its returned list is dropped.
        /// </summary>
        public void ForceReloadShop()
        {
            // The list is still null when this runs from GameStarted before LoadShopItemInstances
            // has assigned it.
            if (_shopItemInstances == null)
                _shopItemInstances = new List<ShopItemInstance>();

            _shopItemInstances.Clear();

            _worldManager.RemoveAllShopItems();
            _worldManager.RemoveAllTimedShopPacks();

            CreateNewShopItems();
            GetActiveAndAvailableIAPPacks();
        }

        /// <summary>
        /// Builds the content lists that purchases and PlayerCanPurchase read. Afterwards the local
        /// rotation list is reloaded from the world manager, replacing the references it held
        /// before.
        /// </summary>
        public void CacheItemInfoForShopPacks()
        {
            var shopPackDB = _dataManager.ShopPackDB;
            foreach (var shopPack in shopPackDB.Items)
            {
                if (shopPack.ContentList == null)
                {
                    // Built only when missing, so a database pack's list is computed once and then
                    // reused.
                    shopPack.ContentList = _itemManager.CreateGiftItemInstanceListForAllContents(shopPack.Contents);
                }
            }

            var shopItems = _worldManager.GetAllShopItems();
            foreach(var shopItem in shopItems)
            {
                // Rotation items get their ConstructedData list rebuilt on every call.
                shopItem.ConstructedData.ContentList = _itemManager.CreateGiftItemInstanceListForAllContents(shopItem.ConstructedData.Contents);
            }

            _shopItemInstances = _worldManager.GetAllShopItems(false);
        }

        /// <summary>
        /// Returns the IDs of IAP packs to show. Plain IAP packs and bundles come from the
        /// database, filtered by IsShopPackAvailable, which may create timed records as it runs. At
        /// most one tiered offer is added, and only while no bundle is available. Existing tiered
        /// records are split into one still open and those expired or bought. The latter are
        /// removed and lower the IAP tier unless debugForceKeepIAPTier is set.
        /// </summary>
        public IList<string> GetActiveAndAvailableIAPPacks(bool debugForceKeepIAPTier=false)
        {
            // ToList forces the lazy query here, so availability side effects happen now rather
            // than whenever the list is read.
            IList<string> activePackIDs = GetPackIDsWhere(pack => pack.IsIAP && pack.PackType != ShopPackType.TieredIAP && pack.PackType != ShopPackType.Bundle && pack.PackType != ShopPackType.FCM && IsShopPackAvailable(pack)).ToList();

            IList<string> bundleIAPPacks = GetPackIDsWhere(pack => pack.IsIAP && pack.PackType == ShopPackType.Bundle && IsShopPackAvailable(pack)).ToList();

            TimedShopPackInstance alreadyActiveTieredIAP = null;
            List<TimedShopPackInstance> cullableExpiredTieredPacks = new List<TimedShopPackInstance>();
            var currentTimedPackTieredIAPs = _worldManager.GetCurrentTimedTieredShopPacks();

            foreach (TimedShopPackInstance instance in currentTimedPackTieredIAPs)
            {
                var pack = _dataManager.ShopPackDB.GetByID(instance.ShopPackID);
                if (pack.PackType == ShopPackType.TieredIAP)
                {
                    // Example: a record created at 10:00 with a 24 hour duration stays open until
                    // 10:00 the next day; at 11:00 that day it becomes cullable. A bought record
                    // is cullable at once.
                    var endTime = instance.DayCreated + pack.OfferDuration;
                    var currentTime = _timeManager.GetLocalisedTime();


                    if (currentTime < endTime && instance.AmountPurchased == 0)
                    {
                        alreadyActiveTieredIAP = instance; // not yet expired or purchased
                    }                    
                    else
                    {
                        // active pack that has expired or been purchased
                        cullableExpiredTieredPacks.Add(instance);
                    }
                }
            }

            // add pack ID for each
            foreach (string bundlePackID in bundleIAPPacks)
            {
                activePackIDs.Add(bundlePackID);
            }

            if (cullableExpiredTieredPacks.Count > 0) // we have found expired packs in the CURRENT packs
            {
                // decrement IAP tier
                if (!debugForceKeepIAPTier)
                {
                    // Lowers the tier once per call, however many records are culled.
                    _inventoryManager.DecrementIAPTier();
                }
                // player has expired the previous Tiered IAP offer
                // cull these packs and create a new one
                foreach (TimedShopPackInstance packToRemove in cullableExpiredTieredPacks)
                {
                    // Removing the record clears the way for a later roll to choose a fresh tiered
                    // offer.
                    _worldManager.RemoveTimedShopPack(packToRemove); // remove expired Tiered IAPs
                }
            }

            // nothing is currently active, are there any new packs to spawn?
            if (bundleIAPPacks.Count == 0)
            {
                // no Bundle Packs - spawn NEW TieredIAP based on IAP Tier and level
                if (alreadyActiveTieredIAP != null)
                {
                    // An open offer is shown again as it is, so no new tiered pack is rolled while
                    // one is live.
                    activePackIDs.Add(alreadyActiveTieredIAP.ShopPackID);   // add the already active IAP ID!
                }
                else if(_inventoryManager.GetPlayerLevel() >= TIERED_IAP_LEVEL_REQUIREMENT)
                {
                    // A new offer is rolled only once GetTime passes the stored start time plus
                    // the interval from the misc config.
                    var startTime = _worldManager.GetLastTieredIAPStartTime();
                    var interval = _dataManager.MiscConfigDB.Items[0].TieredIAPTimeSpan;

                    if (_timeManager.GetTime() > startTime + interval)
                    {
                        var newIAPID = GetNewValidTieredIAP();
                        // The start time is stored whether or not a pack is found, so an empty
                        // roll also waits a full interval before the next try.
                        _worldManager.SetLastTieredIAPStartTime(_timeManager.GetTime());

                        // GetNewValidTieredIAP returns string.Empty when nothing qualifies. The
                        // IsShopPackAvailable call also creates the timed record that starts the
                        // offer's countdown.
                        if (newIAPID != string.Empty && IsShopPackAvailable(_dataManager.ShopPackDB.GetByID(newIAPID)))
                        {
                            activePackIDs.Add(newIAPID);
                        }
                    }
                }                
            }

            return activePackIDs;
        }

        /// <summary>
        /// Picks at random among tiered packs whose tier matches the player's IAP tier, or is 0 for
        /// any tier, and whose MinLevel is at or below the player level. The last offered ID is
        /// left out so the same pack is not offered twice running, and the choice is saved as the
        /// new last ID. Returns string.Empty if nothing qualifies.
        /// </summary>
        private string GetNewValidTieredIAP()
        {
            var playerIAPTier = _inventoryManager.GetIAPTier();
            var lastIAP = _inventoryManager.GetLastIAPID();
            var playerLevel = _inventoryManager.GetPlayerLevel();

            var elligibleIAPPacks = GetPackIDsWhere(pack => pack.IsIAP && pack.PackType == ShopPackType.TieredIAP && (pack.Tier == playerIAPTier || pack.Tier == 0) && pack.MinLevel <= playerLevel && pack.ID != lastIAP).ToList();

            if (elligibleIAPPacks.Count > 0)
            {
                string newIAPID = elligibleIAPPacks.RandomItem();       // select a pack at random from selection pool                
                _inventoryManager.SetLastIAPID(newIAPID);
                return newIAPID;
            }

            return string.Empty;
        }

        /// <summary>
        /// Inactive packs are never available. Packs with a positive OfferDuration go through the
        /// timed check, which can create a record; others only need PlayerCanPurchase.
        /// </summary>
        private bool IsShopPackAvailable(ShopPackData pack)
        {
            if (pack.Active)
            {
                if (pack.OfferDuration > TimeSpan.Zero)
                {
                    return CheckIfAvailableAndMaybeCreateTimedShopPack(pack);
                }
                else if (PlayerCanPurchase(pack))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first time a pack passes the level bounds, it gets a timed record stamped with the
        /// localised time, which opens its offer window. Later calls skip the level bounds and
        /// check only purchases and whether the window has closed.
        /// </summary>
        private bool CheckIfAvailableAndMaybeCreateTimedShopPack(ShopPackData shopPack)
        {
            if (PlayerCanPurchase(shopPack) == false)
                return false;
            
            var timedInstance = _worldManager.GetTimedInstanceForShopPackID(shopPack.ID);

            // if this is the first time we've seen this pack, create an instance for it
            if (timedInstance == null)
            {
                // A MinLevel or MaxLevel of 0 sets no bound on that side. Example: with MinLevel 5
                // and MaxLevel 0, a level 3 player gets false and no record is made, so the check
                // repeats later until level 5 creates one.
                float playerLevel = _inventoryManager.GetPlayerLevel();

                // Check if level is too low or too high
                if (shopPack.MinLevel > 0 && playerLevel < shopPack.MinLevel) return false;
                if (shopPack.MaxLevel > 0 && playerLevel > shopPack.MaxLevel) return false;

                var newInstance = new TimedShopPackInstance(shopPack.ID, _timeManager.GetLocalisedTime());
                _worldManager.AddTimedShopPack(newInstance);
                return true;
            }
            else if (shopPack.PackType == ShopPackType.Bundle && timedInstance.AmountPurchased != 0)
            {
                return false;   // prevent multiple purchases of bundle packs within offer duration
            }
            else if (shopPack.PackType == ShopPackType.TieredIAP && timedInstance.AmountPurchased != 0)
            {
                return false;   // a tiered IAP cannot be purchased twice (in case they were put aside in the old UI)
            }

            // we've seen this pack before, check if it should still be available
            var endTime = timedInstance.DayCreated + shopPack.OfferDuration;
            var currentTime = _timeManager.GetLocalisedTime();
            // Timed packs of other types can be bought any number of times until the window
            // closes.
            return currentTime < endTime;
        }

        /// <summary>
        /// Collects the base SKUs of matching packs, then their discount SKUs, skipping null or
        /// empty ones. The predicate runs twice per pack, once for each pass, and duplicates are
        /// kept.
        /// </summary>
        public IEnumerable<string> GetPackSkusWhere(Func<ShopPackData, bool> predicate)
        {
            var shopPackDB = _dataManager.ShopPackDB;
            var skus = GetPackIDsWhere(predicate)
                .Select(id => shopPackDB.GetByID(id))
                .Select(pack => pack.SKU)
                .Where(s => !string.IsNullOrEmpty(s))
                .ToList();
            skus.AddRange(GetPackIDsWhere(predicate)
                .Select(id => shopPackDB.GetByID(id))
                .Select(pack => pack.DiscountSKU)
                .Where(s => !string.IsNullOrEmpty(s))
                .ToList());
            return skus;
        }

        /// <summary>
        /// Lazy: the predicate runs only when the result is enumerated, and again on each
        /// enumeration, which matters for predicates with side effects such as IsShopPackAvailable.
        /// </summary>
        public IEnumerable<string> GetPackIDsWhere(Func<ShopPackData, bool> predicate)
        {
            var shopPackDB = _dataManager.ShopPackDB;
            return shopPackDB.GetAllItemIDs()
                .Select(id => shopPackDB.GetByID(id))
                .Where(pack => predicate(pack))
                .Select(pack => pack.ID);
        }

        public string GetLocalisedPriceStringForSKU(string sku)
        {
            return _iapManager.getLocalisedPriceString(sku);
        }

        /// <summary>
        /// Routes by price currency: real-money packs go to the store, while others are paid from
        /// the inventory at once. An unknown ID raises OnPurchaseRequest and nothing else.
        /// </summary>
        public void Purchase(string ID, bool forceDiscount = false)
        {
            if (OnPurchaseRequest != null) OnPurchaseRequest(this, new ShopEventArgs(ID));

            var shopPack = _dataManager.ShopPackDB.GetByID(ID);
            if (shopPack != null)
            {
                if (shopPack.PriceCurrency == Currency.RealCurrency)
                {
                    AsyncPurchase(shopPack, forceDiscount);
                }
                else
                {
                    SyncPurchase(shopPack);
                }
            }
        }

        /// <summary>
        /// Same routing for a rotation item; a currency purchase uses the instance's own price and
        /// contents.
        /// </summary>
        public void Purchase(ShopItemInstance shopItemInstance, bool forceDiscount = false)
        {
            if (OnPurchaseRequest != null) OnPurchaseRequest(this, new ShopEventArgs(shopItemInstance));

            var shopPack = shopItemInstance.ShopPackData;
            if(shopPack != null)
            {
                if (shopPack.PriceCurrency == Currency.RealCurrency)
                {
                    AsyncPurchase(shopPack, forceDiscount);
                }
                else
                {
                    SyncPurchase(shopItemInstance);
                }
            }
        }

        /// <summary>
        /// FCM players get the discounted price when the pack has a positive DiscountPrice. The
        /// price is taken from the inventory as a negative change. Only a successful transaction
        /// gives the contents, sends the stats event and raises OnPurchaseComplete; otherwise
        /// OnPurchaseFailed fires and nothing is given.
        /// </summary>
        private void SyncPurchase(ShopPackData shopPack)
        {
            bool isFCMOffer = _fcmManager.IsPlayerFCM() && shopPack.DiscountPrice > 0;
            var price = shopPack.GetPrice(isFCMOffer);
            TransactionReceiptInstance transaction = _inventoryManager.ModifyCurrency(shopPack.PriceCurrency, -(long)price);

            if (transaction.TransactionSuccessful)
            {
                var receipts = GivePackContents(shopPack);
                _statsManager.SendEvent(
                    TrackedEvent.ShopPurchase, 
                    new Dictionary<string, string> { { "ShopPackID", shopPack.ID } }
                    );
                if (OnPurchaseComplete != null) OnPurchaseComplete(this, new ShopEventArgs(shopPack.ID, transaction, receipts));
            }
            else if (OnPurchaseFailed != null)
                OnPurchaseFailed(this, new ShopEventArgs(shopPack.ID));
        }

        private void SyncPurchase(ShopItemInstance shopItemInstance)
        {
            // Same rules as the pack overload, but the price comes from the instance and the stats
            // event records the instance's ItemID.
            bool isFCMOffer = _fcmManager.IsPlayerFCM() && shopItemInstance.ShopPackData.DiscountPrice > 0;
            var price = shopItemInstance.GetPrice(isFCMOffer);
            TransactionReceiptInstance transaction = _inventoryManager.ModifyCurrency(shopItemInstance.ShopPackData.PriceCurrency, -(long)price);

            if (transaction.TransactionSuccessful)
            {
                var receipts = GivePackContents(shopItemInstance);
                _statsManager.SendEvent(
                    TrackedEvent.ShopPurchase,
                    new Dictionary<string, string> { { "ShopPackID", shopItemInstance.ItemID } }
                    );
                if (OnPurchaseComplete != null) OnPurchaseComplete(this, new ShopEventArgs(shopItemInstance, transaction, receipts));
            }
            else if (OnPurchaseFailed != null)
                OnPurchaseFailed(this, new ShopEventArgs(shopItemInstance));
        }

        /// <summary>
        /// Only asks the store to buy the SKU. Contents are given later in OnPurchaseCompleted, and
        /// failures come back through OnPurchaseFailed. The discount SKU is used for FCM players
        /// when the pack has one, or whenever forceDiscount is set.
        /// </summary>
        private void AsyncPurchase(ShopPackData shopPack, bool forceDiscount=false)
        {
            // for now we always use discounted prices from FCM. forceDiscount overrides this when the player has purchased directly from a timed IAP hint
            bool isFCMOffer = (_fcmManager.IsPlayerFCM() && !String.IsNullOrEmpty(shopPack.DiscountSKU)) || forceDiscount;
            var packSku = shopPack.GetSku(isFCMOffer);

            // With FreePurchases on, the IAP manager's debug path is used in place of a store
            // purchase.
            if (_globalSettings.FreePurchases)
            {
                _iapManager._debugGiveFreePurchase(packSku);
            }
            else
            {
                _iapManager.PurchaseProduct(packSku);
            }
        }

        /// <summary>
        /// Gives each content entry according to its type and returns one receipt per entry, in the
        /// same order. Only currency entries produce a real receipt; the rest add null. Cat entries
        /// are given with a quantity of 1. An unhandled type throws after any earlier entries have
        /// already been given.
        /// </summary>
        private IList<TransactionReceiptInstance> GivePackContents(List<ItemInfoInstance> shopPack)
        {
            var receipts = new List<TransactionReceiptInstance>();
            foreach (var packInfo in shopPack)
            {
                switch (packInfo.ItemType)
                {
                    case ItemType.Furniture:
                        _furnitureManager.GiveFurniture(packInfo.ItemID, packInfo.Quantity);
                        receipts.Add(null);
                        break;
                    case ItemType.GenericCurrency:
                        receipts.Add(_inventoryManager.ModifyCurrency(packInfo.Currency, packInfo.Quantity, true));
                        break;
                    case ItemType.Delivery:
                        // A delivery entry opens a free instant basket for the item ID rather than
                        // adding stock.
                        DeliveryInstance instance = _deliveryManager.GetInstantBasket(packInfo.ItemID, false);
                        _deliveryManager.OpenFreeDeliveryInstance(instance);
                        receipts.Add(null);
                        break;
                    case ItemType.CatUpgradeItem:
                        CatUpgradeItemData itemData = _dataManager.CatUpgradeItemDB.GetByID(packInfo.ItemID);
                        _inventoryManager.ModifyItem(itemData, packInfo.Quantity);
                        receipts.Add(null);
                        break;
                    case ItemType.Cats:
                        _itemManager.GiveItem(new ItemInfoInstance(ItemType.Cats, packInfo.ItemID, 1), true);
                        receipts.Add(null);
                        break;
                    case ItemType.FCMSubscription:
                        // FCM subscriptions are given under the fixed item ID "FCM", using the
                        // entry's quantity.
                        _itemManager.GiveItem(new ItemInfoInstance(ItemType.FCMSubscription, "FCM", packInfo.Quantity), true);
                        receipts.Add(null);
                        break;
                    default:
                        receipts.Add(null);
                        throw new NotImplementedException("ShopManager.Purchase cannot give this item type at present");
                }
            }
            return receipts;
        }

        private IList<TransactionReceiptInstance> GivePackContents(ShopPackData shopPack)
        {
            return GivePackContents(shopPack.ContentList);
        }

        private IList<TransactionReceiptInstance> GivePackContents(ShopItemInstance shopItemInstance)
        {
            return GivePackContents(shopItemInstance.ShopPackData.ContentList);
        }

        /// <summary>
        /// Matches either the base or the discount SKU. Returns null when no pack uses the SKU;
        /// SingleOrDefault throws if more than one does.
        /// </summary>
        private string GetPackIDForSKU(string sku)
        {
            var shopPackDB = _dataManager.ShopPackDB;

            return shopPackDB.GetAllItemIDs()
                .Select(id => shopPackDB.GetByID(id))
                .Where(pack => pack.SKU == sku || pack.DiscountSKU == sku)
                .Select(pack => pack.ID)
                .SingleOrDefault();
        }

        /// <summary>
        /// Both store callbacks find their pack through here.
        /// </summary>
        private ShopPackData GetShopPackForSKU(string sku)
        {
            var packID = GetPackIDForSKU(sku);
            return _dataManager.ShopPackDB.GetByID(packID);
        }


        /// <summary>
        /// This and the next two methods give the store the active packs of each SKU type, with
        /// base and discount SKUs together.
        /// </summary>
        List<string> IRunawayStorefront.GetConsumableSkus()
        {
            var skus = GetPackSkusWhere(pack => pack.SKUType == SKUType.Consumable && pack.Active == true)
                .ToList();
            return skus;
        }

        List<string> IRunawayStorefront.GetNonConsumableSkus()
        {
            return GetPackSkusWhere(pack => pack.SKUType == SKUType.NonConsumable && pack.Active == true)
                .ToList();
        }

        List<string> IRunawayStorefront.GetSubscriptionSkus()
        {
            return GetPackSkusWhere(pack => pack.SKUType == SKUType.Subscription && pack.Active == true)
                .ToList();
        }

        /// <summary>
        /// Only logs; no event is raised and no retry is made here.
        /// </summary>
        void IRunawayStorefront.OnInitialiseFailed(IAPErrors error)
        {
            Debug.Log("Shop initialization failed.");
        }

        /// <summary>
        /// Handles a finished real-money purchase. It sends price, currency and SKU to stats, gives
        /// the pack contents, and counts the purchase on the pack's timed record. It then raises
        /// the IAP tier for tiered packs and marks the player as paying, all before raising
        /// OnPurchaseComplete.
        /// </summary>
        void IRunawayStorefront.OnPurchaseCompleted(string sku)
        {
            var pack = GetShopPackForSKU(sku);
            var price = _iapManager.getLocalisedPrice(sku);
            var currencyCode = _iapManager.getLocalisedCurrencyCode(sku);

            _statsManager.SendEvent(
                TrackedEvent.ShopPurchase, 
                new Dictionary<string, string> {
                    { "ShopPackID", pack.ID },
                    { "ShopPackPrice", price.ToString() },
                    { "CurrencyCode", currencyCode },
                    { "SKU", sku },
                    { "AdjustToken", pack.AdjustToken }
                });

            var contentsReceipts = GivePackContents(pack);

            TimedShopPackInstance instance = GetTimedShopPackInstanceForSKU(sku);
            if(instance != null)
            {
                // This count is what blocks a second purchase of a bundle or tiered offer, and
                // what lets GetActiveAndAvailableIAPPacks cull a bought tiered offer.
                instance.AmountPurchased++;
            }

            switch (pack.PackType)
            {
                case ShopPackType.TieredIAP:
                    _inventoryManager.IncrementIAPTier();
                    break;
            }

            _inventoryManager.SetPlayerPaid();
            if (OnPurchaseComplete != null) OnPurchaseComplete(this, new ShopEventArgs(pack.ID, null, contentsReceipts));
        }

        /// <summary>
        /// Maps each timed record to its pack, keeps those whose base SKU equals the given one,
        /// then maps back to the record. A SKU matching only a DiscountSKU finds nothing and
        /// returns null; more than one match throws.
        /// </summary>
        private TimedShopPackInstance GetTimedShopPackInstanceForSKU(string sku)
        {
            return _worldManager.WorldInstance.TimedShopPackDB
                .Items
                .Select(s => GetShopPackForTimedShopPackInstance(s))
                .Where(s => s.SKU == sku)
                .Select(s => GetTimedShopPackInstanceForShopPack(s))
                .SingleOrDefault();
        }

        /// <summary>
        /// Returns null if no pack has the record's ID; throws if the ID appears more than once.
        /// </summary>
        private ShopPackData GetShopPackForTimedShopPackInstance(TimedShopPackInstance instance)
        {
            return _dataManager.ShopPackDB.Items
                .Where(s => s.ID == instance.ShopPackID)
                .SingleOrDefault();
        }

        /// <summary>
        /// Returns null when the pack has no timed record, and throws if it has more than one.
        /// </summary>
        public TimedShopPackInstance GetTimedShopPackInstanceForShopPack(ShopPackData data)
        {
            return _worldManager.WorldInstance.TimedShopPackDB
                .Items
                .Where(i => i.ShopPackID == data.ID)
                .SingleOrDefault();
        }

        /// <summary>
        /// A null or empty SKU leaves the pack ID null. Both failure events are raised with that
        /// ID.
        /// </summary>
        void IRunawayStorefront.OnPurchaseFailed(string sku, IAPErrors error)
        {
            // figure out the pack that was purchased from the SKU
            var shopPack = default(string);
            if (!string.IsNullOrEmpty(sku))
            {
                shopPack = GetPackIDForSKU(sku);
            }

            if (OnIAPPurchaseFailed != null) OnIAPPurchaseFailed(this, new IAPFailedEventArgs(shopPack, error));
            if (OnPurchaseFailed != null) OnPurchaseFailed(this, new ShopEventArgs(shopPack));
        }

        /// <summary>
        /// The same call GameStarted makes first.
        /// </summary>
        public void InitialisePurchasing()
        {
            _iapManager.InitialisePurchasing(this, _platformServer);
        }

        /// <summary>
        /// Order matters. ForceReloadShop runs before the rotation list is loaded, so it must cope
        /// with a null list. LoadShopItemInstances then reads what the world manager holds and may
        /// reroll it for the day. The final cache call builds the content lists that purchases
        /// read.
        /// </summary>
        public void GameStarted()
        {
			_iapManager.InitialisePurchasing(this, _platformServer);
            if (HasShopDataUpdated())
            {
                ForceReloadShop();
            }

            LoadShopItemInstances();
            CacheItemInfoForShopPacks();
        }

        /// <summary>
        /// True when the rotation is empty or any item was created on a different calendar day, in
        /// localised time, than now. Example: an item created at 23:50 is due for reset at 00:05.
        /// The list must already be loaded.
        /// </summary>
        public bool CheckShopDailyReset() //  checks to see if SHOP ROTATION items need to be reset for a daily interval
        {
            if (_shopItemInstances.Count() <= 0) return true;

            for (int i = 0; i < _shopItemInstances.Count(); i++)
            {
                if (_shopItemInstances[i].DayCreated.Date != _timeManager.GetLocalisedTime().Date)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the listing version in the misc config with the one saved in the inventory.
        /// When the config is higher, it saves the new version and returns true, so a forced reload
        /// happens once per version rise.
        /// </summary>
        public bool HasShopDataUpdated() // if key configurable values are changed in the MiscConfig table, hot loading can be forced
        {
            int currentShopVersion = _inventoryManager.GetCurrentShopVersion();
            int newShopVersion = _worldManager.GetEarnedDeliveryTrackerInstance().DeliveryVersionNumber = _dataManager.MiscConfigDB.Items[0].ShopListingVersionNumber;
            if (newShopVersion > currentShopVersion)
            {
                SetShopDataUpdated();
                return true;
            }
            return false;
        }

        public void SetShopDataUpdated()
        {
            _inventoryManager.SetShopVersion(_worldManager.GetEarnedDeliveryTrackerInstance().DeliveryVersionNumber = _dataManager.MiscConfigDB.Items[0].ShopListingVersionNumber);
        }

        /// <summary>
        /// Rerolls the rotation: removes the current items from the world and the list, then builds
        /// a new set.
        /// </summary>
        public void GetNewItems()
        {
            RemoveNonIAPShopItems();

            CreateNewShopItems();
        }

        /// <summary>
        /// Loads the saved rotation, then rerolls it if it is empty or dates from another day.
        /// </summary>
        private void LoadShopItemInstances()
        {
            _shopItemInstances = _worldManager.GetAllShopItems(false);

            if (CheckShopDailyReset()) //  checks to see if SHOP ROTATION items need to be reset for a daily interval
            {
                GetNewItems();
            }
        }

        private void RemoveNonIAPShopItems()
        {
            foreach (var instance in _shopItemInstances)
            {
                _worldManager.RemoveShopItem(instance);
            }

            _shopItemInstances.Clear();
        }

        /// <summary>
        /// Builds the rotation in three parts. Upgrade items: one per Item pack, capped by how many
        /// upgrade items are available. With 10 available and 3 packs, indices 0, 1 and 2 draw from
        /// Common, Common or Uncommon, and Uncommon or Rare. Deliveries: one per Delivery pack.
        /// Furniture: one random piece per non-FCM Customisation pack. Each item goes into the
        /// local list and the world manager, and content lists are cached at the end.
        /// </summary>
        private void CreateNewShopItems()
        {
            //  UPGRADE ITEMS
            var itemPacks = _dataManager.ShopPackDB.Items.Where(i => i.PackType == ShopPackType.Item).ToList();
            for (int i = 0; i < Mathf.Min(_itemManager.GetAvailableCatUpgradeItems().Count, itemPacks.Count()); i++)
            {
                var shopItem = MakeUpgradeItemPackInstance(i);
                _shopItemInstances.Add(shopItem);
                _worldManager.AddShopItem(shopItem);
            }

            //  DELIVERIES
            var deliveryPacks = _dataManager.ShopPackDB.Items.Where(i => i.PackType == ShopPackType.Delivery).ToList();
            for (int i = 0; i < deliveryPacks.Count; i++)
            {
                var shopItem = MakeDeliveryPackInstance(deliveryPacks[i]);
                _shopItemInstances.Add(shopItem);
                _worldManager.AddShopItem(shopItem);
            }

            //  FURNITURE
            var furniturePacks = _dataManager.ShopPackDB.Items.Where(i => i.PackType == ShopPackType.Customisation && !i.IsFCMOnly).ToList();
            for (int i = 0; i < furniturePacks.Count(); i++)
            {
                // Each piece joins the list before the next pick, and
                // IsFurnitureItemAvailableForPurchase skips IDs already listed, so pieces differ
                // within one reroll.
                var shopItem = MakeFurniturePackInstance();
                _shopItemInstances.Add(shopItem);
                _worldManager.AddShopItem(shopItem);
            }

            CacheItemInfoForShopPacks();
        }

        private ShopItemInstance MakeDeliveryPackInstance(ShopPackData data)
        {
            // This day stamp is what CheckShopDailyReset compares with today.
            var shopItem = new ShopItemInstance(data, _timeManager.GetLocalisedTime(), true);
            shopItem.DayCreated = _timeManager.GetLocalisedTime();
            return shopItem;
        }

        /// <summary>
        /// The index picks the rarity band in GetUpgradeItem.
        /// </summary>
        private ShopItemInstance MakeUpgradeItemPackInstance(int index)
        {
            ShopItemInstance shopItem;
            CatUpgradeItemData item = GetUpgradeItem(index);
            shopItem = new ShopItemInstance(item, _timeManager.GetLocalisedTime());
            return shopItem;
        }

        private ShopItemInstance MakeFurniturePackInstance(bool fcmPack=false)
        {
            ShopItemInstance shopItem;
            FurnitureItemData item = GetRandomFurnitureItem(fcmPack);
            shopItem = new ShopItemInstance(item, _timeManager.GetLocalisedTime());
            return shopItem;
        }

        /// <summary>
        /// Picks a random available upgrade item from the band chosen by index, avoiding items
        /// already in the shop where it can.
        /// </summary>
        private CatUpgradeItemData GetUpgradeItem(int index)
        {
            int actingPlayerLevel = (int)_inventoryManager.GetPlayerLevel();
            if (actingPlayerLevel < CONSIDERED_LEVEL_FOR_FURNITURE)
                actingPlayerLevel = CONSIDERED_LEVEL_FOR_FURNITURE;

            List<CatUpgradeItemData> randomRarityItems = new List<CatUpgradeItemData>();
            // Walks the index down one step per pass until some rarity group has items; index 3
            // with no Epic or Legendary items falls back to Uncommon and Rare, then to Common and
            // Uncommon, then Common. If every group is empty the index goes negative and items of
            // any rarity are used.
            while (randomRarityItems.Count() <= 0) // this loop guarantees that the selected rarity has an adequate number of items available
            {
                if (index == 0)
                {
                    randomRarityItems = _itemManager.GetAvailableCatUpgradeItemsOfRarity(new List<ItemRarity> {
                        ItemRarity.Common
                });
                }
                else if (index == 1)
                {
                    randomRarityItems = _itemManager.GetAvailableCatUpgradeItemsOfRarity(new List<ItemRarity> {
                        ItemRarity.Common,
                        ItemRarity.Uncommon
                        });
                }
                else if (index == 2)
                {
                    randomRarityItems = _itemManager.GetAvailableCatUpgradeItemsOfRarity(new List<ItemRarity> {
                        ItemRarity.Uncommon,
                        ItemRarity.Rare
                    });
                }
                else if (index == 3)
                {
                    randomRarityItems = _itemManager.GetAvailableCatUpgradeItemsOfRarity(new List<ItemRarity> {
                        ItemRarity.Epic,
                        ItemRarity.Legendary
                    });
                }
                else if (index < 0) // no items in the requested bands, so take any rarity
                {
                    randomRarityItems = _itemManager.GetAvailableCatUpgradeItemsOfRarity(Enum.GetValues(typeof(ItemRarity)).Cast<ItemRarity>().ToList());
                }
                else // default to lowest possible rarity item if too many are asked for
                {
                    randomRarityItems = _itemManager.GetAvailableCatUpgradeItemsOfRarity(new List<ItemRarity> {
                        ItemRarity.Common
                    });
                }

                index--;
            }

            // randomly select from available items of the chosen rarity
            CatUpgradeItemData chosenItem = randomRarityItems[UnityEngine.Random.Range(0, randomRarityItems.Count())];

            //  check to make sure we're not selecting a duplicate, first item in all of these packs is the upgrade item
            while (CheckForItemDuplicate(chosenItem))
            {
                // Duplicates are dropped while more than one candidate remains; with one left, it
                // is returned even if already in the shop. Example: with candidates A and B and A
                // already listed, picking A removes it and B is drawn.
                if (randomRarityItems.Count() > 1)
                { // remove item from collection to prevent possible cause of undesirable infinite loop
                    randomRarityItems.Remove(chosenItem);
                }
                else break;

                chosenItem = randomRarityItems[UnityEngine.Random.Range(0, randomRarityItems.Count())];
            }

            return chosenItem;
        }


        /// <summary>
        /// Picks at random among furniture that passes IsFurnitureItemAvailableForPurchase.
        /// </summary>
        private FurnitureItemData GetRandomFurnitureItem(bool fcmPack=false)
        {
            var FurnitureData = _dataManager.FurnitureDB.Items
                .Where(item => IsFurnitureItemAvailableForPurchase(item))
                .ToList();

            return FurnitureData.RandomItem();
        }

        /// <summary>
        /// A piece qualifies when its unlock level is within the considered level, it is obtained
        /// by shop rotation and it is not already in the rotation. A wall or floor piece also needs
        /// the player to own none of it. Example: a level 2 player counts as level 4, so a piece
        /// unlocked at 4 qualifies.
        /// </summary>
        private bool IsFurnitureItemAvailableForPurchase(FurnitureItemData item)
        {
            var consideredLevel = Mathf.Max((int)_inventoryManager.GetPlayerLevel(), CONSIDERED_LEVEL_FOR_FURNITURE);
            if (consideredLevel >= item.LevelUnlocked && item.ObtainMethod == FurnitureObtainMethod.ShopRotation)
            {
                if (!_shopItemInstances.Select(i => i.ItemID).Contains(item.ID))
                {
                    if (IsFurnitureWallOrFloor(item))
                    {                                
                        return _inventoryManager.GetFurnitureQuantityForID(item.ID) <= 0;
                    }
                    return true;
                }
            }
            return false;
        }

        private bool IsFurnitureWallOrFloor(FurnitureItemData item)
        {
            return (item.FurnitureType == FurnitureType.WorldFloor || item.FurnitureType == FurnitureType.WorldWall);
        }

        private bool CheckForItemDuplicate(CatUpgradeItemData item)
        {
            return CheckShopContainsItem(item.ID);
        }

        private bool CheckForFurnitureDuplicate(FurnitureItemData item)
        {
            return CheckShopContainsItem(item.ID);
        }

        public IList<ShopItemInstance> GetNonIAPInstances()
        {
            return this._shopItemInstances;
        }

        /// <summary>
        /// Compares the ID with the first content entry of each rotation item, which for these
        /// packs holds the item being sold.
        /// </summary>
        public bool CheckShopContainsItem(string itemID)
        {
            foreach (ShopItemInstance instance in _shopItemInstances)
            {
                if (instance.ShopPackData.ContentList[0].ItemID == itemID)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Finds the pack by either its base or its discount SKU.
        /// </summary>
        public bool PlayerCanPurchase(string sku)
        {
            var shopPack = GetShopPackForSKU(sku);
            return PlayerCanPurchase(shopPack);
        }

        /// <summary>
        /// Only cat and furniture entries can block a purchase; other content, or an empty list,
        /// allows it. ContentList must already be built by CacheItemInfoForShopPacks, since a null
        /// list throws in the foreach.
        /// </summary>
        public bool PlayerCanPurchase(ShopPackData packData)
        {
            foreach (var contentInfo in packData.ContentList)
            {
                if (contentInfo.ItemType == ItemType.Cats)
                {
                    var catID = contentInfo.ItemID;
                    if (!PlayerCanPurchasePackContainingCatID(catID))
                    {
                        return false;
                    }
                }
                else if (contentInfo.ItemType == ItemType.Furniture)
                {
                    var furnitureID = contentInfo.ItemID;
                    if (!PlayerCanPurchasePackContainingFurnitureID(furnitureID))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A cat pack can be bought only while that cat is still locked.
        /// </summary>
        public bool PlayerCanPurchasePackContainingCatID(string catID)
        {
            return !_worldManager.HasPlayerUnlockedCat(catID);
        }

        /// <summary>
        /// Wall, floor and one-off furniture packs close once the piece is unlocked; any other
        /// furniture can be bought again.
        /// </summary>
        public bool PlayerCanPurchasePackContainingFurnitureID(string furnitureID)
        {
            var furnitureItemData = _dataManager.FurnitureDB.GetByID(furnitureID);
            if (furnitureItemData.FurnitureType == FurnitureType.WorldWall || furnitureItemData.FurnitureType == FurnitureType.WorldFloor || furnitureItemData.OneOff)
            {
                return !_worldManager.HasUnlockedFurnitureForID(furnitureID);
            }
            return true;
        }

        /// <summary>
        /// Shows a localised alert that the purchase cannot be made; the SKU itself is not used.
        /// </summary>
        public void OnPromotedPurchaseBlocked(string sku)
        {
            var title = _localizationManager.GetString("SHOP_CANNOT_PURCHASE_TITLE");
            var body = _localizationManager.GetString("SHOP_CANNOT_PURCHASE_DESC");

            _modalDialogueManager.CreateAlertDialogue(title, body, null);
        }

        private DataManager _dataManager;
        private InventoryManager _inventoryManager;
        private FurnitureManager _furnitureManager;
        private StatisticsManager _statsManager;
        private TimeManager _timeManager;
        private IAPManager _iapManager;
        private StartableManager _startableManager;

        private WorldManager _worldManager;
        /// <summary>
        /// Holds the daily rotation of non-IAP items, reloaded from the world manager's shop items
        /// by LoadShopItemInstances and CacheItemInfoForShopPacks.
        /// </summary>
        private IList<ShopItemInstance> _shopItemInstances;

        private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;
        private ItemManager _itemManager;
        private DeliveryManager _deliveryManager;
        private ModalDialogueManager _modalDialogueManager;
        private LocalizationManager _localizationManager; // injected
        private GlobalSettings _globalSettings;
        private FCMManager _fcmManager;
    }
}
