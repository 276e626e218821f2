/*
 * Runs the café's customer lifecycle: deciding when a new customer may walk in, choosing whether
 * it is a VIP, a unique or a randomly generated customer, loading its visuals, placing it in the
 * world, and removing it when its cat session ends or its wait runs out. Zenject calls Tick each
 * frame; after a startup delay it checks every CustomerCheckInterval whether the cadence has
 * passed and ShouldCustomerArrive allows an arrival, then DoCustomerArrival picks a customer kind
 * and TryToSpawnCustomer loads it as a coroutine. Saved customers are re-created by
 * CreateLoadedCustomerInstancesInWorld, and resuming from pause re-runs the leave checks and
 * resets spawn state. The _puttingCustomerIntoWorld flag is shared by the spawn coroutine, the
 * arrival check and the pause handler so Tick does not start a second spawn while one is loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatCafe.AI;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.Interfaces;
using CatCafe.Animators;
using CatCafe.Enums;
using Runaway.Extensions;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    /// <summary>
    /// Zenject's ITickable calls Tick once per frame; apart from the startup delay and the
    /// part-load timeout, the timing here uses TimeManager's game time.
    /// </summary>
    public class CustomerManager : ITickable
    {
        /// <summary>
        /// Serves two roles: the cap on customers still waiting for a cat, and the base of
        /// GetTargetCustomerCount.
        /// </summary>
        public readonly int MaxWaitingCustomerCount = 3;
        /// <summary>
        /// Passed as the second argument of GetLeftHorizontalDistributedPoints when waiting
        /// customers are reshuffled.
        /// </summary>
        public readonly float RandomTraitChance = 0.2f;
        /// <summary>
        /// Minimum game time between two arrivals, measured from _lastCustomerArrivalTime.
        /// </summary>
        public readonly TimeSpan CustomerCadence = TimeSpan.FromSeconds(7);
        /// <summary>
        /// How often Tick re-evaluates arrival at all; with a 7-second cadence and 3-second checks,
        /// an arrival can come up to one interval after the cadence expires.
        /// </summary>
        public readonly TimeSpan CustomerCheckInterval = TimeSpan.FromSeconds(3);
        private const int HOURS_BETWEEN_UNIQUE_CUSTOMERS = 72;
        /// <summary>
        /// Counted in Tick calls, not seconds: the first 120 ticks while arrival checking is on are
        /// skipped before any time comparison happens.
        /// </summary>
        private int _firstTimeWait = 120;
        /// <summary>
        /// Set when a VIP spawn begins and cleared only when its parts finish loading;
        /// OnGameUnpaused reads it to requeue an interrupted VIP.
        /// </summary>
        private bool _isSpawningVIPCustomer;

        /// <summary>
        /// When set, ArriveUniqueCustomer uses and clears it instead of choosing a unique customer
        /// itself.
        /// </summary>
        public UniqueCustomerData PendingUniqueCustomer;
        /// <summary>
        /// Makes DoCustomerArrival take the unique branch even before the 72-hour gap has passed;
        /// ArriveUniqueCustomer resets it.
        /// </summary>
        public bool ForceUniqueCustomer;

        /// <summary>
        /// Master switch for Tick; while false no arrivals are considered and the startup countdown
        /// does not advance.
        /// </summary>
        public bool CheckForCustomerArrival { get; set; }

        /// <summary>
        /// True while TryToSpawnCustomer is running; ShouldCustomerArrive refuses new arrivals
        /// while it is set.
        /// </summary>
        private bool _puttingCustomerIntoWorld;
        
        private WorldManager _worldManager;
        private DataManager _dataManager;
        private CustomerBehaviour.Factory _customerBehaviourFactory;
        private CatManager _catManager;
        private TimeManager _timeManager;
        private NavigationManager _navigationManager;
        private CollectibleManager _collectableManager;
        private VIPManager _vipManager;
        private StartableManager _startableManager;
        private WaitingAreaBounds _waitingAreaBounds;
        private ExpansionManager _expansionManager;
        private InventoryManager _inventoryManager;
        private InteractionManager _interactionManager;
        private CoroutineRunner _coroutineRunner;
        private MinigameManager _minigameManager;
        private LocalizationManager _localizationManager;
        private GamePauseManager _gamePauseManager;
        
        /// <summary>
        /// Game time of the last arrival, compared against CustomerCadence;
        /// ResetCustomerArrivalDelay also sets it.
        /// </summary>
        private DateTime _lastCustomerArrivalTime;
        /// <summary>
        /// Game time of the last arrival check, compared against CustomerCheckInterval.
        /// </summary>
        private DateTime _lastCustomerArrivalCheckTime;
        
        /// <summary>
        /// Zenject method injection; it also subscribes to resume events, so OnGameUnpaused runs
        /// each time the game resumes.
        /// </summary>
        [Inject]
        private void Initialise(WorldManager worldManager,
            DataManager dataManager,
            CustomerBehaviour.Factory customerBehaviourFactory,
            CatManager catManager,
            TimeManager timeManager,
            NavigationManager navigationManager,
            CollectibleManager collectableManager,
            VIPManager vipManager,
            StartableManager startableManager,
            WaitingAreaBounds waitingAreaBounds,
            ExpansionManager expansionManager,
            InventoryManager inventoryManager,
            InteractionManager interactionManager,
            CoroutineRunner coroutineRunner,
            MinigameManager minigameManager,
            LocalizationManager localizationManager,
            GamePauseManager gamePauseManager)
        {
            _worldManager = worldManager;
            _dataManager = dataManager;
            _customerBehaviourFactory = customerBehaviourFactory;
            _catManager = catManager;
            _timeManager = timeManager;
            _navigationManager = navigationManager;
            _collectableManager = collectableManager;
            _vipManager = vipManager;
            _startableManager = startableManager;
            _waitingAreaBounds = waitingAreaBounds;
            _expansionManager = expansionManager;
            _inventoryManager = inventoryManager;
            _interactionManager = interactionManager;
            _coroutineRunner = coroutineRunner;
            _minigameManager = minigameManager;
            _localizationManager = localizationManager;
            _gamePauseManager = gamePauseManager;

            _gamePauseManager.OnGameResumed += OnGameUnpaused;
        }
        
        /// <summary>
        /// Pausing can abandon a spawn coroutine halfway, so this method cleans up after it. Leave
        /// checks run only once the game has started, and pass false so finished interactions are
        /// concluded as in live play rather than only deleted.
        /// </summary>
        public void OnGameUnpaused()
        {
            if (_startableManager.IsGameStarted())
            {
                CheckAllCustomersShouldBeInGame(false);
            }
            
            // Stops any half-finished load; without clearing _puttingCustomerIntoWorld below,
            // ShouldCustomerArrive would keep returning false because the coroutine never reached
            // its end.
            _coroutineRunner.StopLoadingCustomerToEnter();
            _coroutineRunner.ClearLoadingCustomerCoroutine();

            // A VIP whose parts had not finished loading is requeued by flagging that the next
            // arrival must be a VIP.
            if (_isSpawningVIPCustomer)
            {
                _vipManager.NextCustomerShouldBeVIP = true;
            }

            _puttingCustomerIntoWorld = false;
        }
        
        /// <summary>
        /// Coroutine that restores saved customers after loading. For each customer flagged as in
        /// the world: an unpaired one whose wait since ArriveTime exceeds MaxWaitTime is dropped;
        /// one whose session has ended is paid out and dropped; any other is spawned at its saved
        /// position, one at a time, waiting for each spawn to finish.
        /// </summary>
        public IEnumerator CreateLoadedCustomerInstancesInWorld()
        {
            var customers = _worldManager.GetAllCustomers();
            // Removals are gathered and applied after the loop so the customer collection is not
            // changed while it is being enumerated.
            var customersToRemove = new List<CustomerInstance>();

            foreach (var customer in customers)
            {
                if (customer.IsInWorld)
                {
                    var waitTime = _timeManager.GetTime() - customer.ArriveTime;

                    // Example: a customer with the 30-minute MaxWaitTime set by
                    // InitializeNewCustomerInstance who arrived 45 minutes ago and never paired is
                    // removed without any reward.
                    if (!customer.HasPaired && waitTime > customer.MaxWaitTime)
                    {
                        customersToRemove.Add(customer);
                    }
                    else
                    {
                        // true marks a fresh load, so a finished session's reward is stored as a
                        // world collectible instead of being spawned through CollectibleManager.
                        bool customerShouldLeave = CreateCollectibleIfCustomerShouldLeave(customer, true);

                        if (customerShouldLeave)
                        {
                            customersToRemove.Add(customer);
                        }
                        else
                        {
                            yield return _coroutineRunner.StartCoroutine(TryToSpawnCustomer(customer, true));

                            // Paired customers briefly show their session timer widget so the
                            // player sees the restored progress.
                            if (customer.HasPaired)
                            {
                                ((CustomerBehaviour)customer.Behaviour).CustomerTimer.PeekAtWidget(4f);
                            }
                        }
                    }

                    // Yields a frame between customers to spread the work.
                    yield return null;
                }
            }

            foreach (var customer in customersToRemove)
            {
                RemoveCustomer(customer);
            }

            // Resets the check clock so Tick waits a full CustomerCheckInterval before considering
            // new arrivals.
            _lastCustomerArrivalCheckTime = _timeManager.GetTime();
        }

        /// <summary>
        /// PendingVIP is read before VIPCustomerHasArrived is called. With nothing pending, a
        /// random VIP whose LevelUnlocked is at or below the player level is chosen. The result can
        /// be null when the chosen VIP is already in the world, and StartLoadingCustomer then
        /// generates an ordinary customer instead.
        /// </summary>
        public VIPCustomerInstance ArriveVIPCustomer()
        {
            var vip = _vipManager.PendingVIP;
            _vipManager.VIPCustomerHasArrived();
            
            if (vip == null)
            {
                var availableVIPs = _dataManager.VIPCustomerDB.Items.Where(i => _inventoryManager.GetPlayerLevel() >= i.LevelUnlocked).ToList();

                return GetVIPCustomerInstance(availableVIPs.RandomItem());
            }
            
            return GetVIPCustomerInstance(vip);
        }

        /// <summary>
        /// Removes each customer whose session time has run out, with unpaid ones rewarded through
        /// CreateCollectibleIfCustomerShouldLeave, and each customer marked as paired who no longer
        /// has a cat interaction.
        /// </summary>
        public void CheckAllCustomersShouldBeInGame(bool gameFreshlyLoaded)
        {
            var customers = _worldManager.GetAllCustomers();
            var customersToRemove = new List<CustomerInstance>();

            var allInteractions = _worldManager.GetAllCatInteractions();

            foreach (var customer in customers)
            {
                var shouldLeave = CreateCollectibleIfCustomerShouldLeave(customer, gameFreshlyLoaded);

                var interactionInstance = allInteractions.Where(i => i.CustomerID == customer.InstanceID).FirstOrDefault();
                // A paired customer without an interaction is removed even though no reward is
                // created for it.
                if (shouldLeave || (interactionInstance == null && customer.HasPaired))
                {
                    customersToRemove.Add(customer);
                }
            }

            foreach (var customer in customersToRemove)
            {
                RemoveCustomer(customer);
            }
        }

        /// <summary>
        /// Returns true only when the customer has a cat interaction and its end time has passed;
        /// customers with no interaction never count as leaving here. End time is start plus
        /// SessionTime plus InteractionSuspendDuration: a start at 12:00 with 10 minutes of session
        /// and 5 of suspension ends at 12:15, so at 12:16 the remaining time is negative and the
        /// customer leaves.
        /// </summary>
        private bool ShouldCustomerLeave(CustomerInstance customerInstance)
        {
            var allInteractions = _worldManager.GetAllCatInteractions();

            // Get the CatInteractionInstance for the customer
            CatInteractionInstance customerCatInteraction = null;

            // If several interactions share the customer ID, the last one found is used.
            foreach (var instance in allInteractions)
            {
                if (instance.CustomerID == customerInstance.InstanceID)
                {
                    customerCatInteraction = instance;
                }
            }

            if (customerCatInteraction == null)
            {
                return false;
            }

            // Calculate if interaction time is over for the customer
            var interactionStartTime = customerCatInteraction.InteractionStartTime;
            var interactionMaxDuration = customerCatInteraction.InteractionSuspendDuration;
            var interactionDuration = customerCatInteraction.SessionTime;
            var interactionEndTime = interactionStartTime + interactionDuration + interactionMaxDuration;
            var remainingTime = interactionEndTime - _timeManager.GetTime();

            if (remainingTime <= TimeSpan.Zero)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ends a finished session and reports whether the customer should leave; callers remove
        /// the customer themselves. On a fresh load the interaction is simply destroyed and the
        /// reward is stored as collectible data at the customer's position. During play the
        /// interaction is first marked concluded and its behaviour status reverted, and the reward
        /// then spawns through CollectibleManager. No reward is created for a customer already
        /// marked Paid.
        /// </summary>
        private bool CreateCollectibleIfCustomerShouldLeave(CustomerInstance customerInstance, bool gameFreshlyLoaded)
        {
            if (ShouldCustomerLeave(customerInstance))
            {
                //Get the CatInteractionInstance for the customer
                var allInteractions = _worldManager.GetAllCatInteractions();
                var customerCatInteraction = allInteractions.Where(i => i.CustomerID == customerInstance.InstanceID).FirstOrDefault();
                
                // The full configured session length, not the time actually elapsed, is what gets
                // passed on as the interaction duration.
                var interactionDuration = customerCatInteraction.SessionTime;

                var sessionData = _dataManager.CatSessionDB.Items.Where(i => i.Level == customerInstance.DesiredLevel).FirstOrDefault();
                var catID = _dataManager.CatsDB.GetByID(customerCatInteraction.CatID);
                
                var cat = _worldManager.GetCatForItemID(customerCatInteraction.CatID);

                if (gameFreshlyLoaded)
                {
                    _interactionManager.DestroyCatInteractionInstance(customerCatInteraction);
                }
                else
                {
                    customerCatInteraction.InteractionHasConcluded = true;
                    customerCatInteraction.RevertBehaviourStatus();
                    _interactionManager.DestroyCatInteractionInstance(customerCatInteraction);
                }
                
                if (customerInstance.Paid == false)
                {
                    // The base heart reward comes from InteractionManager for this customer and
                    // cat; VIPs with all four paragraphs unlocked also get the double-bonus flag.
                    int baseReward = _interactionManager.GetFinalBaseRewardForInteraction(customerInstance, cat);

                    var elapsedInteractionDuration = interactionDuration;

                    if (gameFreshlyLoaded)
                    {
                        // Uses GetCustomerParts and GetCustomerName, so a VIP's appearance and
                        // localised name come from VIPManager.
                        var collectable = new CollectibleInstance(Enums.Currency.Hearts, baseReward, GetCustomerParts(customerInstance), catID.ID, GetCustomerName(customerInstance), elapsedInteractionDuration, ShouldAwardDoubleBonusHearts(customerInstance))
                        {
                            PositionX = customerInstance.PositionX,
                            PositionY = customerInstance.PositionY
                        };

                        _worldManager.AddCollectibleToWorld(collectable);
                    }
                    else
                    {
                        Vector2 startPosition = new Vector2(customerInstance.PositionX, customerInstance.PositionY);
                        _collectableManager.CreateCollectible(Enums.Currency.Hearts, baseReward,
                            startPosition, false, customerInstance.RandomCustomerInstance.Components, catID.ID,
                            customerInstance.RandomCustomerInstance.FirstName, elapsedInteractionDuration, ShouldAwardDoubleBonusHearts(customerInstance));
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Picks a level that a free cat can probably serve. Each free cat first tries to claim an
        /// unpaired customer wanting its level or a lower one, down to 2; a cat with no match adds
        /// its own level to the candidates, which always include 1. The result is uniform in
        /// 1..max. Example: free cats at levels 3 and 2 with one customer waiting for level 2. The
        /// level-3 cat claims that customer, and the level-2 cat finds nothing and adds 2.
        /// Candidates are then {1, 2}, so the result is 1 or 2.
        /// </summary>
        public int GetRandomLevelRequiredForNewCustomer()
        {
            var allFreeCats = _catManager.GetAllFreeCats();
            var allWaitingCustomers = _worldManager.GetAllCustomersInWorld().Where(i => !i.HasPaired).ToList();

            var customerLevels = new List<int>();
            customerLevels.Add(1);

            foreach (var cat in allFreeCats)
            {
                CustomerInstance desiredCustomer = null;

                int catTestLevel = cat.Level;
                // The search stops before level 1, so a level-1 cat never claims a customer and
                // always adds 1.
                while (desiredCustomer == null && catTestLevel > 1)
                {
                    desiredCustomer = allWaitingCustomers.Where(i => i.DesiredLevel == catTestLevel).FirstOrDefault();
                    catTestLevel--;
                }

                if (desiredCustomer != null)
                {
                    allWaitingCustomers.Remove(desiredCustomer);
                }
                else
                {
                    customerLevels.Add(cat.Level);
                }
            }

            int largest = customerLevels.Max();
            // Unity's integer Random.Range excludes its upper bound, hence the +1.
            int candidateLevel = UnityEngine.Random.Range(1, largest + 1);

            return candidateLevel;
        }
        
        /// <summary>
        /// Any CatTrait value with equal chance, whatever the player's level.
        /// </summary>
        public CatTrait GetRandomTrait()
        {
            var values = Enum.GetValues(typeof(CatTrait));
            return (CatTrait) values.GetValue(UnityEngine.Random.Range(0, values.Length));
        }

        /// <summary>
        /// Below player level 3 every customer wants Friendly. From level 3 on, the trait comes
        /// from a random cat available at the current level, so some unlocked cat has it.
        /// </summary>
        public CatTrait GetRandomTraitAvailableAtCurrentLevel()
        {
            if (_inventoryManager.GetPlayerLevel() < 3f)
            {
                return CatTrait.Friendly;
            }
            
            var catsAvailableCurrently = _catManager.GetCatsAvailableAtCurrentLevel();
            var traits = catsAvailableCurrently.RandomItem().Traits;
            // ElementAtOrDefault yields the default CatTrait only if the chosen cat has no traits.
            return traits.ElementAtOrDefault (UnityEngine.Random.Range(0,traits.Length));
        }

        /// <summary>
        /// This and the getters below switch on IsVIPInstance: VIP data is looked up in VIPManager
        /// by ItemID, otherwise it comes from the generated RandomCustomerInstance.
        /// </summary>
        public CatTrait[] GetDesiredTraitsForCustomer(CustomerInstance customer)
        {
            return customer.IsVIPInstance ? _vipManager.GetDesiredTraitsForVIPCustomer(customer.ItemID) : customer.DesiredTraits;
        }
        
        public bool GetCustomerIsMale(CustomerInstance customer)
        {
            return customer.IsVIPInstance ? _vipManager.GetIsMaleForVIPCustomer(customer.ItemID) : customer.RandomCustomerInstance.IsMale;
        }

        public List<CustomerComponentInstance> GetCustomerParts(CustomerInstance customer)
        {
            return customer.IsVIPInstance ? _vipManager.GetPartsForVIPCustomer(customer.ItemID) : customer.RandomCustomerInstance.Components;
        }

        public string GetCustomerName(CustomerInstance customer)
        {
            // VIP names pass through localisation, while ordinary first names are returned as
            // stored.
            return customer.IsVIPInstance ? _localizationManager.GetString((_vipManager.GetNameForVIPCustomer(customer.ItemID))) : customer.RandomCustomerInstance.FirstName;
        }
        
        /// <summary>
        /// Localised form of GetCustomerOccupation. Unique customers' occupations are localised
        /// only when ShouldLocalise is set on their data; ordinary and VIP occupations always are.
        /// </summary>
        public string GetDisplayableCustomerOccupation(CustomerInstance customer)
        {
            if (customer.IsVIPInstance)
            {
                return _localizationManager.GetString(_vipManager.GetOccupationForVIPCustomer(customer.ItemID));
            }

            if (customer.RandomCustomerInstance == null)
            {
                return string.Empty;
            }

            string occupationStr = string.Empty;
            OccupationData occupation;

            if (customer.RandomCustomerInstance.IsUniqueCustomer)
            {
                occupation = _dataManager.UniqueCustomerOccupationDB.GetByID(customer.RandomCustomerInstance.OccupationID);
                
                if (occupation.ShouldLocalise)
                {
                    return _localizationManager.GetString(occupation.Occupation);
                }

                return occupation.Occupation;
            }
            else
            {
                occupation = _dataManager.CustomerOccupationDB.GetByID(customer.RandomCustomerInstance.OccupationID);
            }
            

            if (occupation != null)
            {
                occupationStr = occupation.Occupation;
            }
            else
            {
                // An unknown occupation ID falls back to a random entry from the ordinary
                // occupation table.
                occupationStr = _dataManager.CustomerOccupationDB.GetRandomItem().Occupation;
            }

                return _localizationManager.GetString(occupationStr);
        }
        
        /// <summary>
        /// Unlocalised occupation string, using the same lookup order, with VIP occupations
        /// returned raw. Returns empty when a non-VIP customer has no generated random instance.
        /// </summary>
        public string GetCustomerOccupation(CustomerInstance customer)
        {
            if (customer.IsVIPInstance)
            {
                return _vipManager.GetOccupationForVIPCustomer(customer.ItemID);
            }

            if (customer.RandomCustomerInstance == null)
            {
                return string.Empty;
            }

            string occupationStr = string.Empty;
            OccupationData occupation;
            
            if (customer.RandomCustomerInstance.IsUniqueCustomer)
            {
                occupation = _dataManager.UniqueCustomerOccupationDB.GetByID(customer.RandomCustomerInstance.OccupationID);
            }
            else
            {
                occupation = _dataManager.CustomerOccupationDB.GetByID(customer.RandomCustomerInstance.OccupationID);
            }

            if (occupation != null)
            {
                occupationStr = occupation.Occupation;
            }
            else
            {
                occupationStr = _dataManager.CustomerOccupationDB.GetRandomItem().Occupation;
            }
            
            return occupationStr;
        }
        
        /// <summary>
        /// Checks, in order, that no spawn is already loading and no kitten event is active. The
        /// in-world total must be below GetTargetCustomerCount and fewer than
        /// MaxWaitingCustomerCount customers waiting unpaired. There must be at least one free cat,
        /// more free cats than waiting customers, and a free point in the waiting area. The first
        /// failing check returns false.
        /// </summary>
        private bool ShouldCustomerArrive()
        {
            if (_puttingCustomerIntoWorld)
            {
                return false;
            }
            
            var kittensEvent = _worldManager.GetTimedEventInstanceForEventType(TimedEventType.KittenEvent);

            if (kittensEvent != null && kittensEvent.IsEventActive)
            {
                return false;
            }
            
            var currentWaitingCustomers = _worldManager.GetAllCustomersInWorld();

            if (currentWaitingCustomers.Count >= GetTargetCustomerCount())
            {
                return false;
            }

            var unpairedCustomers = currentWaitingCustomers.Where(i => !i.HasPaired).Count();

            if (unpairedCustomers >= MaxWaitingCustomerCount)
            {
                return false;
            }
            
            var freeCats = _catManager.GetAllFreeCats();

            int freeCatsCount = freeCats.Count();

            // There are no available cats
            if(freeCatsCount < 1)
            {
                return false;
            }
            
            // Looks like new arrival would not be pairable
            if (unpairedCustomers >= freeCatsCount)
            {
                // Example: 2 free cats with 2 customers already waiting blocks an arrival, while 3
                // free cats with 2 waiting lets one through.
                return false;
            }

            if (!_navigationManager.DoesFreePointInWaitingAreaBoundsExist())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Three plus one per unlocked expansion beyond the first: one unlocked expansion gives 3,
        /// three give 5, and zero would give 2.
        /// </summary>
        public int GetTargetCustomerCount()
        {
            int numberOfUnlockedExpansions = _expansionManager.GetNumberOfUnlockedExpansions() - 1;
            int targetCustomerCount = MaxWaitingCustomerCount + numberOfUnlockedExpansions;

            return targetCustomerCount;
        }

        /// <summary>
        /// First VIP in database order whose LevelUnlocked is at or below the inventory level; null
        /// when none qualifies or that VIP is already in the world.
        /// </summary>
        private CustomerInstance GetVIPCustomerForPlayerLevel()
        {
            var vip = _dataManager.VIPCustomerDB.Items.Where(i => i.LevelUnlocked <= _worldManager.GetInventory().Level).FirstOrDefault();

            return GetVIPCustomerInstance(vip);
        }
        
        /// <summary>
        /// Builds the next unique customer and records the arrival time that
        /// NextCustomerShouldBeUnique measures from. A pending unique customer takes priority and
        /// is consumed. Otherwise candidates with ID "CUST_008" that are not already present are
        /// preferred. If none remain, the choice is random over every unique customer in the
        /// database.
        /// </summary>
        private CustomerInstance ArriveUniqueCustomer()
        {
            ForceUniqueCustomer = false;
            
            UniqueCustomerData data;
            
            if(PendingUniqueCustomer != null)
            {
                data = PendingUniqueCustomer;
                PendingUniqueCustomer = null;
            }
            else
            {
                var customers = _worldManager.GetAllCustomers();

                var enqueuedUniqueCustomers = _dataManager.UniqueCustomerDB.Items.ToList();

                var backingCustomerList = enqueuedUniqueCustomers.Where(i=> i.ID == "CUST_008").ToList();

                for (int i = 0; i < backingCustomerList.Count; i++)
                {
                    var customerData = backingCustomerList[i];

                    var customerInstance = customers.FirstOrDefault(j => j.ItemID == customerData.ID);

                    if (customerInstance != null)
                    {
                        backingCustomerList.Remove(customerData);
                    }
                }

                // If there's one left take that, otherwise pick from all unique customers
                data = backingCustomerList.Count > 0 ? backingCustomerList.RandomItem() : enqueuedUniqueCustomers.RandomItem();
            }

            _worldManager.SetLastUniqueCustomerArrivalTime(_timeManager.GetTime());
            return GetNewCustomerInstanceFromUniqueCustomerData(data);
        }

        /// <summary>
        /// Creates an instance from unique data with one desired trait and a level from
        /// GetDesiredLevelForUniqueCustomer. The random-customer record built for it uses the
        /// localised name, the data's occupation and parts, and fixed values for the other profile
        /// fields, and it is marked as generated.
        /// </summary>
        public CustomerInstance GetNewCustomerInstanceFromUniqueCustomerData(UniqueCustomerData data)
        {
            var instance = new CustomerInstance
            {
                ItemID = data.ID,
                DesiredTraits = new[] {data.DesiredTrait},
                DesiredLevel = GetDesiredLevelForUniqueCustomer(data.ID)
            };

            var randomInstance = new RandomCustomerInstance(data.IsMale, _localizationManager.GetString(data.Name), 0, data.Occupation, Ethnicity.NewZealand, PersonalityType.ENFJ,StarSign.Aquarius, data.Parts, true);
                
            instance.RandomCustomerInstance = randomInstance;
            instance.HasRandomInstanceGenerated = true;

            return instance;
        }

        /// <summary>
        /// For "CUST_004" the level matches the placed cat with ItemID "CAT_010" when that cat
        /// exists with a non-zero level; every other case uses
        /// GetRandomLevelRequiredForNewCustomer.
        /// </summary>
        private int GetDesiredLevelForUniqueCustomer(string customerID)
        {
            switch (customerID)
            {
                case "CUST_004":

                    var crow = _worldManager.GetAllCats().FirstOrDefault(i => i.ItemID == "CAT_010");

                    if (crow != null && crow.Level != 0)
                    {
                        return crow.Level;
                    }

                    return GetRandomLevelRequiredForNewCustomer();
                default:

                    return GetRandomLevelRequiredForNewCustomer();
            }
        }
        
        /// <summary>
        /// Null data gives null. A VIP already tracked by WorldManager is reused unless it is
        /// currently in the world, in which case null is returned so the same VIP is not spawned
        /// twice; an untracked VIP gets a new instance.
        /// </summary>
        private VIPCustomerInstance GetVIPCustomerInstance(VIPCustomerData data)
        {
            if(data == null) return null;
            
            var vipInWorld = _worldManager.GetVIPCustomerFromID(data.ID);
            return vipInWorld != null ? (vipInWorld.IsInWorld ? null : vipInWorld) : new VIPCustomerInstance(data);
        }

        /// <summary>
        /// Fills a fresh or given instance with a level based on free cats, one trait available at
        /// the current level and a 30-minute maximum wait.
        /// </summary>
        private CustomerInstance InitializeNewCustomerInstance(CustomerInstance instance = null)
        {
            if(instance == null)
            {
                instance = new CustomerInstance();
            }

            instance.DesiredLevel = GetRandomLevelRequiredForNewCustomer();
            instance.DesiredTraits = new[] {GetRandomTraitAvailableAtCurrentLevel()};
            instance.MaxWaitTime = TimeSpan.FromMinutes(30);
            
            return instance;
        }

        /// <summary>
        /// Removes the customer from world data first. Ordinary customers have their thought bubble
        /// and GameObject destroyed. VIPs go through VIPCustomerLeft, which also resets their flags
        /// so GetVIPCustomerInstance can reuse the instance.
        /// </summary>
        public void RemoveCustomer(CustomerInstance customer)
        {
            _worldManager.RemoveCustomer(customer);
            
            var behaviour = customer.Behaviour as CustomerBehaviour;
           
            if (!customer.IsVIPInstance)
            {
                if (behaviour != null)
                {
                    UnityEngine.Object.Destroy(behaviour.ThoughtBubble.gameObject);
                    UnityEngine.Object.Destroy(behaviour.gameObject);
                }
            }
            else
            {
                VIPCustomerLeft(customer as VIPCustomerInstance);
            }
        }

        /// <summary>
        /// Clears the VIP's visit flags so a later visit starts fresh; unlocked paragraphs are not
        /// reset here. A VIP with at least one paragraph is marked as having had a first session,
        /// which VIPCustomerShouldAppearAsVIP requires. The behaviour and its animator are
        /// deregistered from StartableManager before destruction so no startup or tick calls reach
        /// destroyed objects.
        /// </summary>
        public void VIPCustomerLeft(VIPCustomerInstance customer)
        {
            customer.IsInWorld = false; 
            customer.Arrived = false;
            customer.HasPaired = false;
            customer.Paid = false;
            customer.PaidBonus = false;
            
            if (customer.NoParagraphsUnlocked > 0)
            {
                customer.HasDoneFirstSession = true;
            }

            var behaviour = customer.Behaviour as CustomerBehaviour;
            if (behaviour != null)
            {
                _startableManager.DeregisterForStartup(behaviour);
                _startableManager.DeregisterForStartup(behaviour.AI.Animator as IGameStartable);
                _startableManager.UnregisterForTickUpdates(behaviour.AI.Animator as IGameTickable);
                
                UnityEngine.Object.Destroy(behaviour.ThoughtBubble.gameObject);
                UnityEngine.Object.Destroy(behaviour.gameObject);
            }
        }

        /// <summary>
        /// Redistributes unpaired customers over points in the waiting area, one point per customer
        /// in list order, and walks each to its point.
        /// </summary>
        public void ShuffleWaitingCustomers()
        {
            var customers = _worldManager.GetAllCustomersInWorld().Where(i => !i.HasPaired).ToList();
            var points = _waitingAreaBounds.GetLeftHorizontalDistributedPoints(customers.Count, RandomTraitChance);

            for (int i = 0; i < customers.Count; i++)
            {
                ((CustomerAI) customers[i].Behaviour.AI).BeginWalkToPoint(points[i], true, true);
            }
        }
        
        /// <summary>
        /// Makes the cadence count from now, delaying the next arrival by a full CustomerCadence.
        /// </summary>
        public void ResetCustomerArrivalDelay()
        {
            _lastCustomerArrivalTime = _timeManager.GetTime();
        }

        /// <summary>
        /// True once 72 hours of game time have passed since the last unique arrival recorded by
        /// ArriveUniqueCustomer: a last arrival at hour 0 becomes ready at hour 72.
        /// </summary>
        public bool NextCustomerShouldBeUnique()
        {
            TimeSpan totalTimeSpan = TimeSpan.FromHours(HOURS_BETWEEN_UNIQUE_CUSTOMERS);

            DateTime currentTime = _timeManager.GetTime();

            TimeSpan difference = (_worldManager.GetLastUniqueCustomerArrivalTime() + totalTimeSpan) - currentTime;

            var isReady = difference <= TimeSpan.Zero;

            return isReady;
        }

        /// <summary>
        /// A VIP appears as a VIP only after its first session and once at least one trait is
        /// unlocked; ordinary customers never do.
        /// </summary>
        public bool VIPCustomerShouldAppearAsVIP(CustomerInstance customer)
        {
            if (customer.IsVIPInstance)
            {
                var vipCustomer = customer as VIPCustomerInstance;

                if (vipCustomer.UnlockedTraits.Length > 0 && vipCustomer.HasDoneFirstSession)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only VIPs with exactly four paragraphs unlocked earn the double heart bonus.
        /// </summary>
        public bool ShouldAwardDoubleBonusHearts(CustomerInstance customer)
        {
            if (customer.IsVIPInstance)
            {
                var vipCustomer = customer as VIPCustomerInstance;

                if (vipCustomer.NoParagraphsUnlocked == 4)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Expects instance.Behaviour to be a CustomerBehaviour. Restored customers, already
        /// flagged IsInWorld, keep their saved position, and new ones start at the door. The
        /// instance is registered with WorldManager, with VIPs tracked separately. The object is
        /// activated before its widget and blink routines start and before its widget and
        /// navigation state are refreshed.
        /// </summary>
        private void SpawnCustomer(CustomerInstance instance)
        {
            var behaviour = instance.Behaviour as CustomerBehaviour;

            if (instance.IsInWorld)
            {
                var pos = new Vector2(instance.PositionX, instance.PositionY);
                behaviour.transform.position = pos;
            }
            else
            {
                behaviour.transform.position = _navigationManager.GetDoorPosition();
            }

            instance.IsInWorld = true;
            if (instance.IsVIPInstance)
            {
                _worldManager.AddVIPCustomer(instance as VIPCustomerInstance);
            }
            else
            {
                _worldManager.AddCustomer(instance);
            }

            behaviour.gameObject.SetActive(true);

            (behaviour.AI as CustomerAI).StartWidgetRoutines();
            (behaviour.AI.Animator as Animators.CustomerAnimator).StartBlinkRoutine();

            behaviour.RefreshWidgetStatus();
            behaviour.RefreshNavigation();
        }

        /// <summary>
        /// Coroutine that creates the behaviour through the factory, waits for its parts to finish
        /// setting up and then spawns it. A null instance is replaced by a freshly generated
        /// ordinary customer. The GameObject stays hidden during loading unless loadInstantly is
        /// set.
        /// </summary>
        private IEnumerator TryToSpawnCustomer(CustomerInstance providedInstance = null, bool loadInstantly = false)
        {
            _puttingCustomerIntoWorld = true;

            if (providedInstance == null)
            {
                providedInstance = InitializeNewCustomerInstance();
            }

            var newBehaviour = _customerBehaviourFactory.Create(providedInstance, loadInstantly);
            newBehaviour.gameObject.SetActive(loadInstantly);

            if (providedInstance.IsVIPInstance)
            {
                Debug.Log("Starting to spawn a VIP");
                _isSpawningVIPCustomer = true;
            }

            // The timeout counts scaled frame time, so about 10 seconds of play. If parts are not
            // ready by then, nothing is spawned and _isSpawningVIPCustomer stays set.
            float timeoutSeconds = 10;
            while (!newBehaviour.PartsAreSetUp && timeoutSeconds > 0)
            {
                yield return null;
                timeoutSeconds -= Time.deltaTime;
            }

            if (newBehaviour.PartsAreSetUp)
            {
                _isSpawningVIPCustomer = false;

                SpawnCustomer(providedInstance);
                _coroutineRunner.ClearLoadingCustomerCoroutine();
            }
            else
            {
                Debug.LogFormat("<color='red'>{0}</color>", "Did not spawn customer. Reason: Part load timed out.");
            }

            // Cleared on both outcomes so the next arrival check can proceed.
            _puttingCustomerIntoWorld = false;
        }

        /// <summary>
        /// Fire-and-forget: the caller does not wait for the load, unlike
        /// CreateLoadedCustomerInstancesInWorld, which yields on each spawn.
        /// </summary>
        public void StartLoadingCustomer(CustomerInstance instance = null, bool loadInstantly = false)
        {
            _coroutineRunner.StartCoroutine(TryToSpawnCustomer(instance, loadInstantly));
        }

        /// <summary>
        /// Priority order: a flagged VIP first, then a unique customer when due or forced,
        /// otherwise a generated one. The arrival time is stamped when loading starts, not when the
        /// customer appears.
        /// </summary>
        private void DoCustomerArrival(DateTime currentTime)
        {
            if (_vipManager.NextCustomerShouldBeVIP)
            {
                StartLoadingCustomer(ArriveVIPCustomer());
            }
            else if (NextCustomerShouldBeUnique() || ForceUniqueCustomer)
            {
                StartLoadingCustomer(ArriveUniqueCustomer());
            }
            else
            {
                StartLoadingCustomer();
            }

            _lastCustomerArrivalTime = currentTime;
        }
        
        /// <summary>
        /// Example with the default values and both clocks at second 0: checks happen just after
        /// seconds 3 and 6 without an arrival, because the cadence has not passed. The check just
        /// after second 9 can start an arrival if ShouldCustomerArrive allows.
        /// </summary>
        public void Tick()
        {
            if (CheckForCustomerArrival)
            {
                if (_firstTimeWait > 0)
                {
                    _firstTimeWait--;
                    return;
                }
                
                var currentTime = _timeManager.GetTime();
            
                // The check clock advances whether or not an arrival follows.
                if (currentTime > _lastCustomerArrivalCheckTime + CustomerCheckInterval)
                {
                    _lastCustomerArrivalCheckTime = currentTime;

                    if (currentTime > _lastCustomerArrivalTime + CustomerCadence && ShouldCustomerArrive())
                    {
                        DoCustomerArrival(currentTime);
                    }
                }
            }
        }
    }
}
