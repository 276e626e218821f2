/*
 * Tracks the player's three active goals plus one AllComplete goal that counts how many of them
 * have been rewarded. Setup and GetNewGoals load saved goals from WorldManager, retire stale or
 * forced ones, and ask GoalCreator to fill empty slots. ManageGoals receives tracked events and
 * routes them to per-event handlers, which raise each matching slot's currentAmount and animate
 * the notification; it then refreshes the hub cards and the to-do alert. GiveReward marks finished
 * goals, and for solo goals, which are shown in the tutorial container, removes the goal and pulls
 * in the next one. The AllComplete goal's reward type follows the current in-game event state
 * through IGEventManager's status event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Goal;
using CatCafe.Hub;
using CatCafe.Instances;
using CatCafe.UI.Goal;
using CatCafe.UIControllers;
using Newtonsoft.Json;
using Runaway.Extensions;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class GoalManager
    {
        /// <summary>
        /// Not one of the slots. GiveReward adds 1 to its currentAmount for every rewarded non-solo
        /// slot goal, and it is rebuilt when the event state no longer allows its reward type.
        /// </summary>
        public GoalInstance AllCompleteGoalInstance;
        /// <summary>
        /// The three goal slots, where a null entry is an empty slot. Most trigger handlers stop at
        /// the first null, so a goal sitting after an empty slot gets no progress from them.
        /// </summary>
        public GoalInstance[] _goalInstances = new GoalInstance[3] { null, null, null};
        private WorldManager _worldManager;
        private GoalCreator _goalCreator;
        private StatisticsManager _statsManager;
        private DataManager _dataManager;
        private TutorialUIController _tutorialController;
        private TutorialUIContainer _tutorialContainer;
        private HubContainer _hubContainer;
        private GoalNotificationContainer _goalNotification;
        private ToDoButton _toDoButton;
        private TimeManager _timeManager;
        private IGEventManager _igEventManager;

        /// <summary>
        /// Reward types an AllComplete goal may carry under each event state; for example, only
        /// "Tokens" is allowed during DoubleTokenEvent. An event state missing from this map makes
        /// the indexers in GetNewAllCompleteGoal and ShouldUpdateAllCompleteReward throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<IGEventState, List<string>> AvailableRewardsForEventStatus = new Dictionary<IGEventState, List<string>>() {
            { IGEventState.NoEvent, new List<string>() { "SC", "FC", "HC" } },
            { IGEventState.DefaultEvent, new List<string>() { "EC" } },
            { IGEventState.DoubleFishEvent, new List<string>() { "SC" } },
            { IGEventState.DoubleTokenEvent, new List<string>() { "Tokens" } }
        };

        #region Initialise

        /// <summary>
        /// Called by Zenject with the dependencies. It also subscribes to event-state changes so
        /// the AllComplete reward can be swapped while the game runs.
        /// </summary>
        [Inject]
        public void Initialise(
            WorldManager worldManager,
            GoalCreator goalCreator,
            StatisticsManager statsManager,
            DataManager dataManager,
            TutorialUIController tutorialController,
            HubContainer hubContainer,
            TutorialUIContainer tutorialContainer,
            GoalNotificationContainer goalNotification,
            ToDoButton toDoButton,
            TimeManager timeManager,
            IGEventManager igEventManager)
        {
            _worldManager = worldManager;
            _goalCreator = goalCreator;
            _statsManager = statsManager;
            _dataManager = dataManager;
            _tutorialController = tutorialController;
            _hubContainer = hubContainer;
            _tutorialContainer = tutorialContainer;
            _goalNotification = goalNotification;
            _toDoButton = toDoButton;
            _timeManager = timeManager;
            _igEventManager = igEventManager;
            _igEventManager.OnEventStatusUpdated += HandleEventStatusUpdated;
        }

        /// <summary>
        /// Runs the one-time goal item registration, then empties the slots and rebuilds them from
        /// saved goals through GetNewGoals.
        /// </summary>
        public void Setup()
        {
            var inventory = _worldManager.GetInventory();
            // On an inventory's first setup, every goal item ID in the database is added to
            // BurntInGoalIDs. Clearing the flag keeps this from running again for that inventory.
            if (inventory.firstTimeGoalSetup)
            {
                var items = _dataManager.GoalItemsDB.Items.ToArray();

                foreach (var item in items)
                {
                    inventory.BurntInGoalIDs.Add(item.ID);
                }

                inventory.firstTimeGoalSetup = false;
            }

            // Clearing the slots makes GetNewGoals reload them from WorldManager instead of
            // keeping goal references from an earlier run.
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                _goalInstances[i] = null;
            }

            GetNewGoals();
        }

        #endregion

        #region Goals

        /// <summary>
        /// Returns true when any saved goal that is neither AllComplete nor solo was created on an
        /// earlier local calendar day; solo goals never trigger the reset. Only the date parts are
        /// compared, so a goal made at 23:59 counts as stale one minute later.
        /// </summary>
        public bool CheckGoalsDailyReset()
        {
            var goals = _worldManager.GetAllGoals().Where((i) => i.Type != GoalType.AllComplete).ToList();
            for (int i = 0; i < goals.Count(); i++)
            {
                if (goals[i].DayCreated.Date < _timeManager.GetLocalisedTime().Date && !goals[i].SoloGoal)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the AllComplete goal from the world and clears the field, which lets
        /// GetNewAllGoalsComplete create a fresh one.
        /// </summary>
        private void RemoveAllCompleteGoal()
        {
            if (AllCompleteGoalInstance != null)
            {
                _worldManager.RemoveGoal(AllCompleteGoalInstance);
                AllCompleteGoalInstance = null;
            }
        }

        /// <summary>
        /// Rebuilds the slots from the saved goals. Each saved goal is either retired (rewarded if
        /// finished, untracked and removed) or kept in the next slot, and any slots still empty get
        /// new goals from GoalCreator. A solo goal, kept or created, is handed to the tutorial
        /// container and ends the method early, so the hub slots are not refilled on that path.
        /// </summary>
        public void GetNewGoals(bool forceNew = false)
        {
            var goals = _worldManager.GetAllGoals().Where((i) => i.Type != GoalType.AllComplete).ToList();
            // The AllComplete goal is loaded from the save, or created by the next call if none
            // exists.
            AllCompleteGoalInstance = _worldManager.GetAllGoals().Where((i) => i.Type == GoalType.AllComplete).FirstOrDefault();
            GetNewAllGoalsComplete();

            List<GoalType> goalTypes = new List<GoalType>();
            // Collects AllComplete plus the type of every kept or created goal, and hands the list
            // to GoalCreator.GetNewGoal.
            goalTypes.Add(GoalType.AllComplete);

            for (int i = 0; i < goals.Count; i++)
            {
                // Saved goals beyond the third are left in the world untouched.
                if (i >= _goalInstances.Length)
                {
                    break;
                }

                // Retires the goal when any saved goal is stale, or when forceNew is set and this
                // slot already holds a goal. CheckGoalsDailyReset re-reads the world on each pass.
                // With saved goals [fresh A, stale B] both are retired, but with [stale A, fresh
                // B] B survives because A is already gone. After Setup the slots are null, so
                // forceNew has no effect there.
                if (CheckGoalsDailyReset() || (forceNew && _goalInstances[i] != null && _goalInstances[i].Type != GoalType.AllComplete))
                {
                    // Retiring any goal also replaces the AllComplete goal with a new one.
                    RemoveAllCompleteGoal();
                    GetNewAllGoalsComplete();
                    _statsManager.RemoveTrackedEventToGoalTracking(goals[i].EventType);
                    // Pays out only if the goal was finished and not yet rewarded; an unfinished
                    // goal is dropped without a reward.
                    GiveReward(goals[i]);
                    _worldManager.RemoveGoal(goals[i]);
                    _goalInstances[i] = null;

                    _toDoButton.FirstTimeClicked = true;
                }
                else
                {
                    // A kept goal is tracked again so StatisticsManager keeps reporting its event
                    // type.
                    _goalInstances[i] = goals[i];
                    goalTypes.Add(_goalInstances[i].Type);
                    _statsManager.AddTrackedEventToGoalTracking(_goalInstances[i].EventType);

                    // A kept solo goal is shown in the tutorial. Returning here leaves later saved
                    // goals and empty slots unprocessed.
                    if (goals[i].SoloGoal)
                    {
                        _tutorialContainer.SetGoalInstance(goals[i]);
                        if (!_tutorialContainer.gameObject.activeSelf)
                        {
                            _tutorialController.ShowMenu();
                        }
                        return;
                    }
                }
            }

            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    // Each new goal's type is added to goalTypes before the next slot is filled.
                    _goalInstances[i] = _goalCreator.GetNewGoal(goalTypes.ToArray());
                    goalTypes.Add(_goalInstances[i].Type);
                    _statsManager.AddTrackedEventToGoalTracking(_goalInstances[i].EventType);

                    if (_goalInstances[i].SoloGoal)
                    {
                        _tutorialContainer.SetGoalInstance(_goalInstances[i]);

                        // If the tutorial panel was hidden, it is opened, and the new solo goal
                        // gets feedback and a GiveReward attempt. That attempt pays only if the
                        // goal already meets its Amount.
                        if (!_tutorialContainer.gameObject.activeSelf)
                        {
                            _tutorialController.ShowMenu();
                            _tutorialContainer.PlayFeedback(_goalInstances[i]);
                            GiveReward(_goalInstances[i]);
                        }
                        return;
                    }
                }
            }

            // Reached only when no solo goal was found in either loop.
            _hubContainer.GoalView.FillAllSlots();
            _hubContainer.GoalView.UpdateCards();
        }

        /// <summary>
        /// Creates an AllComplete goal only when none is held; an existing one is kept as is.
        /// </summary>
        private void GetNewAllGoalsComplete()
        {
            if (AllCompleteGoalInstance == null)
            {
                AllCompleteGoalInstance = GetNewAllCompleteGoal();
            }
        }

        /// <summary>
        /// Does nothing when no AllComplete goal is held.
        /// </summary>
        private void IncrementAllGoalsComplete(int amount)
        {
            if (AllCompleteGoalInstance != null)
            {
                AllCompleteGoalInstance.currentAmount += amount;
            }
        }

        /// <summary>
        /// Entry point for tracked events. It picks the handler for the event, rewards slot 0 at
        /// once if it holds a solo goal, and then refreshes the cards and the to-do alert. An event
        /// with no case only causes the refresh.
        /// </summary>
        public void ManageGoals(TrackedEvent trackedEvent, Dictionary<string, string> data)
        {
            switch (trackedEvent)
            {
                case TrackedEvent.CustomerInteraction:
                    OnAssignGoalTrigger(data);
                    break;
                case TrackedEvent.CatLevelUp:
                    OnCatLeveledUpGoalTrigger(data);
                    break;
                case TrackedEvent.Minigame:
                    OnMinigameGoalTrigger(data);
                    break;
                // All four currency events share the earn handler, which matches data["EarnType"]
                // against each goal's CollectType.
                case TrackedEvent.EarnFurnitureToken:
                    OnEarnGoalTrigger(data);
                    break;
                case TrackedEvent.EarnSC:
                    OnEarnGoalTrigger(data);
                    break;
                case TrackedEvent.EarnHeart:
                    OnEarnGoalTrigger(data);
                    break;
                case TrackedEvent.EarnHC:
                    OnEarnGoalTrigger(data);
                    break;
                case TrackedEvent.TakeSnapshot:
                    OnSnapshotTakenGoalTrigger(data);
                    break;
                case TrackedEvent.BasketOpened:
                    OnBasketOpenedGoalTrigger(data);
                    break;
                case TrackedEvent.BasketEarned:
                    OnBasketEarnedGoalTrigger(data);
                    break;
                case TrackedEvent.BioOpened:
                    OnBiosOpenedGoalTrigger(data);
                    break;
                case TrackedEvent.StartBasket:
                    OnBasketStartedGoalTrigger(data);
                    break;
                case TrackedEvent.TapCollectable:
                    OnTapCollectableGoalTrigger(data);
                    break;
                case TrackedEvent.CheckHeartsPanel:
                    OnCheckHeartsPanelGoalTrigger(data);
                    break;
                case TrackedEvent.PlayerLevelUp:
                    OnPlayerLevelUpGoalTrigger(data);
                    break;
                case TrackedEvent.AcquireFurniture:
                    OnBuyFurnitureGoalTrigger(data);
                    break;
                // Adoption uses the cat level-up handler, which counts both LevelUpCats and
                // AdoptCat goals, so either event advances either goal type.
                case TrackedEvent.AdoptCat:
                    OnCatLeveledUpGoalTrigger(data);
                    break;
                case TrackedEvent.PlaceFurniture:
                    OnPlaceFurnitureGoalTrigger(data);
                    break;
            }

            // Solo goals are paid as soon as they complete; GiveReward does nothing while
            // currentAmount is below Amount.
            if (_goalInstances[0].SoloGoal)
            {
                _tutorialContainer.PlayFeedback(_goalInstances[0]);
                GiveReward(_goalInstances[0]);
            }

            _hubContainer.GoalView.UpdateCards();
            _toDoButton.SetButtonAlertStatus(CheckGoalsReady(), false);
        }

        /// <summary>
        /// Returns true when any filled slot has reached its Amount without being rewarded. The
        /// AllComplete goal is not in the slots and is not checked.
        /// </summary>
        private bool CheckGoalsReady()
        {
            foreach (var goal in _goalInstances)
            {
                if (goal == null)
                    continue;

                if (goal.currentAmount >= goal.Amount && !goal.RewardGiven)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnGoalCollectedHandler()
        {
        }

        /// <summary>
        /// Pays a finished goal once and returns the goal that now stands in its place. A null,
        /// unfinished or already rewarded goal passes through unchanged, and the to-do alert is
        /// refreshed in every case.
        /// </summary>
        public GoalInstance GiveReward(GoalInstance goalInstance)
        {
            GoalInstance result = goalInstance;

            if (goalInstance != null && !goalInstance.RewardGiven && goalInstance.currentAmount >= goalInstance.Amount)
            {
                // The goal is marked first so that the GetNewGoals call below, which may call
                // GiveReward again, cannot pay this goal twice.
                goalInstance.RewardGiven = true;

                // Only regular slot goals count towards AllComplete; the AllComplete goal itself
                // and solo goals do not.
                if (goalInstance.Type != GoalType.AllComplete && !goalInstance.SoloGoal)
                {
                    IncrementAllGoalsComplete(1);
                }

                // A finished solo goal leaves its slot at once and GetNewGoals fills the slot, so
                // the caller receives the replacement goal.
                if (goalInstance.SoloGoal)
                {
                    _tutorialContainer.SetGoalInstance(null);
                    _tutorialContainer.PlayFeedback(goalInstance);
                    _worldManager.RemoveGoal(goalInstance);
                    // RemoveGoal returns 0 when no slot holds this ItemID, in which case slot 0's
                    // goal is returned.
                    var index = RemoveGoal(goalInstance);

                    GetNewGoals();
                    result = _goalInstances[index];

					_hubContainer.GoalView.FillAllSlots();
					_hubContainer.GoalView.UpdateCards();
                }

                _hubContainer.GoalView.OnGoalsUpdatedHandler.Invoke();
                // Sends GoalComplete with the payload built by GetEventInfo.
                _statsManager.SendEvent(TrackedEvent.GoalComplete, GetEventInfo(goalInstance));
            }

            _toDoButton.SetButtonAlertStatus(CheckGoalsReady(), false);

            return result;
        }

        /// <summary>
        /// Builds the analytics payload. It always has "goalId", and for solo goals also
        /// "SpecialEventName"; for example, ID "g1" gives "goalId_g1".
        /// </summary>
        private Dictionary<string, string> GetEventInfo(GoalInstance goalInstance)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            result.Add("goalId", goalInstance.ItemID);

            if (goalInstance.SoloGoal)
            {
                result.Add("SpecialEventName", "goalId_" + goalInstance.ItemID);
            }

            return result;
        }

        /// <summary>
        /// Clears the first slot whose goal has the same ItemID and returns that slot's index. When
        /// no slot matches, it returns 0 without clearing anything.
        /// </summary>
        private int RemoveGoal(GoalInstance goalInstance)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                    continue;

                if (goalInstance.ItemID == _goalInstances[i].ItemID)
                {
                    _goalInstances[i] = null;
                    return i;
                }
            }

            return 0;
        }

        /// <summary>
        /// Advances Assign goals on every customer interaction. AssignCat goals advance only when
        /// data["CatID"] matches, and AssignTrait goals only when data["CatTrait"] equals the
        /// trait's name. A missing key throws KeyNotFoundException, but only once a goal of that
        /// type is reached.
        /// </summary>
        private void OnAssignGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }
                switch (_goalInstances[i].Type)
                {
                    case GoalType.Assign:
                        _goalInstances[i].currentAmount += 1;
                        _goalNotification.SetGoalInstance(_goalInstances[i]);
                        // The two arguments are currentAmount / Amount after and before the step;
                        // a goal of 5 moving from 2 to 3 passes 3 / 5 and 2 / 5. The other
                        // handlers pass the same pair.
                        _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                        break;
                    case GoalType.AssignCat:
                        if (data["CatID"] == _goalInstances[i].CatID)
                        {
                            _goalInstances[i].currentAmount += 1;
                            _goalNotification.SetGoalInstance(_goalInstances[i]);
                            _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                        }
                        break;
                    case GoalType.AssignTrait:
                        if (data["CatTrait"] == _goalInstances[i].Trait.ToString())
                        {
                            _goalInstances[i].currentAmount += 1;
                            _goalNotification.SetGoalInstance(_goalInstances[i]);
                            _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// data["MinigameType"] is read for every filled slot before the type check, so the key
        /// must be present whenever slot 0 holds a goal.
        /// </summary>
        private void OnMinigameGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }
                if (_goalInstances[i].Minigame.ToString() == data["MinigameType"] && _goalInstances[i].Type == GoalType.Minigame)
                {
                    _goalInstances[i].currentAmount += 1;
                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                }
            }
        }

        /// <summary>
        /// Earn goals whose CollectType name equals data["EarnType"] advance by data["Amount"]. A
        /// zero or negative Amount ends the method before any slot is touched, and a non-numeric
        /// one makes int.Parse throw FormatException.
        /// </summary>
        private void OnEarnGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null || int.Parse(data["Amount"]) <= 0)
                {
                    return;
                }

                if (_goalInstances[i].CollectType.ToString() == data["EarnType"] && _goalInstances[i].Type == GoalType.Earn)
                {
                    // A solo earn goal tied to a cat copies that cat's TotalHeartsEarned instead
                    // of adding, so its progress is the cat's running total. If the cat is not
                    // found, the amount stays unchanged.
                    if (_goalInstances[i].SoloGoal && _goalInstances[i].CatID != string.Empty)
                    {
                        CatInstance catInstance = _worldManager.GetCatForItemID(_goalInstances[i].CatID);
                        if (catInstance != null)
                        {
                            _goalInstances[i].currentAmount = catInstance.TotalHeartsEarned;
                        }
                    }
                    else
                    {
                        _goalInstances[i].currentAmount += int.Parse(data["Amount"]);
                    }

                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    // The previous value is taken as currentAmount minus the earned amount, on the
                    // solo copy path as well.
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - int.Parse(data["Amount"])) / _goalInstances[i].Amount);
                }
            }
        }

        /// <summary>
        /// Called for both level-up and adoption events; each LevelUpCats or AdoptCat goal advances
        /// by one.
        /// </summary>
        private void OnCatLeveledUpGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }
                if (_goalInstances[i].Type == GoalType.LevelUpCats || _goalInstances[i].Type == GoalType.AdoptCat)
                {
                    _goalInstances[i].currentAmount++;

                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                }
            }
        }

        /// <summary>
        /// A CheckBio goal counts each customer name once. The name is recorded after the count, so
        /// opening the same bio again adds nothing.
        /// </summary>
        private void OnBiosOpenedGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }
                if (_goalInstances[i].customerBioNamesUsed.Contains(data["CustomerName"]) == false && _goalInstances[i].Type == GoalType.CheckBio)
                {
                    _goalInstances[i].currentAmount++;

                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                    _goalInstances[i].customerBioNamesUsed.Add(data["CustomerName"]);
                }
            }
        }

        /// <summary>
        /// Each OpenBaskets goal advances by one per event; the data is not read.
        /// </summary>
        private void OnBasketOpenedGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }

                if (_goalInstances[i].Type == GoalType.OpenBaskets)
                {
                    _goalInstances[i].currentAmount++;

                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                }
            }
        }

        private void OnBasketEarnedGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }

                if (_goalInstances[i].Type == GoalType.EarnBasket)
                {
                    _goalInstances[i].currentAmount++;

                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                }
            }
        }

        private void OnBasketStartedGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }

                if (_goalInstances[i].Type == GoalType.StartBasket)
                {
                    _goalInstances[i].currentAmount++;

                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                }
            }
        }

        /// <summary>
        /// TapCollectable goals advance only when data["Currency"] equals the goal's CollectType
        /// name.
        /// </summary>
        private void OnTapCollectableGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }

                if (_goalInstances[i].Type == GoalType.TapCollectable && data["Currency"] == _goalInstances[i].CollectType.ToString())
                {
                    _goalInstances[i].currentAmount++;

                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                }
            }
        }

        private void OnCheckHeartsPanelGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }

                if (_goalInstances[i].Type == GoalType.CheckHeartsPanel)
                {
                    _goalInstances[i].currentAmount++;

                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                }
            }
        }

        private void OnPlayerLevelUpGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }

                if (_goalInstances[i].Type == GoalType.LevelUpPlayer)
                {
                    _goalInstances[i].currentAmount++;

                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                }
            }
        }

        private void OnBuyFurnitureGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }

                if (_goalInstances[i].Type == GoalType.BuyFurniture)
                {
                    _goalInstances[i].currentAmount++;

                    _goalNotification.SetGoalInstance(_goalInstances[i]);
                    _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                }
            }
        }

        /// <summary>
        /// A PlaceFurniture goal counts when it has no VarString filter, when the event carries no
        /// usable "VarString", or when the two strings match. A mismatch is the only case that is
        /// skipped.
        /// </summary>
        private void OnPlaceFurnitureGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                if (_goalInstances[i] == null)
                {
                    return;
                }

                if (_goalInstances[i].Type == GoalType.PlaceFurniture)
                {
                    if (_goalInstances[i].VarString == string.Empty ||
                        !data.ContainsKey("VarString") ||
                        data["VarString"] == null ||
                        _goalInstances[i].VarString == data["VarString"])
                    {
                        _goalInstances[i].currentAmount++;

                        _goalNotification.SetGoalInstance(_goalInstances[i]);
                        _goalNotification.TriggerAnimation(_goalInstances[i].currentAmount / _goalInstances[i].Amount, (_goalInstances[i].currentAmount - 1) / _goalInstances[i].Amount);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one skips empty slots with continue, so every Photo goal
        /// is checked.
        /// </summary>
        private void OnSnapshotTakenGoalTrigger(Dictionary<string, string> data)
        {
            for (int i = 0; i < _goalInstances.Length; i++)
            {
                var goal = _goalInstances[i];
                if(goal == null || goal.Type != GoalType.Photo) continue;

                var snapshotGoal = goal.SnapshotObjectiveInstance;
                // A full-cafe event counts only goals whose objective requires a full cafe, and
                // skips content matching.
                if(data.ContainsKey("FULL_CAFE_STATUS"))
                {
                    if(snapshotGoal.RequiresFullCafe)
                    {
                        goal.currentAmount++;
                        _goalNotification.SetGoalInstance(goal);
                        _goalNotification.TriggerAnimation(goal.currentAmount / goal.Amount, (goal.currentAmount - 1) / goal.Amount);
                    }
                    continue;
                }

                // Every value in data is parsed as a JSON SnapshotContentInstance, and invalid
                // JSON makes JsonConvert throw. The list is rebuilt for each Photo goal.
                List<SnapshotContentInstance> snapshotContent = new List<SnapshotContentInstance>();
                List<KeyValuePair<string, string>> list = data.ToList();

                foreach (KeyValuePair<string, string> pair in list)
                {
                    snapshotContent.Add(JsonConvert.DeserializeObject<SnapshotContentInstance>(pair.Value));
                }

                if(snapshotGoal.AttemptContentMatch(snapshotContent))
                {
                    goal.currentAmount++;
                    _goalNotification.SetGoalInstance(goal);
                    _goalNotification.TriggerAnimation(goal.currentAmount / goal.Amount, (goal.currentAmount - 1) / goal.Amount);
                }
            }
        }

		#endregion

		#region AllComplete Goal

		/// <summary>
		/// Raised by IGEventManager; the flag is ignored and the current state is read instead. A
		/// rewarded AllComplete goal is left alone. Otherwise, if its reward type is no longer
		/// allowed, it is replaced and its progress copied over; an "SC" goal at 2 becomes a goal
		/// drawn from the "Tokens" list, still at 2, when a DoubleTokenEvent starts.
		/// </summary>
		private void HandleEventStatusUpdated(bool eventIsActive)
        {
            if (AllCompleteGoalInstance.RewardGiven) { return; }

            if (ShouldUpdateAllCompleteReward())
            {
                var amt = AllCompleteGoalInstance.currentAmount;
                _worldManager.RemoveGoal(AllCompleteGoalInstance);
                AllCompleteGoalInstance = GetNewAllCompleteGoal();
                AllCompleteGoalInstance.currentAmount = amt;
                _hubContainer.GoalView.UpdateCards();
            }
        }

        /// <summary>
        /// Picks a random AllComplete creation item whose whole RewardType is allowed for the
        /// current event state. When none matches, CreateAllCompleteGoal is called with no item.
        /// </summary>
        private GoalInstance GetNewAllCompleteGoal()
        {
            var availableCreationItems = _dataManager.GoalCreationItemsDB.Items.Where(
                i =>
                i.GoalType == GoalType.AllComplete &&
                AvailableRewardsForEventStatus[_igEventManager.GetEventState()].Contains(i.RewardType)
            ).ToList();
            
            // ensure we don't return null from an empty array
            var selectedItem = availableCreationItems.RandomItem();
            if (selectedItem != null)
            {
                return _goalCreator.CreateAllCompleteGoal(selectedItem);
            }

            return _goalCreator.CreateAllCompleteGoal();
        }

        /// <summary>
        /// Compares only the part of RewardType before the first ':', so "SC:…" counts as "SC".
        /// Returns true when that prefix is not allowed in the current state.
        /// </summary>
        private bool ShouldUpdateAllCompleteReward()
        {
            var eventState = _igEventManager.GetEventState();
            var rewardType = AllCompleteGoalInstance.RewardType.Split(':')[0];
            
            if (AvailableRewardsForEventStatus[eventState].Contains(rewardType))
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
