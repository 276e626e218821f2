/*
 * Keeps the café's cats in step with the world: it spawns behaviours for saved or new cat
 * instances and decides which owned cats are physically present. It also reads upgrade costs and
 * rewards out of the data tables and adds owned cats or unlock feedback on request. Dependencies
 * and event subscriptions arrive through the Zenject-injected Initialise. GameStarted and
 * world-area changes recompute CatLimit. Tick then compares the count of adopted, in-world cats
 * with that limit every few seconds and moves at most one spare cat in or out. Resuming the game
 * clears every world-manager excess cat and refills up to the limit in one pass.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Runaway.Extensions;
using UnityEngine;
using Zenject;
using CatCafe.UI.CatInfo;
using CatCafe.Instances;
using CatCafe.Data;
using CatCafe.Behaviours;
using CatCafe.Interfaces;
using CatCafe.Enums;
using CatCafe.UI.CatInventory;

namespace CatCafe.Managers
{
    /// <summary>
    /// Acts as a Zenject tickable, so Tick runs every frame. Cat state itself lives on CatInstance
    /// objects held by the world manager, so this class holds only dependencies, the limit and a
    /// timer.
    /// </summary>
    public class CatManager : ITickable, IGameStartable
    {
        WorldManager _worldManager;
        DataManager _dataManager;
        CatBehaviour.Factory _catBehaviourFactory;
        TimeManager _timeManager;
        InventoryManager _inventoryManager;
        NavigationManager _navManager;
        WorldBounds _worldBounds;
        CustomerManager _customerManager;
        ExpansionManager _expansionManager;
        StartableManager _startableManager;
        InventoryInstance _playerInventory;
        GamePauseManager _gamePauseManager;
        MenuManager _menuManager;
        CatInfoContainer _catInfoContainer;
        CatInventoryContainer _catInventoryContainer;

        /// <summary>
        /// Initialise subscribes a no-op handler to this delegate and to the two below it, so all
        /// three fields are non-null after injection and can be invoked without a null check.
        /// </summary>
        public delegate void OnCatUpgradeStatusChangedHandler(bool catsAvailableForUpgrade);
        public OnCatUpgradeStatusChangedHandler OnCatUpgradeStatusChanged;

        public delegate void OnNewCatEnteredWorldHandler(CatInstance newCat);
        public OnNewCatEnteredWorldHandler OnNewCatEnteredWorld;

        public delegate void OnNewCatAdopted();
        public OnNewCatAdopted OnNewCatAdoptedHandler;

        [Inject]
        void Initialise(WorldManager worldManager, DataManager dataManager, CatBehaviour.Factory catBehaviourFactory, TimeManager timeManager, InventoryManager inventoryManager, NavigationManager navManager, WorldBounds worldBounds, CustomerManager customerManager, ExpansionManager expansionManager, StartableManager startableManager, GamePauseManager gamePauseManager, MenuManager menuManager, CatInfoContainer catInfoContainer, CatInventoryContainer catInventoryContainer)
        {
            _worldManager = worldManager;
            _dataManager = dataManager;
            _catBehaviourFactory = catBehaviourFactory;
            _timeManager = timeManager;
            _inventoryManager = inventoryManager;
            _navManager = navManager;
            _worldBounds = worldBounds;
            _customerManager = customerManager;
            _expansionManager = expansionManager;
            _startableManager = startableManager;
            _gamePauseManager = gamePauseManager;
            _menuManager = menuManager;
            _catInfoContainer = catInfoContainer;
            _catInventoryContainer = catInventoryContainer;

            // Each of these handlers does nothing on its own and only keeps the delegate
            // populated.
            OnCatUpgradeStatusChanged += HandleCatUpgradeStatusChanged;
            // Every new cat announced on this delegate is checked against CatLimit by
            // HandleNewCatEnteredWorld.
            OnNewCatEnteredWorld += HandleNewCatEnteredWorld;
            // A world-area change can change the target customer count, so the limit is
            // recomputed.
            _expansionManager.OnUpdateWorldArea += HandleWorldAreaUpdated;
            OnNewCatAdoptedHandler += OnNewCatAdoptedHandlerEmpty;

             // Resuming from pause rebuilds the excess-cat set through ShuffleExcessCats.
             _gamePauseManager.OnGameResumed += ShuffleExcessCats;

            // Registers with the startup manager. GameStarted is the IGameStartable entry point,
            // and it first sets CatLimit.
            _startableManager.RegisterForStartup(this);

            // The player inventory is cached once here and supplies the SC balance read by
            // CatCanBeUpgraded.
            _playerInventory = _worldManager.GetInventory();
        }

        public void GameStarted()
        {
            SetCatLimit();
        }

        /// <summary>
        /// Caps the target in GetTargetNumberOfExcessCats and is added on top of the customer
        /// target in SetCatLimit.
        /// </summary>
        public const int MaxExcessCats = 3;

        /// <summary>
        /// Measured against the time manager's clock, not against frame count.
        /// </summary>
        public TimeSpan ExcessCatArriveCheckInterval = TimeSpan.FromSeconds(3);

        // This is the limit NOT INCLUDING excess cats
        public int CatLimit;
        public const int PinLimit = 2;
        public const float RESIZED_PORTRAIT_SCALE = 0.55f;

        void SetCatLimit()
        {
            // Example: a target customer count of 5 gives CatLimit 5 + 3 = 8.
            CatLimit = _customerManager.GetTargetCustomerCount() + MaxExcessCats;
        }

        void HandleCatUpgradeStatusChanged(bool catsAvailableForUpgrade)
        {
        }

        void OnNewCatAdoptedHandlerEmpty()
        {

        }

        void HandleWorldAreaUpdated(Rect worldArea)
        {
            SetCatLimit();
        }

        /// <summary>
        /// When the count of adopted in-world cats has already reached the limit, a free, unpinned
        /// cat other than the newcomer is removed to make room.
        /// </summary>
        void HandleNewCatEnteredWorld(CatInstance newCat)
        {
            var allActiveCatsCount = GetAllActiveCats().Count;
            if (allActiveCatsCount >= CatLimit)
            {
                RemoveRandomUnpinnedCatExcept(newCat);
            }
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first Tick after construction passes the interval
        /// check straight away.
        /// </summary>
        DateTime _lastExcessCatCheckTime;
        public void Tick()
        {
            var currentTime = _timeManager.GetTime();
            // With the 3-second interval, a check at 10:00:00 means the next check needs a time
            // later than 10:00:03. Equal times are skipped.
            if (currentTime > _lastExcessCatCheckTime + ExcessCatArriveCheckInterval)
            {
                _lastExcessCatCheckTime = currentTime;
                
                // Adding takes precedence over removing. When the active count equals CatLimit,
                // neither branch runs. At most one cat moves per interval.
                if(ShouldAddExcessCat())
                {
                    AddRandomExcessCat();
                }
                else if(ShouldRemoveExcessCat())
                {
                    RemoveRandomExcessCat();
                }
            }
        }

        /// <summary>
        /// Restores loaded cats in two steps. First every instance gets its CatItemData, looked up
        /// by ItemID, because saved instances carry only the ID. Then behaviours are spawned only
        /// for instances flagged IsInWorld.
        /// </summary>
        public void CreateLoadedCatInstancesInWorld()
        {
            var cats = _worldManager.GetAllCats();
            foreach (var cat in cats)
            {
                var catData = _dataManager.CatsDB.GetByID(cat.ItemID);
                cat.Data = catData;

                if (cat.IsInWorld)
                {
                    CreateCatInWorldFromInstance(cat);
                }
            }
        }

        public CatInstance CreateCatInWorldFromInstance(CatInstance catInstance)
        {
            // An instance with IsInWorld set but no Behaviour falls through this check. Loaded
            // cats take that path, so their behaviours are rebuilt.
            if (catInstance.IsInWorld && catInstance.Behaviour != null)
            {
                return catInstance;
            }

            var newCatBehaviour = _catBehaviourFactory.Create(catInstance);
            newCatBehaviour.transform.position = new Vector2(catInstance.PositionX, catInstance.PositionY);

            // If the saved position is occupied on the navigation grid, the cat is moved to a
            // random free point inside the world bounds.
            if(!_navManager.IsPointFree(newCatBehaviour.transform.position))
            {
                newCatBehaviour.transform.position = _navManager.FindRandomFreePointInBounds(_worldBounds.Bounds);
            }
            
            catInstance.IsInWorld = true;

            // The instance is handed to the world manager on every spawn, whether it was new or
            // already known.
            _worldManager.AddCat(catInstance);

            return catInstance;
        }

        public CatInstance CreateCatInWorldFromData(CatItemData catItemData)
        {
            var existingCat = _worldManager.GetCatForItemID(catItemData.ID);
            // Reuses the instance the world already holds for this ID, so an owned cat is not
            // duplicated.
            var catInstance = existingCat == null ? new CatInstance(catItemData) : existingCat;

            // Level 0 marks a cat that is not adopted. Raising it to 1 makes the cat count in
            // GetAllAdoptedCats and GetAllActiveCats.
            if (catInstance.Level == 0)
            {
                catInstance.Level = 1;
            }

            return CreateCatInWorldFromInstance(catInstance);
        }

        /// <summary>
        /// Will create a cat in the world but will not create in in playerInstance. 
        /// You need to do this yourself.
        /// 
        /// NOTE: This should really only be used by other LoC or for debug.
        /// </summary>
        public CatInstance CreateCatInWorldFromID(string id)
        {
            var catItemData = _dataManager.CatsDB.GetByID(id);
            return CreateCatInWorldFromData(catItemData);
        }

        public CatInstance CreateRandomCatInWorld()
        {
            // Only the ID is random. Spawning goes through the same lookup-and-reuse path as
            // CreateCatInWorldFromID.
            var randomCatID = _dataManager.CatsDB.GetRandomItemID();
            var newCat = CreateCatInWorldFromID(randomCatID);
            return newCat;
        }

        /// <summary>
        /// The is purely used for debugging purposes and should only be called in the console (for now)
        /// </summary>
        public void GiveAllCats()
        {
            var cats = _dataManager.CatsDB.Items;

            for (int i = 0; i < cats.Count; i++)
            {
                var catInfo = cats[i];
                // Catalogue entries whose status is not Active are skipped.
                if (catInfo.IsActiveStatus != CatIsActiveStatus.Active)
                    continue;

                // Each cat is added at level 1 without calling the behaviour factory, so nothing
                // is spawned here.
                var newCat = new CatInstance(catInfo);
                newCat.Level = 1;
                _worldManager.AddCat(newCat);
            }
        }

        public bool CatCanBeUpgraded(CatInstance cat)
        {
            CatItemData data = cat.Data as CatItemData;

            // The SC cost is for the next level. At level 10 the lookup asks for level 11, and the
            // cost lookup returns 0 for any level above 10.
            if(_playerInventory.SC < GetSCRequiredToUpgradeForRarityToLevel(data.Rarity, cat.Level+1))
             {
                return false;
            }

            return HasCatUpgradeItems(cat);
        }

        public bool HasCatUpgradeItems(CatInstance cat)
        {
            CatItemData data = cat.Data as CatItemData;

            // Item amounts are read for the cat's current level. A level-0 cat has an empty list,
            // so this loop passes.
            var itemRequirements = GetItemRequirementsToUpgradeForCatInstance(cat);

            foreach(var item in itemRequirements)
            {
                if(_inventoryManager.GetCatUpgradeItemQuantityForID(item.id) < item.amount)
                {
                    return false;
                }
            }

            // Hearts are also read for the current level, and level 0 or levels above 10 require 0
            // hearts.
            if(cat.HeartsForLevel < GetHeartRequirementsToUpgradeForRarityAndLevel(data.Rarity, cat.Level))
            {
                return false;
            }
            return true;
        }

        public CatUpgradeData GetUpgradeDataForLevel(int level)
        {
            // Level 0 is a special case and will never call this method
            if (level == 0)
            {
                // Level 0 reads the level-1 row. When no row matches, FirstOrDefault returns null.
                level = 1;
            }
            
            CatUpgradeData upgradeData = _dataManager.CatUpgradeDB.Items.Where(i => i.Level == level).FirstOrDefault();

            return upgradeData;
        }

        public long GetSCRequiredToUpgradeForRarityToLevel(ItemRarity rarity, int level)
        {
            // Levels above 10 cost nothing; for example, level 11 returns 0. An unrecognised
            // rarity returns -1 instead.
            if(level > 10)
            {
                return 0;
            }

            CatUpgradeData upgradeData = GetUpgradeDataForLevel(level);

            switch (rarity)
            {
                case ItemRarity.Common:
                    return upgradeData.CommonSCRequired;
                case ItemRarity.Uncommon:
                    return upgradeData.UncommonSCRequired;
                case ItemRarity.Rare:
                    return upgradeData.RareSCRequired;
                case ItemRarity.Epic:
                    return upgradeData.EpicSCRequired;
                case ItemRarity.Legendary:
                    return upgradeData.LegendarySCRequired;
                default:
                    return -1;
            }
        }

        public long GetXPRewardForUpgradeForRarityToLevel(ItemRarity rarity, int level)
        {
            // Follows the same level cap and -1 fallback as the SC lookup, but reads the
            // XP-granted columns.
            if (level > 10)
            {
                return 0;
            }

            CatUpgradeData upgradeData = GetUpgradeDataForLevel(level);

            switch (rarity)
            {
                case ItemRarity.Common:
                    return upgradeData.CommonXPGranted;
                case ItemRarity.Uncommon:
                    return upgradeData.UncommonXPGranted;
                case ItemRarity.Rare:
                    return upgradeData.RareXPGranted;
                case ItemRarity.Epic:
                    return upgradeData.EpicXPGranted;
                case ItemRarity.Legendary:
                    return upgradeData.LegendaryXPGranted;
                default:
                    return -1;
            }
        }

        public long GetItemNumberRequiredForUpgradeForRarityAndLevel(ItemRarity rarity, int level, int firstOrSecond)
        {
            if(level > 10)
            {
                return 0;
            }

            CatUpgradeData upgradeData = GetUpgradeDataForLevel(level);
            
            switch (rarity)
            {
                case ItemRarity.Common:
                    // A firstOrSecond value of 1 selects the first-item column. Any other value
                    // selects the second-item column.
                    return firstOrSecond == 1 ? upgradeData.FirstItemCommonsRequired : upgradeData.SecondItemCommonsRequired;
                case ItemRarity.Uncommon:
                    return firstOrSecond == 1 ? upgradeData.FirstItemUncommonsRequired : upgradeData.SecondItemUncommonsRequired;
                case ItemRarity.Rare:
                    return firstOrSecond == 1 ? upgradeData.FirstItemRaresRequired : upgradeData.SecondItemRaresRequired;
                case ItemRarity.Epic:
                    return firstOrSecond == 1 ? upgradeData.FirstItemEpicsRequired : upgradeData.SecondItemEpicsRequired;
                case ItemRarity.Legendary:
                    return firstOrSecond == 1 ? upgradeData.FirstItemLegendaryRequired : upgradeData.SecondItemLegendaryRequired;
                default:
                    return -1;
            }
        }

        public List<UpgradeItemProxy> GetItemRequirementsToUpgradeForCatInstance(CatInstance catInstance)
        {
            var returnList = new List<UpgradeItemProxy>();

            if(catInstance.Level == 0)
            {
                return returnList;
            }

            // The two upgrade item IDs come from the catalogue entry, and each item's own rarity,
            // not the cat's, selects the amount column.
            var catData = _dataManager.CatsDB.GetByID(catInstance.ItemID);
            CatUpgradeItemData upgradeData1 = _dataManager.CatUpgradeItemDB.GetByID(catData.UpgradeItem1);
            CatUpgradeItemData upgradeData2 = _dataManager.CatUpgradeItemDB.GetByID(catData.UpgradeItem2);

            // The first slot always precedes the second, and the second slot is read with
            // firstOrSecond 2.
            returnList.Add(new UpgradeItemProxy(upgradeData1.ID , GetItemNumberRequiredForUpgradeForRarityAndLevel(upgradeData1.Rarity, catInstance.Level, 1)));
            returnList.Add(new UpgradeItemProxy(upgradeData2.ID , GetItemNumberRequiredForUpgradeForRarityAndLevel(upgradeData2.Rarity, catInstance.Level, 2)));

            return returnList;
        }

        public int GetHeartRequirementsToUpgradeForRarityAndLevel(ItemRarity rarity, int level)
        {
            if (level > 10)
            {
                return 0;
            }

            // Level 0 should never get passed to this method but if it does just default to 0 
            if(level == 0)
            {
                return 0;
            }

            CatUpgradeData upgradeData = GetUpgradeDataForLevel(level);

            switch (rarity)
            {
                case ItemRarity.Common:
                    return upgradeData.CommonHeartsRequired;
                case ItemRarity.Uncommon:
                    return upgradeData.UncommonHeartsRequired;
                case ItemRarity.Rare:
                    return upgradeData.RareHeartsRequired;
                case ItemRarity.Epic:
                    return upgradeData.EpicHeartsRequired;
                case ItemRarity.Legendary:
                    return upgradeData.LegendaryHeartsRequired;
                default:
                    return -1;
            }
        }

        public TimeSpan GetMaxInteractionTimeForCatLevelAndRarity(int level, ItemRarity rarity)
        {
            // Picks the first session row for this exact level. No clamping of the level is done
            // here.
            var catSessionData = _dataManager.CatSessionDB.Items.Where(i => i.Level == level).FirstOrDefault();
            return catSessionData.GetSessionTimeForRarity(rarity);
        }

        public long GetMaxHeartsEarnedForCatLevelAndRarity(int level, ItemRarity rarity)
        {
            var catSessionData = _dataManager.CatSessionDB.Items.Where(i => i.Level == level).FirstOrDefault();
            return catSessionData.GetHeartsForRarity(rarity);
        }

        public bool IsCatFree(CatInstance cat)
        {
            // Interactions store the cat's ItemID as CatID, so a cat is free exactly when no
            // interaction names its ItemID.
            var interaction = _worldManager.GetAllCatInteractions().Where(i => i.CatID == cat.ItemID).FirstOrDefault();
            
            return interaction == null;
        }

        /// <summary>
        /// Returns a list of CatInstances that are free. I.e. are not already engaged in a CatInteraction.
        /// </summary>
        public List<CatInstance> GetAllFreeCats()
        {
            // Starts from adopted cats, whether or not they are in the world.
            var allActiveCats = GetAllAdoptedCats();
            var allInteractions = _worldManager.GetAllCatInteractions();
            foreach (var interaction in allInteractions)
            {
                // Removes at most one matching cat per interaction. When nothing matches, Remove
                // is given null and leaves the list unchanged.
                var catToRemove = allActiveCats.Where(i => i.ItemID == interaction.CatID).FirstOrDefault();
                allActiveCats.Remove(catToRemove);
            }
            return allActiveCats;
        }

        public List<CatInstance> GetAllFreeCatsInWorld()
        {
            return GetAllFreeCats().Where(i => i.IsInWorld).ToList();
        }

        public List<CatInstance> GetAllAdoptedCats()
        {
            // Adopted means level above 0. Active adds IsInWorld, and inactive requires IsInWorld
            // to be false.
            return _worldManager.GetAllCats().Where(i => i.Level > 0).ToList();
        }

        public List<CatInstance> GetAllActiveCats()
        {
            return _worldManager.GetAllCats().Where(i => i.IsInWorld && i.Level > 0).ToList();
        }

        public List<CatInstance> GetAllInactiveCats()
        {
            return _worldManager.GetAllCats().Where(i => !i.IsInWorld && i.Level > 0).ToList();
        }
        
        public List<CatInstance> GetAllExcessCats()
        {
            // The IsExcessCat flag is not checked here. Any free, adopted cat in the world is
            // counted.
            return GetAllFreeCatsInWorld();
        }

        public List<CatInstance> GetAllFreeUnpinnedCats()
        {
            return GetAllFreeCats().Where(i => !i.IsPinned && i.IsInWorld).ToList();
        }
        
        public long GetNumberOfItemRequiredToUpgradeCat(CatInstance cat, string itemID)
        {
            Debug.Log("catManager.GetNumberOfItemRequiredToUpgradeCat cat = " + cat.ItemID + ", itemID = " + itemID);
            var upgradeItemProxies = GetItemRequirementsToUpgradeForCatInstance(cat);
            // If both upgrade slots use the same item ID, SingleOrDefault throws. An item that is
            // not required yields 0.
            var returnedNum = upgradeItemProxies.Where(i => i.id == itemID).Select(i => i.amount).SingleOrDefault();
            if (returnedNum == 0)
            {
                return 0;
            }

            // Returns the shortfall, which can be negative. Needing 5 and holding 2 gives 3, while
            // holding 7 gives -2.
            return returnedNum - _inventoryManager.GetCatUpgradeItemQuantityForID(itemID);
        }

        public IEnumerable<CatInstance> GetAdoptedCatsThatRequireItem(string itemID)
        {
            Debug.Log("catManager.GetAdoptedCatsTheRequireItem itemId = " + itemID);
            var adoptedCats = GetAllAdoptedCats();
            // The filter is lazy, so the requirements are recomputed each time the result is
            // enumerated.
            var returnedCats = adoptedCats.Where(c => GetItemRequirementsToUpgradeForCatInstance(c).Select(i => i.id).Contains(itemID));
            return returnedCats;
        }

        public int GetNumberOfExcessCats()
        {
            var excessCats = GetAllExcessCats();
            return excessCats.Count;
        }

        /// <summary>
        /// Target number of excess cats based on inactive cats and how many we already have
        /// </summary>
        public int GetTargetNumberOfExcessCats()
        {
            var inactiveCatCount = GetAllInactiveCats().Count;
            var excessCatsMaxCount = inactiveCatCount + GetNumberOfExcessCats();
            // Example: 4 inactive plus 1 excess gives 5, which is clamped to MaxExcessCats, 3. 1
            // plus 1 stays at 2.
            return Mathf.Clamp(excessCatsMaxCount, 0, MaxExcessCats);
        }

        // Get Candidate Cats
        public CatInstance GetCandidateInactiveCat()
        {
            var candidateCats = GetAllInactiveCats();

            // The empty case is handled before the random pick, so callers get null when no
            // adopted cat is out of the world.
            if(!candidateCats.Any())
            {
                return null;
            }

            return candidateCats.RandomItem();
        }

        public CatInstance AddExcessCat(CatInstance cat)
        {
            // The flag is set before spawning, so the cat is already marked when the world manager
            // receives it.
            cat.IsExcessCat = true;
            CreateCatInWorldFromInstance(cat);
            return cat;
        }

        public CatInstance AddRandomExcessCat()
        {
            var candidateCat = GetCandidateInactiveCat();

            if (candidateCat == null)
            {
                return null;
            }

            return AddExcessCat(candidateCat);
        }

        public bool ShouldAddExcessCat()
        {
            // Needs both room under CatLimit and at least one adopted cat outside the world to
            // bring in.
            return GetAllActiveCats().Count < CatLimit && GetAllInactiveCats().Count > 0;
        }

        public bool ShouldRemoveExcessCat()
        {
            return GetAllActiveCats().Count > CatLimit;
        }

        public void RemoveExcessCat(CatInstance catInstance)
        {            
            catInstance.IsExcessCat = false;
            // The Behaviour reference is left in place. Clearing IsInWorld is still enough for
            // CreateCatInWorldFromInstance to spawn a fresh behaviour later.
            if(catInstance.IsInWorld)
            {
                catInstance.IsInWorld = false;

                CatBehaviour catBehavior = catInstance.Behaviour as CatBehaviour;
                // The thought bubble object is destroyed separately from the cat's own game
                // object.
                GameObject.Destroy(catBehavior.AI.BehaviourThoughtBubble.gameObject);
                GameObject.Destroy(catBehavior.gameObject);
            }
        }

        public void ShuffleExcessCats()
        {
            // Before startup, CatLimit has not been computed by GameStarted, so the shuffle is
            // skipped and only logged.
            if (_startableManager.IsGameStarted())
            {
                // Uses the world manager's excess list rather than GetAllExcessCats.
                foreach (CatInstance cat in _worldManager.GetExcessCats())
                {
                    RemoveExcessCat(cat);
                }

                // Each pass moves one inactive cat into the world, so the inactive count shrinks
                // and the loop stops once it is empty or the limit is reached.
                while (ShouldAddExcessCat())
                {
                    AddRandomExcessCat();
                }
            }
            else
            {
                Debug.Log("DID NOT SHUFFLE: GAME NOT STARTED");
            }

        }

        public void RemoveCat(CatInstance catInstance)
        {
            if (catInstance == null)
                return;

            // Every removal passes through RemoveExcessCat, so it also clears the excess flag and
            // destroys the cat's objects.
            RemoveExcessCat(catInstance);
        }

        public void RemoveRandomUnpinnedCatExcept(CatInstance catToKeep)
        {
            var candidateCats = GetAllFreeUnpinnedCats();

            if(catToKeep != null)
            {
                // Keeps the cat that triggered the removal out of the candidates. A null catToKeep
                // removes nothing.
                candidateCats.Remove(catToKeep);
            }
            
            var randomCatToRemove = candidateCats.RandomItem();

            RemoveCat(randomCatToRemove);
        }

        public void RemoveRandomExcessCat()
        {
            // Takes the first free, adopted in-world cat in list order, which is not a random
            // choice.
            var randomExcessCat = GetAllExcessCats().FirstOrDefault();
            if (randomExcessCat == null)
                return;

            RemoveExcessCat(randomExcessCat);
        }

        public List<CatItemData> GetCatsAvailableAtCurrentLevel()
        {
            var currentPlayerLevel = (int)_inventoryManager.GetPlayerLevel();
            // Default-obtained cats are offered once the player level reaches their unlock level
            // and their status is Active.
            var defaultValidCats = _dataManager.CatsDB.Items
                .Where(i => i.LevelUnlocked <= currentPlayerLevel && i.IsActiveStatus == CatIsActiveStatus.Active && i.ObtainMethod == CatObtainMethod.Default)
                .ToList();

            // Event and IAP cats appear only when the world already holds an instance of them.
            // Their status is not checked.
            var eventValidCats = _dataManager.CatsDB.Items
                .Where(i => (i.ObtainMethod == CatObtainMethod.Event || i.ObtainMethod == CatObtainMethod.IAP) && _worldManager.GetCatForItemID(i.ID) != null)
                .ToList();

            // Union drops duplicates, keeping the first occurrence.
            return defaultValidCats.Union(eventValidCats).ToList();
        }

        public List<CatItemData> GetCatsUnlockedAtPlayerLevel()
        {
            var currentPlayerLevel = (int)_inventoryManager.GetPlayerLevel();
            var defaultValidCats = _dataManager.CatsDB.Items
                .Where(i => i.LevelUnlocked <= currentPlayerLevel && i.IsActiveStatus == CatIsActiveStatus.Active && i.ObtainMethod == CatObtainMethod.Default)
                .ToList();

            return defaultValidCats;
        }

        public int GetNumberOfPinnedCats()
        {
            // Only adopted cats in the world are counted, so pinned cats outside the world are
            // ignored.
            var allActiveCats = GetAllActiveCats();
            var pinnedCats = allActiveCats.Where(i => i.IsPinned).Count();
            return pinnedCats;
        }

        public bool CatsAreAvailableForUpgrade()
        {
            // Every held instance is checked, level 0 included, and the scan stops at the first
            // cat that can be upgraded.
            var allCats = _worldManager.GetAllCats();
            foreach (var cat in allCats)
            {
                if (CatCanBeUpgraded(cat))
                {
                    // Return true with first available cat found.
                    return true;
                }
            }
            return false;
        }

        public void UnlockCatAndDoFeedback(CatInstance catInstance)
        {
            // An already-unlocked cat only logs a warning. The detail menu, upgrade feedback and
            // card rebuild below still run in both cases.
            if (_worldManager.HasPlayerUnlockedCat(catInstance.ItemID))
            {
                Debug.LogWarningFormat("Cat Instance with id: {0} has already been unlocked.", catInstance.ItemID);
            }
            else
            {
                // create the cat in the cat pen
                _worldManager.AddCat(catInstance);
            }

            _menuManager.OpenCatDetail(catInstance);
            _catInfoContainer.TriggerAlternateCatUpgradeFeedback();
            
            _catInventoryContainer.RecreateCards();
        }

        public void UnlockPremiumCatAndDoFeedback(CatInstance premiumCatInstance)
        {
            // Only IAP-obtained cats are passed on. Any other cat is logged and nothing else
            // happens.
            if ((premiumCatInstance.Data as CatItemData).ObtainMethod == CatObtainMethod.IAP )
            {
                UnlockCatAndDoFeedback(premiumCatInstance);
            }
            else
            {
                Debug.LogWarningFormat("Cat Instance with id: {0} is not premium. Cat was not unlocked.", premiumCatInstance.ItemID);
            }
        }

        /// <summary>
        /// Sorts the all the cats in given List<CatItemData> in the following order: Default, Event, IAP. This should eventually be
        /// replaced by having a structure of collections or a heirarchy of collections that are sorted.
        /// </summary>
        public List<CatItemData> SortCatsForDisplay(List<CatItemData> catsToSort)
        {
            var defaultCats = new List<CatItemData>();
            var eventCats = new List<CatItemData>();
            var IAPCats = new List<CatItemData>();
            
            // Input order is preserved within each group. A cat whose ObtainMethod matches none of
            // the three cases is left out of the result.
            foreach(var cat in catsToSort)
            {
                switch (cat.ObtainMethod)
                {
                    case CatObtainMethod.Default:
                        defaultCats.Add(cat);
                        break;
                    case CatObtainMethod.Event:
                        eventCats.Add(cat);
                        break;
                    case CatObtainMethod.IAP:
                        IAPCats.Add(cat);
                        break;
                }
            }

            var returnList = defaultCats.ToList();
            returnList.AddRange(eventCats);
            returnList.AddRange(IAPCats);
            
            return returnList;
        }
    }
}
