/*
 * Tracks interactions between cats and customers. It creates at most one interaction per customer,
 * restarts interactions the world manager already holds, suspends or resumes all of them, and
 * removes them when they end. The interactions themselves live in the world manager's list. This
 * class keeps a separate map of the latest state each interaction reports, which the queries use
 * to check whether another interaction is in a given state or whether any interaction's last
 * animation matches a name. It also builds the named animation tables and plays a match sound and
 * sends a tracking event for each new interaction. Heart rewards come from session data, the
 * customer's VIP display and trait matching.
 */
using Newtonsoft.Json;
using CatCafe.AI;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Behaviours;
using CatCafe.Instances;
using CatCafe.Libraries;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using Newtonsoft.Json.Linq;
using Runaway.Extensions;

namespace CatCafe
{
    namespace Managers
    {
        /// <summary>
        /// Interaction manager.
        /// 
        /// The interaction manager is responsible for all things pertaining to managing cat interactions.
        ///
        /// </summary>
        public class InteractionManager : ITickable
        {
            /// <summary>
            /// Set to true at the end of InitializeLoadedCatInteractionInstances; nothing in this
            /// class sets it back.
            /// </summary>
            public bool InteractionsLoaded;
            private WorldManager _worldManager;
            private DataManager _dataManager;
            private TimeManager _timeManager;
            private FurnitureManager _furnitureManager;
            private ItemSelectionScrollViewManager _scrollView;
            private CustomerManager _customerManager;
            private Behaviours.WorldBounds _worldBounds;
            private CollectibleManager _collectibleManager;
            private AudioManager _audioManager;
            private NavigationManager _nagivationManager;
            private StatisticsManager _statsManager;

            /// <summary>
            /// Holds the latest state per interaction. InteractionEnteredState writes it and
            /// DestroyCatInteractionInstance clears entries one instance at a time. Interactions
            /// that have not yet reported a state are absent, so OtherInteractionIsInState and
            /// AnimationIsPlaying ignore them.
            /// </summary>
            public Dictionary<InteractionInstance, CatInteractionState> InteractionStates;

            // base interaction
            public Dictionary<string, string[]> DefaultAnimationPairs;

            // chair-based interactions
            public Dictionary<string, string[]> ChairSitAnimationPairs;

            /// <summary>
            /// Each table maps an animation name to the names paired with it, and every table built
            /// in Initialise uses one-element arrays.
            /// </summary>
            public Dictionary<string, string[]> DefaultToChairTransitionAnimationPairs;

            // petting sequence
            public Dictionary<string, string[]> PattingAnimationPairs;
            public Dictionary<string, string[]> PattingPreAnimationPairs;
            public Dictionary<string, string[]> PattingPostAnimationPairs;

            // cat picking sequence
            public Dictionary<string, string[]> PickUpAnimationPairs;
            public Dictionary<string, string[]> PutDownAnimationPairs;

            // held
            public Dictionary<string, string[]> HeldAnimationPairs;
            public Dictionary<string, string[]> HeldDefaultAnimation;
            public Dictionary<string, string[]> HoldSleepAnimationPairs;

            // floor-based interactions
            public Dictionary<string, string[]> FloorPickUpAnimationPairs;
            public Dictionary<string, string[]> FloorHoldAnimationPairs;
            public Dictionary<string, string[]> FloorTickAnimationPairs;
            public Dictionary<string, string[]> FloorPutDownAnimationPairs;
            public Dictionary<string, string[]> FloorSleepAnimationPairs;

            // chair-based interactions
            public Dictionary<string, string[]> ChairAnimationPairs;
            public Dictionary<string, string[]> ChairTickAnimationPairs;
            public Dictionary<string, string[]> ChairSleepAnimationPairs;
            public Dictionary<string, string[]> PerfectMatchAnimationPairsFemale;
            public Dictionary<string, string[]> PerfectMatchAnimationPairsMale;
            public Dictionary<string, string[]> NormalMatchAnimationPairs;
            public Dictionary<string, string[]> ChairPutDownAnimationPairs;
            public Dictionary<string, string[]> SnobbyAnimationPairs;
            /// <summary>
            /// Field initialisers run before Zenject calls Initialise, so this list exists from
            /// construction; its one name is also the key of ChairSitAnimationPairs.
            /// </summary>
            public List<string> CatIsFreeAnimations = new List<string>() {"Chair_Sit_Look_Down"};

