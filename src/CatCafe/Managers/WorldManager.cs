/*
 * Acts as the single access point to the player's saved game state, held in one WorldInstance that
 * bundles per-feature records such as schedule times, cats, customers, furniture, deliveries,
 * goals, shop items and subscription fields. Nearly every method reads or writes one sub-object of
 * that instance, so callers work through these wrappers rather than the collections themselves.
 * Replacing the instance through InitialiseState or the WorldInstance setter swaps all of this
 * state at once, and sub-objects or live lists fetched earlier are not updated to follow it. Most
 * list getters hand back new lists, so callers can filter or sort them freely, but the elements
 * inside are the stored instances.
 */
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CatCafe.Managers
{
    public class WorldManager
    {
        /// <summary>
        /// Starts as an empty world so the accessors below have something to read before real state
        /// is supplied; methods read this field at call time, so a swap is seen by the very next
        /// call.
        /// </summary>
        private WorldInstance _worldInstance = new WorldInstance();
        
        public WorldManager()
        {
        }

        /// <summary>
        /// Lets callers read or replace the whole state at once; replacing it here has the same
        /// effect on earlier-fetched parts as InitialiseState, which is that they stop reflecting
        /// the live world.
        /// </summary>
        public WorldInstance WorldInstance
        {
            get
            {
                return _worldInstance;
            }
            set
            {
                _worldInstance = value;
            }
        }

        /// <summary>
        /// Discards the current state by building a fresh WorldInstance, so any setup done by
        /// InitializeInventory before this call is lost with the old instance; that call has to
        /// follow this one, not precede it.
        /// </summary>
        public void InitialiseState()
        {
            _worldInstance = new WorldInstance();
        }

        /// <summary>
        /// Forwards the item data list to the inventory of whatever instance the field holds right
        /// now, which is why it must run after any InitialiseState or setter swap.
        /// </summary>
        public void InitializeInventory(List<CatUpgradeItemData> itemDataList)
        {
            _worldInstance.InventoryInstance.InitializeInventory(itemDataList);
        }

        //SCHEDULE //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Get the last arrival time for a unique customer.
        /// </summary>
        public DateTime GetLastUniqueCustomerArrivalTime()
        {
            return _worldInstance.ScheduleInstance.LastUniqueCustomerArrivalTime;
        }

        /// <summary>
        /// Sets the last time a unique customer was scheduled to arrive.
        /// </summary>
        public void SetLastUniqueCustomerArrivalTime(DateTime newTime)
        {
            _worldInstance.ScheduleInstance.LastUniqueCustomerArrivalTime = newTime;
        }

        /// <summary>
        /// Get the last arrival time for a VIP.
        /// </summary>
        public DateTime GetLastVIPArrivalTime()
        {
            return _worldInstance.ScheduleInstance.LastVIPArrivalTime;
        }

        /// <summary>
        /// Sets the last time a VIP was scheduled to arrive.
        /// </summary>
        public void SetLastVIPArrivalTime(DateTime newTime)
        {
            _worldInstance.ScheduleInstance.LastVIPArrivalTime = newTime;
        }

        /// <summary>
        /// Get the last time the player played a video minigame.
        /// </summary>
        public DateTime GetLastVideoMinigamePlayTime()
        {
            return _worldInstance.ScheduleInstance.LastVideoMinigamePlayTime;
        }

        /// <summary>
        /// Sets the last time a video minigame was played.
        /// </summary>
        public void SetLastVideoMinigemaPlayTime(DateTime newTime)
        {
            _worldInstance.ScheduleInstance.LastVideoMinigamePlayTime = newTime;
        }

        /// <summary>
        /// Like the other schedule accessors, this pair reads and writes a ScheduleInstance field
        /// with no validation, so any DateTime passed in is stored exactly as given.
        /// </summary>
        public DateTime GetLastTieredIAPStartTime()
        {
            return _worldInstance.ScheduleInstance.LastTieredIAPStartTime;
        }

        public void SetLastTieredIAPStartTime(DateTime newTime)
        {
            _worldInstance.ScheduleInstance.LastTieredIAPStartTime = newTime;
        }

        public DateTime GetLastSnapshotIncentivisedShareTime()
        {
            return _worldInstance.ScheduleInstance.LastSnapshotIncentivisedShareTime;
        }

        public void SetLastSnapshotIncentivisedShareTime(DateTime newTime)
        {
            _worldInstance.ScheduleInstance.LastSnapshotIncentivisedShareTime = newTime;
        }

        /// <summary>
        /// Returns the running total built up by CheatTime, a duration rather than a point in time.
        /// </summary>
        public TimeSpan GetCheatedTime()
        {
            return _worldInstance.ScheduleInstance.TimeCheated;
        }

        /// <summary>
        /// Hands out the schedule object itself so callers can read or set several fields at once;
        /// after InitialiseState or a setter swap the returned object no longer belongs to the live
        /// world.
        /// </summary>
        public ScheduleInstance GetScheduleInstance()
        {
            return _worldInstance.ScheduleInstance;
        }

        public void CheatTime(TimeSpan cheatTime)
        {
            // Adds to the stored offset rather than replacing it: two calls of one hour each leave
            // TimeCheated at two hours, a negative span lowers it, and a total beyond TimeSpan's
            // range makes the addition throw OverflowException.
            _worldInstance.ScheduleInstance.TimeCheated += cheatTime;
        }

        //ITEMS //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Retrieve all item instances of a given type.
        /// </summary>
        public List<ItemInstance> GetAllItemsOfType(ItemType itemType)
        {
            // Maps the enum to one backing collection and upcasts its elements through ConvertAll,
            // which yields a new list, so adding to or removing from the result leaves the world
            // unchanged.
            switch (itemType)
            {
                case ItemType.Cats:
                    // Goes through GetAllCats, which already copies, so this case builds two lists
                    // where the furniture cases build one.
                    return GetAllCats().ConvertAll<ItemInstance>(i => i);
                case ItemType.Furniture:
                    return WorldInstance.FurnitureInstanceDB.Items.ConvertAll<ItemInstance>(i => i);
                case ItemType.FurnitureStorage:
                    return WorldInstance.FurnitureStorageDB.Items.ConvertAll<ItemInstance>(i => i);
                // Any other ItemType yields null rather than an empty list, so callers must check
                // the result before iterating.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Retrieve all collectables
        /// </summary>
        public List<CollectibleInstance> GetAllCollectables()
        {
            // Copies the list so callers can remove collectibles from the world while looping over
            // the result without altering the sequence being iterated.
            return new List<CollectibleInstance>(_worldInstance.CollectibleInstanceDB.Items);
        }

        //CATS //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Adds a cat instance to the world.
        /// </summary>
        public void AddCat(CatInstance cat)
        {
            // ItemID is the duplicate key: if a cat with this ItemID is already stored, the new
            // instance is dropped silently and the existing one kept, so this method adds at most
            // one cat per ItemID.
            if (_worldInstance.CatInstanceDB.GetByItemID(cat.ItemID) != null)
            {
                return;
            }
            _worldInstance.CatInstanceDB.AddInstance(cat);
        }

        /// <summary>
        /// Returns the cat with this item ID in the world, if it exists.
        /// </summary>
        public CatInstance GetCatForItemID(string id)
        {
            return _worldInstance.CatInstanceDB.GetByItemID(id);
        }

        /// <summary>
        /// Returns the cat with this instance ID in the world, if it exists.
        /// </summary>
        public CatInstance GetCatForInstanceID(string id)
        {
            // Looks up by the instance's unique ID, whereas GetCatForItemID keys on ItemID; both
            // return whatever the DB lookup gives when nothing matches.
            return _worldInstance.CatInstanceDB.GetByUniqueID(id);
        }

        /// <summary>
        /// Retrieve all cat instances.
        /// </summary>
        public List<CatInstance> GetAllCats()
        {
            // The copy is shallow: the list is new but the CatInstance objects are the stored
            // ones, so changing a cat's fields through it changes the world.
            return new List<CatInstance>(_worldInstance.CatInstanceDB.Items);
        }

        public bool HasPlayerUnlockedCat(string catID)
        {
            List<CatInstance> cats = GetAllCats();
            // Linear scan comparing each cat's data ID rather than its ItemID; it returns on the
            // first match, and with no cats stored it falls through to false.
            foreach (CatInstance cat in cats)
            {
                if (cat.Data.ID == catID)
                {
                    return true;
                }
            }
            return false;
        }

        public List<CatInstance> GetExcessCats()
        {
            // Filters on each cat's IsExcessCat flag and copies the matches, so an empty DB or no
            // flagged cats gives an empty list, not null.
            return new List<CatInstance>(_worldInstance.CatInstanceDB.Items.Where(i => i.IsExcessCat));
        }

        //CUSTOMERS //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Adds a new customer instance to the world in storage.
        /// </summary>
        public void AddCustomer(CustomerInstance customer)
        {
            // Adds without a prior lookup, unlike AddCat; VIP customers go through AddVIPCustomer
            // into their own collection instead.
            _worldInstance.CustomerInstanceDB.AddInstance(customer);
        }

        /// <summary>
        /// Returns the customer with this item ID in the world, if it exists.
        /// </summary>
        public CustomerInstance GetCustomerForItemID(string id)
        {
            // Searches only the regular customer DB, so a VIP customer is not found here;
            // GetVIPCustomerFromID covers those.
            return _worldInstance.CustomerInstanceDB.GetByItemID(id);
        }

        /// <summary>
        /// Get a customer by their instance ID.
        /// </summary>
        public CustomerInstance GetCustomerForInstanceID(string id)
        {
            // Searches regular and VIP customers together by instance ID through GetAllCustomers,
            // returning the first match or null; the merged list is rebuilt on every call, so cost
            // grows with the customer count.
            return GetAllCustomers().Where(i => i.InstanceID == id).FirstOrDefault();
        }

        /// <summary>
        /// Get all customers in the world.
        /// </summary>
        public List<CustomerInstance> GetAllCustomers()
        {
            // Copies the regular customers first and then appends VIPs, so the result lists
            // regular customers before VIPs; the Add compiles because VIPCustomerInstance derives
            // from CustomerInstance.
            List<CustomerInstance> customers = _worldInstance.CustomerInstanceDB.Items.ToList();
            foreach (VIPCustomerInstance vipCustomer in _worldInstance.VIPCustomerDB.Items.ToList())
            {
                customers.Add(vipCustomer);
            }
            return customers;
        }
        
        /// <summary>
        /// Get all customers that are currently in the world.
        /// </summary>
        public List<CustomerInstance> GetAllCustomersInWorld()
        {
            // Same merge as GetAllCustomers, but each source is filtered on IsInWorld first, so
            // customers held in storage but not present are left out.
            List<CustomerInstance> customers = _worldInstance.CustomerInstanceDB.Items.Where(i => i.IsInWorld).ToList();
            foreach (VIPCustomerInstance vipCustomer in _worldInstance.VIPCustomerDB.Items.Where(i => i.IsInWorld).ToList())
            {
                customers.Add(vipCustomer);
            }
            return customers;
        }
        
        /// <summary>
        /// Get all non-VIP customers that are currently in the world.
        /// </summary>
        public List<CustomerInstance> GetAllNonVIPCustomersInWorld()
        {
            // Leaves out the VIP DB entirely, which is the only thing separating this from
            // GetAllCustomersInWorld.
            List<CustomerInstance> customers = _worldInstance.CustomerInstanceDB.Items.Where(i => i.IsInWorld).ToList();
            return customers;
        }

        //INVENTORY //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Returns the single Inventory instance for this player.
        /// </summary>
        public InventoryInstance GetInventory()
        {
            return _worldInstance.InventoryInstance;
        }

        public IGEventTrackerInstance GetIGEventStatus()
        {
            return _worldInstance.IGEventTrackerInstance;
        }

        /// <summary>
        /// Replaces the tracker with a fresh one and returns it, so the caller gets the new object
        /// directly; a tracker obtained earlier from GetIGEventStatus no longer affects the world.
        /// </summary>
        public IGEventTrackerInstance ResetIGEventStatus()
        {
            _worldInstance.IGEventTrackerInstance = new IGEventTrackerInstance();
            return _worldInstance.IGEventTrackerInstance;
        }

        //REMOVALS //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Removes the given customer instance from storage.
        /// </summary>
        public void RemoveCustomer(CustomerInstance instance)
        {
            // Acts only on the regular customer DB, so passing a VIP customer leaves the VIP
            // collection as it was.
            _worldInstance.CustomerInstanceDB.RemoveInstance(instance);
        }

        /// <summary>
        /// Removes the given cat instance from storage.
        /// </summary>
        public void RemoveCat(CatInstance instance)
        {
            _worldInstance.CatInstanceDB.RemoveInstance(instance);
            // Removes the data record first, then destroys the scene object if one is attached;
            // Unity carries out Destroy at the end of the current frame, so the object can still
            // be seen by code running later in that frame.
            if (instance.Behaviour != null)
            {
                GameObject.Destroy(instance.Behaviour.gameObject);
            }
        }

        // FURNITURE ////////////////////////////////////////////////////////////////

        /// <summary>
        /// Adds one item of furniture in the world.
        /// </summary>
        public void AddFurnitureToWorld(FurnitureInstance furniture)
        {
            // Each placed piece is its own instance here, which is why
            // GetFurnitureQuantityInWorldForID counts entries rather than reading a quantity
            // field.
            _worldInstance.FurnitureInstanceDB.AddInstance(furniture);
        }

        /// <summary>
        /// Removes one item of furniture in the world.
        /// </summary>
        public void RemoveFurnitureFromWorld(FurnitureInstance furniture)
        {
            _worldInstance.FurnitureInstanceDB.RemoveInstance(furniture);
        }

        /// <summary>
        /// Adds one item of furniture into storage.
        /// </summary>
        public void AddFurnitureToStorage(FurnitureInstance furniture)
        {
            // Delegates with a quantity of one.
            AddFurnitureToStorage(furniture, 1);
        }

        /// <summary>
        /// Adds multiple quantities of furniture to storage.
        /// </summary>
        public void AddFurnitureToStorage(FurnitureInstance furniture, int quantity)
        {
            // Storage keeps one record per ItemID with a running Quantity; when none exists one is
            // created from the furniture's data, which has to be a FurnitureItemData or the cast
            // throws InvalidCastException.
            FurnitureStorageInstance instance = _worldInstance.FurnitureStorageDB.GetByItemID(furniture.ItemID);
            if (instance == null)
            {
                instance = CreateFurnitureStorage((FurnitureItemData)furniture.Data);
            }
            // Adds rather than sets: storing 2 chairs and then 3 more leaves Quantity at 5, and a
            // negative quantity lowers the count with no floor at zero.
            instance.Quantity += quantity;
        }

        /// <summary>
        /// Returns the instance AddInstance hands back, which callers use directly; it does not
        /// look for an existing record, so the lookups done before calling it are what keep one
        /// record per ID.
        /// </summary>
        public FurnitureStorageInstance CreateFurnitureStorage(FurnitureItemData furnitureData)
        {
            return _worldInstance.FurnitureStorageDB.AddInstance(new FurnitureStorageInstance(furnitureData));
        }

        /// <summary>
        /// Gets the furniture storage object for furniture data.
        /// </summary>
        public FurnitureStorageInstance GetFurnitureStorageForData(FurnitureItemData furnitureData)
        {
            // Looks up by the data's ID as the item key, and a missing record is created on demand
            // rather than reported as null, unlike GetFurnitureQuantityStoredForID.
            FurnitureStorageInstance storageInstance = _worldInstance.FurnitureStorageDB.GetByItemID(furnitureData.ID);
            if (storageInstance == null)
            {
                return CreateFurnitureStorage(furnitureData);
            }
            return storageInstance;
        }

        /// <summary>
        /// Retrieves the quantity of furniture stored in storage for the given ID.
        /// </summary>
        public long GetFurnitureQuantityStoredForID(string id)
        {
            FurnitureStorageInstance instance = _worldInstance.FurnitureStorageDB.GetByItemID(id);
            // Reports 0 for an ID with no storage record and does not create one, so this query
            // leaves storage untouched.
            return (instance != null ? instance.Quantity : 0);
        }

        /// <summary>
        /// Retrieves the quantity of furniture currently loaded in the world for the given ID.
        /// </summary>
        public int GetFurnitureQuantityInWorldForID(string id)
        {
            // Counts placed instances sharing the ItemID, so three chairs of the same item in the
            // room give 3; the full furniture list is copied first.
            return GetAllFurnitureInWorld().Where(f => f.ItemID == id).Count();
        }

        public bool HasUnlockedFurnitureForID(string id)
        {
            // Sums placed and stored counts: 2 placed plus a record holding 0 gives 2, which is
            // above 0 so the result is true; with no storage record the method returns false
            // before the sum is reached.
            int furnitureInWorldCount = GetFurnitureQuantityInWorldForID(id);
            FurnitureStorageInstance storage = _worldInstance.FurnitureStorageDB.GetByItemID(id);
            if (storage == null) { return false; }
            long furnitureInStorageCount = storage.Quantity;
            return (furnitureInWorldCount + furnitureInStorageCount) > 0;
        }

        /// <summary>
        /// Retrieves all furniture currently loaded in the world.
        /// </summary>
        public List<FurnitureInstance> GetAllFurnitureInWorld()
        {
            return new List<FurnitureInstance>(_worldInstance.FurnitureInstanceDB.Items);
        }

        //CAT INTERACTIONS ///////////////////////////////////////////////

        public void AddCatInteraction(CatInteractionInstance interaction)
        {
            // Interactions are stored without a duplicate check; GetAllCatInteractions returns a
            // copy so callers can remove entries while looping over it.
            _worldInstance.CatInteractionInstanceDB.AddInstance(interaction);
        }

        public void RemoveCatInteraction(CatInteractionInstance interaction)
        {
            _worldInstance.CatInteractionInstanceDB.RemoveInstance(interaction);
        }

        public List<CatInteractionInstance> GetAllCatInteractions()
        {
            return new List<CatInteractionInstance>(_worldInstance.CatInteractionInstanceDB.Items);
        }

        //USAGE ANALYSIS METHODS //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Increment the number of customer interactions made.
        /// </summary>
        public void NewInteraction()
        {
            // Customer interactions are counted in the shared statistics store under
            // CustomerInteraction, and GetTotalInteractionCount reads that same key back.
            IncrementEvent(TrackedEvent.CustomerInteraction);
        }

        /// <summary>
        /// Get the total number of interactions made with customers.
        /// </summary>
        public int GetTotalInteractionCount()
        {
            return GetEventCount(TrackedEvent.CustomerInteraction);
        }

        public int GetNumMinigamesCompleted()
        {
            // Reads the Minigame counter; nothing in this class raises it except IncrementEvent,
            // so the count grows only when a caller passes TrackedEvent.Minigame there.
            return GetEventCount(TrackedEvent.Minigame);
        }

        /// <summary>
        /// Increases the Game Session count.
        /// </summary>
        public void IncrementSessionCount()
        {
            IncrementEvent(TrackedEvent.SessionStarted);
        }

        /// <summary>
        /// Retrieve the number of Game Sessions made.
        /// </summary>
        public int GetSessionCount()
        {
            return GetEventCount(TrackedEvent.SessionStarted);
        }

        public void IncrementEvent(TrackedEvent trackedEvent)
        {
            // Single funnel for every counter: each wrapper above passes its own TrackedEvent
            // here, so all tracked statistics live in PlayerStatisticsInstance keyed by the enum
            // value.
            _worldInstance.PlayerStatisticsInstance.IncrementStatistic(trackedEvent);
        }
        public int GetEventCount(TrackedEvent trackedEvent)
        {
            return _worldInstance.PlayerStatisticsInstance.GetStatistic(trackedEvent);
        }

        //DELIVERIES ///////////////////////////////////////////////

        public EarnedDeliveryTrackerInstance GetEarnedDeliveryTrackerInstance()
        {
            // Earned and free deliveries live in separate trackers with separate collections, so
            // an ID lookup in one does not find entries held by the other.
            return _worldInstance.EarnedDeliveryTrackerInstance;
        }

        public FreeDeliveryTrackerInstance GetFreeDeliveryTrackerInstance()
        {
            return _worldInstance.FreeDeliveryTrackerInstance;
        }

        public List<DeliveryInstance> GetAllEarnedDeliveries()
        {
            // Returns a copy, so removing earned deliveries while looping over the result does not
            // disturb the iteration.
            return _worldInstance.EarnedDeliveryTrackerInstance.EarnedDeliveries.Items.ToList();
        }

        public List<DeliveryInstance> GetAllFreeDeliveries()
        {
            return GetFreeDeliveryTrackerInstance().CurrentDeliveries.Items.ToList();
        }

        public DeliveryInstance GetEarnedDeliveryForItemID(string id)
        {
            return _worldInstance.EarnedDeliveryTrackerInstance.EarnedDeliveries.GetByItemID(id);
        }

        public DeliveryInstance GetFreeDeliveryForItemID(string id)
        {
            return _worldInstance.FreeDeliveryTrackerInstance.CurrentDeliveries.GetByItemID(id);
        }

        public void AddEarnedDelivery(DeliveryInstance delivery)
        {
            // Adds without checking for an existing delivery of the same ID; the same holds for
            // AddFreeDelivery.
            _worldInstance.EarnedDeliveryTrackerInstance.EarnedDeliveries.AddInstance(delivery);
        }

        public void AddFreeDelivery(DeliveryInstance delivery)
        {
            _worldInstance.FreeDeliveryTrackerInstance.CurrentDeliveries.AddInstance(delivery);
        }

        public void RemoveEarnedDelivery(DeliveryInstance delivery)
        {
            _worldInstance.EarnedDeliveryTrackerInstance.EarnedDeliveries.RemoveInstance(delivery);
        }

        public void RemoveFreeDelivery(DeliveryInstance delivery)
        {
            _worldInstance.FreeDeliveryTrackerInstance.CurrentDeliveries.RemoveInstance(delivery);
        }

        //COLLECTABLES /////////////////////////////////////////////////

        public void AddCollectibleToWorld(CollectibleInstance collectibleInstance)
        {
            _worldInstance.CollectibleInstanceDB.AddInstance(collectibleInstance);
        }

        public void RemoveCollectibleFromWorld(CollectibleInstance collectibleInstance)
        {
            _worldInstance.CollectibleInstanceDB.RemoveInstance(collectibleInstance);
        }

        //TIMED EVENTS ////////////////////////////////////////////////////

        public void AddTimedEvent(TimedEventInstance timedEventInstance)
        {
            // Allows one timed event per TimedEventType: a second event of a type already present
            // is ignored and the existing one stays, so replacing an event means removing the old
            // one first.
            if (GetTimedEventInstanceForEventType(timedEventInstance.EventType) != null) { return; }
            _worldInstance.TimedEventInstanceDB.AddInstance(timedEventInstance);
        }

        public void RemoveTimedEvent(TimedEventInstance timedEventInstance)
        {
            _worldInstance.TimedEventInstanceDB.RemoveInstance(timedEventInstance);
        }

        public TimedEventInstance GetTimedEventInstanceForEventType(TimedEventType timedEventType)
        {
            // Linear search by event type returning the first match, or null when no event of that
            // type is stored.
            return _worldInstance.TimedEventInstanceDB.Items.Where(i => i.EventType == timedEventType).FirstOrDefault();
        }

        //GOALS PROGRESS INSTANCES ////////////////////////////////////////

        public void AddGoal(GoalInstance instance)
        {
            // Goals are added without a duplicate check, and GetAllGoals returns a copy of the
            // stored list.
            _worldInstance.GoalInstanceDB.AddInstance(instance);
        }

        public void RemoveGoal(GoalInstance instance)
        {
            _worldInstance.GoalInstanceDB.RemoveInstance(instance);
        }

        public List<GoalInstance> GetAllGoals()
        {
            return new List<GoalInstance>(_worldInstance.GoalInstanceDB.Items);
        }

        //ENVIRONMENT CUSTOMISATION //////////////////////////////////////
        
        public void SetCustomisationID(FurnitureType furnitureType, string id)
        {
            // Only floor and wall types have a slot; any other FurnitureType is ignored without a
            // warning, while the getter logs one.
            switch (furnitureType)
            {
                case FurnitureType.WorldFloor:
                    _worldInstance.EnvironmentCustomisationInstance.FloorID = id;
                    break;
                case FurnitureType.WorldWall:
                    _worldInstance.EnvironmentCustomisationInstance.WallID = id;
                    break;
                default:
                    break;
            }
        }
        
        public string GetCustomisationID(FurnitureType furnitureType)
        {
            switch (furnitureType)
            {
                case FurnitureType.WorldFloor:
                    return _worldInstance.EnvironmentCustomisationInstance.FloorID;
                case FurnitureType.WorldWall:
                    return _worldInstance.EnvironmentCustomisationInstance.WallID;
                default:
                    // Other types log a warning and return null, so callers must handle a null ID.
                    Debug.LogWarningFormat("No ID found for furniture type {0}", furnitureType.ToString());
                    return null;
            }
        }

        //SHOP ITEM PROGRESS INSTANCES ////////////////////////////////////

        public void AddShopItem(ShopItemInstance itemInstance)
        {
            _worldInstance.ShopItemInstanceDB.AddInstance(itemInstance);
        }

        public ShopItemInstance GetShopItemFromID(string id)
        {
            return _worldInstance.ShopItemInstanceDB.GetByItemID(id);
        }

        public List<ShopItemInstance> GetAllShopItems(bool canModify = false)
        {
            // With canModify true the DB's own list is returned, so additions, removals and Clear
            // from either side are seen by both; with false a copy is returned and edits stay
            // local.
            if (canModify)
            {
                return _worldInstance.ShopItemInstanceDB.Items;
            }
            else
            {
                return _worldInstance.ShopItemInstanceDB.Items.ToList();
            }
        }

        public void RemoveShopItem(ShopItemInstance itemInstance)
        {
            _worldInstance.ShopItemInstanceDB.RemoveInstance(itemInstance);
        }

        /// <summary>
        /// Removes all shop items that are currently available.
        /// </summary>
        public void RemoveAllShopItems()
        {
            // Clears the stored list in place, so a list obtained earlier with canModify true is
            // emptied too, while copies keep their items.
            _worldInstance.ShopItemInstanceDB.Items.Clear();
        }

        //VIP Customer Instances ////////////////////////////////////
        
        public void AddVIPCustomer(VIPCustomerInstance vipCustomerInstance)
        {
            _worldInstance.VIPCustomerDB.AddInstance(vipCustomerInstance);
        }

        public VIPCustomerInstance GetVIPCustomerFromID(string vipID)
        {
            // Looks up by item ID in the VIP collection only, so regular customers are not found
            // here.
            return _worldInstance.VIPCustomerDB.GetByItemID(vipID);
        }

        public List<VIPCustomerInstance> GetAllVIPCustomerInstances()
        {
            return _worldInstance.VIPCustomerDB.Items.ToList();
        }
        
        //Timed Shop Pack Instances ////////////////////////////////////

        public void AddTimedShopPack(TimedShopPackInstance timedShopPack)
        {
            this._worldInstance.TimedShopPackDB.AddInstance(timedShopPack);
        }
        
        public void RemoveTimedShopPack(TimedShopPackInstance shopPack)
        {
            this._worldInstance.TimedShopPackDB.RemoveInstance(shopPack);
        }

        /// <summary>
        /// Removes all timed shop packs.
        /// </summary>
        public void RemoveAllTimedShopPacks()
        {
            // Clears in place like RemoveAllShopItems, so any list sharing this collection empties
            // as well.
            this._worldInstance.TimedShopPackDB.Items.Clear();
        }

        public TimedShopPackInstance GetTimedInstanceForShopPackID(string shopPackID)
        {
            // SingleOrDefault returns null when no pack matches and throws
            // InvalidOperationException when two or more share the ShopPackID, so this lookup
            // relies on one pack per ID.
            return _worldInstance.TimedShopPackDB.Items.Where(s => s.ShopPackID == shopPackID).SingleOrDefault();
        }

        public List<TimedShopPackInstance> GetCurrentTimedTieredShopPacks()
        {
            return _worldInstance.TimedShopPackDB.Items.ToList();
        }

        //ANNOUNCERS //////////////////////////////////////////////////////////////////////

        public void AddUnclaimedReward(GoalInstance goalReward)
        {
            // List.Add accepts duplicates, so the same goal can be queued twice, and each
            // RemoveUnclaimedReward call removes one occurrence.
            _worldInstance.UnclaimedRewards.UnclaimedRewardList.Add(goalReward);
        }

        public List<GoalInstance> GetUnclaimedRewards()
        {
            // Returns a copy so callers can claim and remove rewards while iterating the result.
            return _worldInstance.UnclaimedRewards.UnclaimedRewardList.ToList();
        }

        public void RemoveUnclaimedReward(GoalInstance goalReward)
        {
            // Removing a goal that is not in the list changes nothing; the bool from Remove is
            // discarded.
            _worldInstance.UnclaimedRewards.UnclaimedRewardList.Remove(goalReward);
        }

        //NEWS TRACKER //////////////////////////////////////////////
        public DateTime GetLastRegisteredNewsStoryDate()
        {
            return _worldInstance.NewsTrackerInstance.LastNewsStoryDateTime;
        }

        public void SetLastRegisteredNewsStoryDate(DateTime dateTime)
        {
            _worldInstance.NewsTrackerInstance.LastNewsStoryDateTime = dateTime;
        }

        //FCM METHODS //////////////////////////////////////////////
        public bool GetIsPlayerFCM()
        {
            return _worldInstance.FCMInstance.FCMActive;
        }

        public void SetFCMActiveStatus(bool isActive)
        {
            _worldInstance.FCMInstance.FCMActive = isActive;
        }

        public long GetFCMDaysRenewedFor()
        {
            return _worldInstance.FCMInstance.DaysRenewedFor;
        }

        public void RenewFCMForDays( long days )
        {
            // Overwrites the stored day count rather than adding to it, so renewing for 30 days
            // after a 7-day renewal leaves 30.
            _worldInstance.FCMInstance.DaysRenewedFor = days;
        }

        public void SetFCMRenewalCountdownDate(DateTime date)
        {
            _worldInstance.FCMInstance.RenewalCountdownStartTime = date;
        }

        public void WipeFCM()
        {
            // Replaces the whole FCM record, so active status, day count, renewal and bonus dates
            // all return to whatever a new FCMInstance holds.
            _worldInstance.FCMInstance = new FCMInstance();
        }

        public DateTime GetFCMLastRenewalDate()
        {
            return _worldInstance.FCMInstance.LastRenewalDate;
        }

        public DateTime GetFCMLastBonusCurrencyClaimedDate()
        {
            return _worldInstance.FCMInstance.LastBonusCurrencyClaimedDate;
        }

        public DateTime GetFCMRenewalCountdownDate()
        {
            return _worldInstance.FCMInstance.RenewalCountdownStartTime;
        }

        public void SetFCMLastRenewalDate(DateTime newRenewalDate)
        {
            _worldInstance.FCMInstance.LastRenewalDate = newRenewalDate;
        }

        public void SetFCMLastBonusCurrencyClaimedDate(DateTime newBonusCurrencyClaimedDate)
        {
            // Accepts only dates whose hour, minute and second are all zero; milliseconds and Kind
            // are not checked, so 00:00:00.5 passes while 00:00:01 and 12:00:00 are rejected, and
            // a rejected value leaves the previous date in place and only logs.
            if (newBonusCurrencyClaimedDate.Second == 0 &&
                newBonusCurrencyClaimedDate.Minute == 0 &&
                newBonusCurrencyClaimedDate.Hour   == 0)
            {
                _worldInstance.FCMInstance.LastBonusCurrencyClaimedDate = newBonusCurrencyClaimedDate;
            }
            else
            {
                Debug.LogWarningFormat("Rejected date: {0}. Reason: date is not midnight.",
                                       newBonusCurrencyClaimedDate);
            }
        }
    }
}
