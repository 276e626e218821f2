/*
 * Runs a timed kitten event. Starting it clears kitten currency, suspends cat interactions, stops
 * minigames, registers a 30-second timed event with the world manager and brings in a kitten box
 * built from a random levelled cat. Tick polls every frame. Once the event time has passed, it
 * ends the event in two stages: the event is first marked inactive, then a coroutine on the box
 * takes the kittens back, removes the event and restores interactions, minigames and customer
 * arrival times. EndKittenEvent and BehaviourReady use the KittenBox field, so StartKittenEvent
 * has to set it before either runs.
 */
using CatCafe.AI;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using Runaway.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class KittenEventManager : ITickable
    {
        private WorldManager _worldManager;
        private TimeManager _timeManager;
        private DataManager _dataManager;
        private InteractionManager _interactionManager;
        private KittenBoxBehaviour.Factory _kittenBoxBehaviourFactory;
        private KittenBehaviour.Factory _kittenBehaviourFactory;
        private MinigameManager _minigameManager;
        private InventoryManager _inventoryManager;

        /// <summary>
        /// Behaviour of the box created by StartKittenEvent. Because this manager implements only
        /// ITickable and is not a MonoBehaviour, the box also hosts the end coroutine.
        /// </summary>
        public KittenBoxBehaviour KittenBox;

        /// <summary>
        /// Copied from the box just after its arrive sequence starts, and not refreshed anywhere
        /// else in this class.
        /// </summary>
        public Vector2 KittenBoxTargetLocation;

        /// <summary>
        /// Turned into the TimeSpan stored on the timed event. ShouldEndKittenEvent compares the
        /// current time against start plus this value.
        /// </summary>
        private readonly int KittenEventLength = 30; // seconds

        /// <summary>
        /// Zenject method injection. Every manager field stays null until this runs, so nothing
        /// else in the class works before injection.
        /// </summary>
        [Inject]
        private void Initialise(WorldManager worldManager,
                                TimeManager timeManager,
                                DataManager dataManager,
                                InteractionManager interactionManager,
                                KittenBoxBehaviour.Factory kittenBoxBehaviourFactory,
                                KittenBehaviour.Factory kittenFactory,
                                MinigameManager minigameManager,
                                InventoryManager inventoryManager)
        {
            _worldManager = worldManager;
            _timeManager = timeManager;
            _dataManager = dataManager;
            _interactionManager = interactionManager;
            _kittenBoxBehaviourFactory = kittenBoxBehaviourFactory;
            _kittenBehaviourFactory = kittenFactory;
            _minigameManager = minigameManager;
            _inventoryManager = inventoryManager;
        }

        /// <summary>
        /// Places the box only when its instance reports IsInWorld. Afterwards, if no active kitten
        /// event is registered, it calls EndKittenEvent, which depends on KittenBox already being
        /// set.
        /// </summary>
        public void CreateLoadedKittenBoxInWorld()
        {
            KittenBoxInstance kittenBoxInstance = new KittenBoxInstance();
            if (kittenBoxInstance == null)
            {
                return;
            }

            if (kittenBoxInstance.IsInWorld != true)
            {
                return;
            }

            CreateKittenBoxInWorld(kittenBoxInstance);

            if (IsKittenEventActive() != true)
            {
                EndKittenEvent();
            }
        }

        /// <summary>
        /// Spawns the behaviour through the Zenject factory and moves it to the instance's stored
        /// PositionX and PositionY. It returns the instance it was given, not the behaviour, so
        /// StartKittenEvent reaches the behaviour through the instance's Behaviour property.
        /// </summary>
        public KittenBoxInstance CreateKittenBoxInWorld(KittenBoxInstance kittenBoxInstance)
        {
            var kittenBoxBehaviour = _kittenBoxBehaviourFactory.Create(kittenBoxInstance);
            kittenBoxBehaviour.transform.position = new Vector2(kittenBoxInstance.PositionX, kittenBoxInstance.PositionY);

            return kittenBoxInstance;
        }

        /// <summary>
        /// Spawns one kitten behaviour for each instance in the list and puts each at its stored
        /// position.
        /// </summary>
        public void CreateLoadedKittensInWorld()
        {
            var kittens = new List<KittenInstance>();
            foreach (KittenInstance kittenInstance in kittens)
            {
                var kittenBehaviour = _kittenBehaviourFactory.Create(kittenInstance);
                kittenBehaviour.transform.position = new Vector2(kittenInstance.PositionX, kittenInstance.PositionY);
            }
        }

        #region Start Event
        public void StartKittenEvent()
        {
            // Kitten currency is emptied before anything else, so each event starts its count from
            // nothing.
            _inventoryManager.EmptyKittenCurrency();

            _interactionManager.SuspendAllCatInteractions();

            // Registered before the box exists, so IsKittenEventActive already reports true while
            // the box arrives. A start time T gives an end time of T + 30 s.
            var kittenEventInstance = new TimedEventInstance(TimedEventType.KittenEvent)
            {
                EventStartTime = _timeManager.GetTime(),
                EventDuration = TimeSpan.FromSeconds(KittenEventLength),
                IsEventActive = true
            };

            _worldManager.AddTimedEvent(kittenEventInstance);

            // Only cats above level 0 can supply the kitten data. When there are none, the first
            // entry of the cat database is used instead.
            var kittenCats = _worldManager.GetAllCats().Where(i => i.Level > 0).ToList();

            CatItemData kittenData;

            if (kittenCats.Count == 0)
            {
                kittenData = _dataManager.CatsDB.Items.First();
            }
            else
            {
                kittenData = kittenCats.RandomItem().Data as CatItemData;
            }
            // Every event box holds five kittens and is flagged as in the world from the start.
            KittenBoxInstance kittenBoxRandomCat = new KittenBoxInstance(kittenData)
            {
                NumberOfKittens = 5,
                IsInWorld = true
            };
            // KittenBox is reassigned on every start, replacing the reference to any earlier box.
            KittenBox = CreateKittenBoxInWorld(kittenBoxRandomCat).Behaviour as KittenBoxBehaviour;
            KittenBox.PlayArriveSequence();
            KittenBoxTargetLocation = KittenBox.KittenBoxTargetLocation;

            // Minigames are halted and customers interrupted only after the box is placed. The end
            // coroutine sets StopMinigames back to false.
            _minigameManager.StopMinigames = true;
            GlobalCustomerInterrupt();
        }

        /// <summary>
        /// Plays the box's start sequence, which needs the KittenBox set by StartKittenEvent.
        /// </summary>
        public void BehaviourReady()
        {
            KittenBox.PlayStartKittenEventSequence();
        }
        #endregion

        #region End Event
        /// <summary>
        /// Ends the event in two stages. This call marks the event inactive and ends any kitten
        /// drags; the coroutine does the rest once no kitten is left in the world.
        /// </summary>
        public void EndKittenEvent()
        {
            TimedEventInstance kittenEventInstance = _worldManager.GetTimedEventInstanceForEventType(TimedEventType.KittenEvent);
            // Clearing IsEventActive here makes IsKittenEventActive return false, so Tick stops
            // calling this method while the coroutine waits. The timed event stays registered
            // until the coroutine removes it.
            kittenEventInstance.IsEventActive = false;

            var kittens = GetKittensInWorld();
            
            // Any drag in progress is force-ended before the kittens start being removed.
            foreach (KittenInstance kitten in kittens)
            {
                (kitten.Behaviour as KittenBehaviour).ForceEndDrag();
            }


            // StartCoroutine needs a MonoBehaviour host, so the box runs it. Deactivating or
            // destroying the box's GameObject would stop the coroutine.
            KittenBox.StartCoroutine(WaitToPlayEndKittenEventSequence());
        }

        public IEnumerator WaitToPlayEndKittenEventSequence()
        {
            var allKittens = GetKittensInWorld();

            // Waits frame by frame until no kittens remain before playing the box's exit; each
            // kitten goes back into the box once no customer holds it.
            while (allKittens.Count > 0)
            {
                foreach (KittenInstance kitten in allKittens.Where(i => !i.IsInCustomerInteraction))
                {
                    (kitten.Behaviour as KittenBehaviour).RemoveFromWorld();
                }
                allKittens = GetKittensInWorld();
                yield return 0;
            }

            // Reached only once GetKittensInWorld returns an empty list, so kittens still held by
            // customers delay every step below.
            KittenBox.PlayEndKittenEventSequence();
            KittenBox.ItemInstance.IsInWorld = false;

            // The event is looked up again by type and then removed, after which
            // IsKittenEventActive takes its null branch.
            TimedEventInstance kittenEventInstance = _worldManager.GetTimedEventInstanceForEventType(TimedEventType.KittenEvent);

            _worldManager.RemoveTimedEvent(kittenEventInstance);

            _interactionManager.ResumeAllCatInteractions();

            _minigameManager.StopMinigames = false;
            // Every customer's ArriveTime is set to the current time, so anything measured from it
            // counts from the end of the event.
            ResetCustomerArrivalTimes();
        }

        #endregion

        #region Checks
        /// <summary>
        /// The kittens the box has let out (KittenBehaviour.Factory puts them under KittensRoot),
        /// until each is taken back.
        /// </summary>
        private List<KittenInstance> GetKittensInWorld()
        {
            // FindObjectsOfType scans the scene on every call, and the end coroutine calls this
            // once per frame. Only instances still flagged IsInWorld are kept.
            return UnityEngine.Object.FindObjectsOfType<KittenBehaviour>().Select(i => i.ItemInstance as KittenInstance).Where(i => i.IsInWorld).ToList();
        }

        /// <summary>
        /// Returns false both when no kitten event is registered and when one is registered but
        /// inactive, which is its state during the end coroutine.
        /// </summary>
        public bool IsKittenEventActive()
        {
            TimedEventInstance kittenEventInstance = _worldManager.GetTimedEventInstanceForEventType(TimedEventType.KittenEvent);
            if (kittenEventInstance == null)
            {
                return false;
            }
            return kittenEventInstance.IsEventActive;
        }

        /// <summary>
        /// Unlike IsKittenEventActive, a missing or inactive event counts as due to end. Otherwise
        /// the event is due once the current time reaches start plus duration: a start at T with 30
        /// s is due at T + 30 s or later.
        /// </summary>
        public bool ShouldEndKittenEvent()
        {
            TimedEventInstance kittenEventInstance = _worldManager.GetTimedEventInstanceForEventType(TimedEventType.KittenEvent);
            if (kittenEventInstance == null)
            {
                return true;
            }
            if (!kittenEventInstance.IsEventActive)
            {
                return true;
            }
            var kittenEventEndTime = kittenEventInstance.EventStartTime + kittenEventInstance.EventDuration;
            if (_timeManager.GetTime() >= kittenEventEndTime)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Customers with no current interaction get a full interrupt. Every customer, busy or not,
        /// is flagged ReadyForKittenMode.
        /// </summary>
        public void GlobalCustomerInterrupt()
        {
            var customerInstances = _worldManager.GetAllCustomersInWorld();
            foreach (CustomerInstance instance in customerInstances)
            {
                CustomerAI customerAI = instance.Behaviour.AI as CustomerAI;
                if (customerAI.InteractionInstance == null)
                {
                    customerAI.FullInterrupt();
                }
                customerAI.ReadyForKittenMode = true;
            }
        }

        public void ResetCustomerArrivalTimes()
        {
            var customerInstances = _worldManager.GetAllCustomersInWorld();
            foreach (CustomerInstance instance in customerInstances)
            {
                instance.ArriveTime = _timeManager.GetTime();
            }
        }
#endregion

        #region Event Bar

        public void ShowKittenEventBar()
        {
        }

        public void HideKittenEventBar()
        {
        }

        #endregion

        #region Event Button

        public void ShowKittenEventButton()
        {
        }

        public void HideKittenEventButton()
        {
        }

        #endregion

        /// <summary>
        /// Called by Zenject each frame. Because EndKittenEvent first clears IsEventActive, this
        /// fires once per event even though the wind-down lasts many frames.
        /// </summary>
        public void Tick()
        {
            if (IsKittenEventActive() && ShouldEndKittenEvent())
            {
                EndKittenEvent();
            }
        }
    }
}