            public InteractionManager()
            {

            }

            /// <summary>
            /// Zenject injection method. It stores the managers and then builds the animation
            /// tables and the empty state map, so those tables are null until injection has run.
            /// </summary>
            [Inject]
            private void Initialise(WorldManager worldManager, DataManager dataManager, TimeManager timeManager, FurnitureManager furnitureManager, CollectibleManager collectibleManager, ItemSelectionScrollViewManager scrollView, CustomerManager customerManager, Behaviours.WorldBounds worldBounds, AudioManager audioManager, NavigationManager nagivationManager, StatisticsManager statsManager)
            {
                this._worldManager = worldManager;
                this._dataManager = dataManager;
                this._timeManager = timeManager;
                this._collectibleManager = collectibleManager;
                this._scrollView = scrollView;
                this._customerManager = customerManager;
                this._worldBounds = worldBounds;
                this._audioManager = audioManager;
                this._furnitureManager = furnitureManager;
                this._statsManager = statsManager;
                this._nagivationManager = nagivationManager;

                ChairSitAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Chair_Sit_Look_Down", new [] {"Sit_Idle"}},
                };

                DefaultToChairTransitionAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Chair_Hold_Pick_Up", new [] {"Chair_Hold_Pick_Up"}},
                };

                PattingAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Stand_Pat", new [] {"Stand_Pat"}},
                    {"Stand_Pat_2", new [] {"Stand_Pat_2"}},
                };

                PattingPreAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Stand_Pat_Pre", new [] {"Stand_Pat_Pre"}},
                };

                PattingPostAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Stand_Pat_Post", new [] {"Stand_Pat_Post"}},
                };

                PickUpAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Stand_Pick_Up", new [] {"Stand_Hold_Pick_Up"}},
                };

                PutDownAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Stand_Hold_Set_Down", new [] {"Stand_Hold_Set_Down"}},
                };

                HeldAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Stand_Hold_Hug", new [] {"Stand_Hold_Hug"}},
                };

                HeldDefaultAnimation = new Dictionary<string, string[]>()
                {
                    {"Stand_Hold", new [] {"Stand_Hold"}},
                };

                HoldSleepAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Stand_Hold_Sleep", new [] {"Stand_Hold_Sleep"}},
                };

                FloorPickUpAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Floor_Hold_Pick_Up", new[] {"Floor_Hold_Pick_Up"}}
                };

                FloorHoldAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Floor_Hold", new [] {"Floor_Hold"}},
                };

                FloorTickAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Floor_Hold_Hug", new [] {"Floor_Hold_Hug"}},
                };

                FloorPutDownAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Floor_Hold_Set_Down", new [] {"Floor_Hold_Set_Down"}},
                };

                FloorSleepAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Floor_Hold_Sleep", new [] {"Floor_Hold_Sleep"}},
                };

                ChairAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Chair_Hold", new [] {"Chair_Hold"}},
                };

                ChairTickAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Chair_Hold_Hug", new [] {"Chair_Hold_Hug"}},
                };

                // Unlike most tables here, the key differs from its value: Chair_Hold, the same
                // key used in ChairAnimationPairs, maps to Chair_Hold_Sleep.
                ChairSleepAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Chair_Hold", new [] {"Chair_Hold_Sleep"}},
                };

                ChairPutDownAnimationPairs = new Dictionary<string, string[]>()
                {
                    {"Chair_Hold_Set_Down", new [] {"Chair_Hold_Set_Down"}},
                };

                InteractionStates = new Dictionary<InteractionInstance, CatInteractionState>();

                // Both keys map to the same paired name, so either lookup leads to one animation.
                PerfectMatchAnimationPairsFemale = new Dictionary<string, string[]>()
                {
                    { "Pair_Success", new [] { "Pair_Succes" }},
                    { "Pair_Success2", new [] { "Pair_Succes" }},
                };

                PerfectMatchAnimationPairsMale = new Dictionary<string, string[]>()
                {
                    { "Pair_Success_10",  new [] { "Pair_Succes"}},
                };

                NormalMatchAnimationPairs = new Dictionary<string, string[]>()
                {
                    { "Pair_Success3",  new [] { "Pair_Succes" }},
                    { "Pair_Success_3", new [] { "Pair_Succes" }},
                };

                SnobbyAnimationPairs = new Dictionary<string, string[]>()
                {
                    { "Stand_Hold_Hug_Snobby" , new [] { "Stand_Hold_Hug_Snobby"}},
                };
            }
            
            /// <summary>
            /// Initializes the loaded cat interaction instances.
            /// 
            /// All cat interaction instances are stored so that they can be loaded and updated when switching to cafe scene.
            /// </summary>
            public void InitializeLoadedCatInteractionInstances()
            {
                Debug.Log("Initialize loaded interaction instances");
                List<CatInteractionInstance> interactions = _worldManager.GetAllCatInteractions();
                foreach (CatInteractionInstance interaction in interactions)
                {
                    CustomerInstance customer = _worldManager.GetCustomerForInstanceID(interaction.CustomerID);
                    CatInstance cat = _worldManager.GetCatForItemID(interaction.CatID);

                    // An interaction whose customer or cat can no longer be found is skipped and
                    // stays in the world list unchanged.
                    if (customer == null || cat == null)
                        continue;

                    // Both overloads are called to give a loaded interaction its references: the
                    // first supplies the customer and the managers, the second the cat, scroll
                    // view and customer manager.
                    interaction.SetManagersAndObjects(customer, this, _nagivationManager, _timeManager, _furnitureManager, _dataManager, _worldBounds);
                    interaction.SetManagersAndObjects(customer, cat, _scrollView, _customerManager);
                    CatAI catAI = (CatAI)cat.Behaviour.AI;
                    // Only unfinished interactions are handed back to the cat's AI. Every
                    // interaction that gets this far has its coroutine restarted on the customer's
                    // behaviour, and the cast assumes the cat's AI is a CatAI.
                    if (!interaction.InteractionHasConcluded)
                        catAI.InteractionInstance = interaction;
                    customer.Behaviour.StartCoroutine(interaction.RunInteraction());
                }
                // This is set after the loop, including when the world list is empty.
                InteractionsLoaded = true;
            }

            /// <summary>
            /// Suspend and resume only forward to SetCatInteractionsActive; neither touches
            /// InteractionStates, so recorded states are kept.
            /// </summary>
            public void SuspendAllCatInteractions()
            {
                SetCatInteractionsActive(false);
            }

            public void ResumeAllCatInteractions()
            {
                SetCatInteractionsActive(true);
            }

            private void SetCatInteractionsActive(bool active)
            {
                // Goes through the world manager's full list rather than InteractionStates, so
                // interactions that have not reported a state are suspended or resumed too.
                List<CatInteractionInstance> interactions = _worldManager.GetAllCatInteractions();
                foreach (CatInteractionInstance interaction in interactions)
                {
                    if (active)
                    {
                        interaction.ResumeInteraction();
                    }
                    else
                    {
                        interaction.SuspendInteraction();
                    }
                }
            }

            /// <summary>
            /// Creates the new cat interaction.
            /// </summary>
            /// <param name="customer">Customer.</param>
            /// <param name="cat">Cat.</param>
            public CatInteractionInstance CreateNewCatInteraction(CustomerInstance customer, CatInstance cat)
            {
                List<CatInteractionInstance> interactions = _worldManager.GetAllCatInteractions();

                // Keeps one interaction per customer ID: an existing one is returned as is, with
                // no pairing flag change, no sound and no tracking event.
                CatInteractionInstance existingInteraction = _worldManager.GetAllCatInteractions().FirstOrDefault(i => i.CustomerID == customer.InstanceID);

                if (existingInteraction != null)
                    return existingInteraction;

                // Set only on the new-interaction path, before the interaction starts.
                customer.HasPaired = true;

                CatInteractionInstance interaction = new CatInteractionInstance(this, _nagivationManager, _timeManager, _furnitureManager, _dataManager, _worldBounds, customer, _scrollView, _customerManager,  cat);
                // The coroutine runs on the customer's behaviour and is started before the
                // interaction is added to the world list.
                customer.Behaviour.StartCoroutine(interaction.RunInteraction());

                _worldManager.AddCatInteraction(interaction);

                CatItemData catData = (CatItemData)cat.Data;

                // The sound checks whether any desired trait equals the cat's first trait,
                // whatever the VIP status, unlike DetermineTraitMatch. For example, desired traits
                // [A, B] and cat trait B play the match sound, and the cat needs at least one
                // trait.
                bool traitsMatch = _customerManager.GetDesiredTraitsForCustomer(customer).Contains(catData.Traits[0]);
                _audioManager.PlaySFX(traitsMatch ? AudioEvent.CustomerInteractionMatch : AudioEvent.CustomerInteractionNoMatch);

                Dictionary<string, string> eventProperties = new Dictionary<string, string>();
                eventProperties.Add("CatID", catData.ID);
                eventProperties.Add("CatTrait", catData.Traits[0].ToString());

                // The tracking event carries the cat's ID and its first trait as text.
                _statsManager.SendEvent(TrackedEvent.CustomerInteraction, eventProperties);

                return interaction;
            }

            /// <summary>
            /// Destroys an existing CatInteractionInstance - This should be called when an interaction concludes.
            /// </summary>
            /// <param name="instance">Instance.</param>
            public void DestroyCatInteractionInstance(CatInteractionInstance instance)
            {
                // Both removals matter: the state map feeds the state and animation queries, and
                // the world list feeds suspend, resume, loading and reward selection. Removing a
                // key the dictionary lacks does nothing.
                InteractionStates.Remove(instance);
                _worldManager.RemoveCatInteraction(instance);
            }

            private void GiveReward()
            {
                List<CatInteractionInstance> interactions = _worldManager.GetAllCatInteractions();
                // With no interactions there is no location for a collectible, so nothing is
                // spawned.
                if (interactions.Count == 0) return;

                // With int bounds Random.Range excludes the upper bound, so with 3 interactions
                // the index is 0, 1 or 2.
                CatInteractionInstance randomInteraction = interactions[UnityEngine.Random.Range(0, interactions.Count)];

                // Create the collectible but don't award the appropriate resource type until they are collected.
                if (_worldManager.GetInventory().KittenCurrency < _dataManager.MiscConfigDB.Items[0].KittenModeTarget)
                {
                    // This runs only while kitten currency is below the first config row's target.
                    // The amount is the basic kitten reward, and the currency is KittenCurrency
                    // only when KittenModeEnabled equals 1, Hearts otherwise.
                    int resourceAmount = _dataManager.MiscConfigDB.Items[0].KittenCurrencyRewardBasic;
                    Currency resourceType = _dataManager.MiscConfigDB.Items[0].KittenModeEnabled == 1 ? Currency.KittenCurrency : Currency.Hearts;

                    _collectibleManager.CreateCollectible(resourceType, resourceAmount, randomInteraction.GetInteractionLocation(), false);
                }
            }

            public void InteractionEnteredState(InteractionInstance interaction, CatInteractionState interactionState)
            {
                // Each new state replaces the previous one, so the map holds one state per
                // interaction.
                if (InteractionStates.ContainsKey(interaction))
                {
                    InteractionStates[interaction] = interactionState;
                }
                else
                {
                    InteractionStates.Add(interaction, interactionState);
                }
            }

            public bool OtherInteractionIsInState(InteractionInstance interaction, CatInteractionState interactionState)
            {
                // Copies every entry except the caller's own and then checks the copy's values.
                // For example, if A is in S1 and B is in S2, asking on A's behalf for S1 returns
                // false and for S2 returns true.
                Dictionary<InteractionInstance, CatInteractionState> interactions = new Dictionary<InteractionInstance, CatInteractionState>();

                foreach (KeyValuePair<InteractionInstance, CatInteractionState> entry in InteractionStates)
                {
                    if (entry.Key != interaction)
                    {
                        interactions.Add(entry.Key, entry.Value);
                    }
                }
                return interactions.ContainsValue(interactionState);
            }

            public bool AnimationIsPlaying(string animation)
            {
                // Only interactions with a recorded state are checked, and only the newest entry
                // of each AnimationHistory counts; an empty history never matches.
                foreach (InteractionInstance instance in InteractionStates.Keys)
                {
                    CatInteractionInstance cat = instance as CatInteractionInstance;

                    if (cat.AnimationHistory.Any() && cat.AnimationHistory.Last() == animation)
                    {
                        return true;
                    }
                }
                return false;
            }

            public bool DetermineTraitMatch(CustomerInstance customer, CatItemData catData)
            {
                
                // A customer shown as VIP matches when any desired trait equals the cat's first
                // trait; any other customer matches only on the first desired trait. So desired
                // [A, B] with cat trait B matches in the first case but not the second.
                if (_customerManager.VIPCustomerShouldAppearAsVIP(customer))
                {
                    return _customerManager.GetDesiredTraitsForCustomer(customer).Contains(catData.Traits[0]);
                }
                else
                {
                    return _customerManager.GetDesiredTraitsForCustomer(customer)[0] == catData.Traits[0];
                }
            }
            
            public int GetBonusRewardForInteraction(CustomerInstance customer, CatInstance cat)
            {
                CatItemData catData = cat.Data as CatItemData;
                int baseHearts = GetBaseRewardForInteraction(customer, cat);
                // Despite its name this holds the bonus heart count, which stays 0 when the traits
                // do not match.
                int bonusMultiplier = 0;
                bool traitMatch = DetermineTraitMatch(customer, catData);

                if (traitMatch)
                {
                    // The bonus is 10% of the base reward rounded up: base 25 gives ceil(2.5) = 3,
                    // base 4 gives 1, and base 0 gives 0.
                    bonusMultiplier = (int)Mathf.Ceil(baseHearts * 0.1f);
                }   
                return bonusMultiplier;
            }

            public int GetFinalBonusRewardForInteraction(CustomerInstance customer, CatInstance cat)
            {
                int hearts = GetBonusRewardForInteraction(customer, cat);

                // Doubling comes after rounding, so the 3 bonus hearts from base 25 become 6.
                if (_customerManager.ShouldAwardDoubleBonusHearts(customer))
                {
                    hearts *= 2;
                }

                return hearts;
            }

            public int GetBaseRewardForInteraction(CustomerInstance customer, CatInstance cat)
            {
                CatItemData catData = cat.Data as CatItemData;
                int h = 0;

                // The session row depends on the customer. A VIP shown as VIP takes the level 10
                // row's common reward, whatever the rarity. A VIP not shown as VIP uses the row
                // for the cat's level, and any other customer the row for their desired level,
                // both priced by the cat's rarity.
                if (customer.IsVIPInstance)
                {
                    if (_customerManager.VIPCustomerShouldAppearAsVIP(customer))
                    {
                        h = (int)_dataManager.CatSessionDB.Items.FirstOrDefault(i => i.Level == 10).CommonHeartRewards;
                    }
                    else
                    {
                        h = (int)_dataManager.CatSessionDB.Items.FirstOrDefault(i => i.Level == cat.Level).GetHeartsForRarity(catData.Rarity);
                    }
                }
                else
                {
                    h = (int)_dataManager.CatSessionDB.Items.FirstOrDefault(i => i.Level == customer.DesiredLevel).GetHeartsForRarity(catData.Rarity);
                }

                return h;
            }

            public int GetFinalBaseRewardForInteraction(CustomerInstance customer, CatInstance cat)
            {
                int hearts = GetBaseRewardForInteraction(customer, cat);

                // Same doubling rule as the bonus, so a customer who qualifies gets twice both the
                // base and the bonus.
                if (_customerManager.ShouldAwardDoubleBonusHearts(customer))
                {
                    hearts *= 2;
                }
                return hearts;
            }

            /// <summary>
            /// Required by ITickable and does nothing each frame.
            /// </summary>
            public void Tick()
            {
                
            }
        }
    }
}
