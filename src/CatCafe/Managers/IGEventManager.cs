/*
 * Decides whether a timed in-game event is running and tracks the player's progress through its
 * reward tiers. Status is recalculated at game start, on each level-up, and from Tick when the
 * next known event's start time passes. Tick also ends the active event once its end time is
 * reached. Progress lives in a tracker object owned by the world manager, so the currency and
 * completion properties read and write that shared state. Tier math treats currency as cumulative
 * across repeated cycles of the tier targets. Listeners learn of changes through four delegate
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Interfaces;
using CatCafe.UI.InGameEvent;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
	public class IGEventManager : ITickable, IGameStartable
	{
		public delegate void EventFinishedHandler(IGEventData ActiveIGEvent);
		public delegate void NewEventStartedHandler(IGEventData ActiveIGEvent);
		public delegate void EventCurrencyModifiedHandler();
		public delegate void EventStatusUpdatedHandler(bool isEventCurrentlyActive);
		
		/// <summary>
		/// Set only by CalculateEventStatus, InitializeNewEvent and CleanupEvent. Most queries
		/// below return neutral values when it is false.
		/// </summary>
		public bool EventIsActive;
		public IGEventData ActiveIGEvent;
		/// <summary>
		/// Earliest-starting event that has not yet ended. This can be the event already running.
		/// Tick polls it while no event is active.
		/// </summary>
		public IGEventData NextIGEvent;
		private TimeManager _timeManager;
		private DataManager _dataManager;
		private WorldManager _worldManager;
		private ModalDialogueManager _modalDialogueManager;
		private AudioManager _audioManager;
		private LocalizationManager _localizationManager;
		private MenuManager _menuManager;
		private IGEventController _igEventController;
		/// <summary>
		/// Persisted per-player event state from the world manager. InitializeNewEvent swaps it for
		/// a freshly reset instance.
		/// </summary>
		private IGEventTrackerInstance _eventTracker;
		/// <summary>
		/// Last valid index of the active event's TierRewards. SumOfTargets and
		/// GetCurrentRewardTier index TierTargets up to this value, so TierTargets needs at least
		/// that many entries.
		/// </summary>
		public int MaximumTier;
		public int CurrentEventCurrencyQuantity
		{
			get { return _eventTracker.CurrentEventCurrencyQuantity; }
			private set { _eventTracker.CurrentEventCurrencyQuantity = value; }
		}
		public const float MIN_PLAYER_LEVEL_FOR_EVENTS = 5f;
		private bool _waitingToInformEventCompleted;
		public int NumCompletions
		{
			get { return _eventTracker.NumCompletions; }
			set { _eventTracker.NumCompletions = value; }
		}
		public int TargetEventCurrencyQuantity;
		/// <summary>
		/// Plain delegate fields rather than events. Assigning with = instead of += would drop the
		/// empty default handler added in Initialize.
		/// </summary>
		public NewEventStartedHandler OnNewEventStarted;
		public EventFinishedHandler OnEventFinished;
		public EventCurrencyModifiedHandler OnEventCurrencyModified;
		public EventStatusUpdatedHandler OnEventStatusUpdated;
		
		[Inject]
		private void Initialize(TimeManager timeManager, StartableManager startableManager, DataManager dataManager, WorldManager worldManager, InventoryManager inventoryManager, ModalDialogueManager modalDialogueManager, AudioManager audioManager, LocalizationManager localizationManager, MenuManager menuManager, IGEventController igEventController)
		{
			this._timeManager = timeManager;
			this._dataManager = dataManager;
			this._worldManager = worldManager;
			this._modalDialogueManager = modalDialogueManager;
			this._audioManager = audioManager;
			startableManager.RegisterForStartup(this);
			// Any persisted event ID and currency are loaded here, before GameStarted runs
			// CalculateEventStatus.
			_eventTracker = worldManager.GetIGEventStatus();
			_localizationManager = localizationManager;
			_menuManager = menuManager;
			_igEventController = igEventController;
			
			inventoryManager.OnPlayerLevelUp += HandlePlayerLeveledUp;
			
			//Initialize the handlers with empty ones to avoid null reference everywhere
			OnNewEventStarted += HandleNewEventStartedEmpty;
			OnEventFinished += HandleEventFinishedEmpty;
			OnEventCurrencyModified += HandleEventCurrencyModifiedEmpty;
			OnEventStatusUpdated += HandleEventStatusUpdatedEmpty;
			
			menuManager.AllMenusClosed += HandleAllMenusClosed;
		}

		public void HandleNewEventStartedEmpty(IGEventData IGEvent){}
		public void HandleEventFinishedEmpty(IGEventData IGEvent){}
		public void HandleEventCurrencyModifiedEmpty(){}
		public void HandleEventStatusUpdatedEmpty(bool isEventCurrentlyActive){}

		public void GameStarted()
		{
			CalculateEventStatus();
		}

		public void HandlePlayerLeveledUp(float playerLevel)
		{
			CalculateEventStatus();
		}

		/// <summary>
		/// Clears EventIsActive, then works through three steps: keep a still-valid stored event,
		/// clean up an expired one, then scan the database for one whose window contains the
		/// current time. Below the level threshold it reports inactive and returns without touching
		/// ActiveIGEvent or NextIGEvent. Every path ends by raising OnEventStatusUpdated.
		/// </summary>
		private void CalculateEventStatus()
		{
			EventIsActive = false;
			if (_worldManager.GetInventory().Level < MIN_PLAYER_LEVEL_FOR_EVENTS)
			{
				OnEventStatusUpdated(EventIsActive);
				return;
			}
			// Check if there is an event currently active, if there is check its config
			ActiveIGEvent = _dataManager.InGameEventDB.ContainsID(_eventTracker.CurrentEventID) ? _dataManager.InGameEventDB.GetByID(_eventTracker.CurrentEventID) : null;
			
			// Runs before the active-event branches so NextIGEvent is refreshed on every path past
			// the level check.
			DetermineNextEvent();
			
			if (ActiveIGEvent != null)
			{
				// The stored event is still in its window, so the existing tracker is kept and the
				// player's progress carries over.
				if (EventShouldBeActive(ActiveIGEvent))
				{
					Debug.LogFormat("Detecting active event: {0}", _eventTracker.CurrentEventID);
					EventIsActive = true;
					MaximumTier = ActiveIGEvent.TierRewards.Count - 1;
					TargetEventCurrencyQuantity = ActiveIGEvent.TargetEventCurrencyQuantity;
					OnEventStatusUpdated(EventIsActive);
					return;
				}
				CleanupEvent();
			}

			// If no event is currently running based on local data, check the database for one that should be running
			var igEvents = _dataManager.InGameEventDB.Items as List<IGEventData>;
			// Each event whose window contains the current time is initialised in database order.
			// If windows overlap, later ones replace earlier ones as the active event.
			foreach (var igEvent in igEvents)
			{
				DateTime timeNow = _timeManager.GetTime();
				if (igEvent.EventStartTime <= timeNow &&
				    igEvent.GetEventEndTime() > timeNow)
				{
					// Setup the current event tracker for the local player.
					InitializeNewEvent(igEvent);
				}
			}
			OnEventStatusUpdated(EventIsActive);
		}

		private void DetermineNextEvent()
		{
			var igEvents = _dataManager.InGameEventDB.Items as List<IGEventData>;
			DateTime timeNow = _timeManager.GetTime();
			// The filter is on end time, not start time, so an event that is already running still
			// counts as upcoming.
			List<IGEventData> futureEvents = igEvents.Where(i => i.GetEventEndTime() > timeNow).ToList();
			// Gives null when nothing qualifies. Min is evaluated only inside the predicate, so it
			// never runs on an empty list.
			IGEventData nextEvent = futureEvents.FirstOrDefault(i => i.EventStartTime == futureEvents.Min(j => j.EventStartTime));
			
			NextIGEvent = nextEvent;
		}

		/// <summary>
		/// OnEventFinished receives ActiveIGEvent before it is nulled. Clearing the tracker ID
		/// stops CalculateEventStatus from restoring this event. Only RegularEvent shows an end
		/// dialogue.
		/// </summary>
		private void CleanupEvent()
		{
			Debug.Log("Cleaning up event.");
			EventIsActive = false;
			OnEventFinished(ActiveIGEvent);
			
			switch (ActiveIGEvent.EventType)
			{
				case IGEventType.RegularEvent:
					_modalDialogueManager.CreateNotificationDialogue
					(_localizationManager.GetString("EVENT_DIALOG_END_TITLE"), _localizationManager.GetString("EVENT_DIALOG_END_DESC"));
					break;
				case IGEventType.DoubleCurrencyEvent:
				case IGEventType.DoubleTokensEvent:
				case IGEventType.DoubleFishEvent:
					break;
				default:
					break;
			}
			ActiveIGEvent = null;
			_eventTracker.CurrentEventID = string.Empty;
		}

		/// <summary>
		/// OnNewEventStarted fires before ActiveIGEvent is assigned, so handlers should read the
		/// argument rather than the manager's field. ResetIGEventStatus must precede the tracker
		/// writes, and ActiveIGEvent must be set before DoesPlayerAlreadyOwnReward reads it.
		/// </summary>
		private void InitializeNewEvent(IGEventData eventData)
		{
			Debug.LogFormat("INITIALIZING EVENT: {0}", eventData.ID);
			EventIsActive = true;
			OnNewEventStarted(eventData);
			ActiveIGEvent = eventData;
			MaximumTier = eventData.TierRewards.Count - 1;
			_eventTracker = _worldManager.ResetIGEventStatus();
			_eventTracker.CurrentEventID = ActiveIGEvent.ID;
			// Checks the reward at tier index 5 of the new event's TierRewards.
			_eventTracker.PlayerAlreadyOwnedUniqueMaxTierReward = DoesPlayerAlreadyOwnReward(5);
			TargetEventCurrencyQuantity = eventData.TargetEventCurrencyQuantity;
		}

		public void AddEventCurrency(int amount)
		{
			CurrentEventCurrencyQuantity += amount;
			OnEventCurrencyModified();
		}

		/// <summary>
		/// Once every tier has a claimed index, claims are cleared and one completion is counted,
		/// starting a new cycle. The win dialogue appears at once if no menus are open or the event
		/// UI is showing. Otherwise it waits for the AllMenusClosed callback.
		/// </summary>
		public void HandlePlayerClaimedReward()
		{
			if (!EventIsActive)
				return;
			if (_eventTracker.RewardsClaimedIndices.Count == ActiveIGEvent.TierRewards.Count)
			{
				_eventTracker.RewardsClaimedIndices.Clear();
				NumCompletions++;
				_waitingToInformEventCompleted = true;
				//See if any menus are open, if not just inform right away
				if (_menuManager.allMenusClosed || _igEventController.IsShowing )
				{
					HandleAllMenusClosed();
				}
			}
		}
		/// <summary>
		/// Scans from the highest tier down, so it returns the highest reachable tier that has not
		/// been claimed, or -1 if there is none.
		/// </summary>
		public int IsAnyRewardAvailable()
		{
			for (var i = ActiveIGEvent.TierTargets.Count()-1; i >-1 ;i--)
			{
				if (CanPlayerReceiveReward(i) && !HasPlayerUnlockedReward(i))
					return i;
			}

			return -1;
		}
		public bool CanPlayerReceiveReward(int rewardIndex)
		{
			return (CurrentEventCurrencyQuantity >= SumOfTargets(rewardIndex,NumCompletions));
		}
		/// <summary>
		/// Sums current tier targets and all targets on previous cycles
		/// </summary>
		public int SumOfTargets(int tier, int cycles)
		{
			int sum = 0;
			if(cycles > 0)
			{
				sum += SumOfTargets(MaximumTier, cycles - 1);
			}
			for (int i = 0; i <= tier; i++)
			{
				sum += ActiveIGEvent.TierTargets[i];
			}
			return sum;
		}

		public int GetCurrentEventCurrencyRelatedToCurrentTier()
		{
			// Currency earned beyond the tiers before the current one. Example with targets
			// [10,20,30], no completions and 35 currency: tier 2, so 35 - (10+20) = 5.
			return CurrentEventCurrencyQuantity - SumOfTargets(GetCurrentRewardTier()-1, NumCompletions);
		}
		/// <summary>
		/// Subtracts tier targets from the currency until the remainder would go negative, wrapping
		/// to tier 0 for each completed cycle. Example with targets [10,20,30] and 35 currency: 25
		/// → 5 → -25, which stops at tier 2. With 70 currency the remainder after tier 2 is 10, and
		/// with no completions left it returns MaximumTier.
		/// </summary>
		public int GetCurrentRewardTier()
		{
			var tierIndex = 0;
			var step = CurrentEventCurrencyQuantity;
			var cycleCount = 0;
			while (step >= 0)
			{
				if (tierIndex > MaximumTier)
				{
					if (cycleCount >= NumCompletions)
					{
						//Player reached all cycles
						return MaximumTier;
					}
					tierIndex = 0;
					cycleCount++;
				}
				step -= ActiveIGEvent.TierTargets[tierIndex];
				if (step >= 0)
					tierIndex ++;
			}
			return tierIndex > MaximumTier ? MaximumTier : tierIndex;
		}

		public int GetMinimumEventCurrencyGainForSC(float amountOfSC)
		{
			// Reduces the SC amount by the event's earn-rate modifier and truncates toward zero.
			// For example, 100 SC with a modifier of 0.2 gives (int)(100 - 20) = 80.
			var modifierAmount = amountOfSC * -ActiveIGEvent.EventCurrencyEarnRateModifier;
			var finalAmount = (int) (amountOfSC + modifierAmount);
			return finalAmount;
		}
		
		public int GetNextRewardTier()
		{
			var current = GetCurrentRewardTier();
			var max = ActiveIGEvent.TierRewards.Count() - 1;
			return current >= max ? max : current + 1;
		}

		public int GetCurrencyRequiredForRewardTier(int tierIndex)
		{
			return ActiveIGEvent.TierTargets[tierIndex];
		}
		/// <summary>
		/// Fraction of the current tier's target already earned. With the example above, 5 / 30 ≈
		/// 0.17.
		/// </summary>
		public float GetCurrentTierProgress()
		{
			var currentTier = GetCurrentRewardTier();
			var tierTarget = ActiveIGEvent.TierTargets[currentTier];
			var currentEventCurrencyRelatedToCurrentTier = GetCurrentEventCurrencyRelatedToCurrentTier();
			var tierProgress = (float) currentEventCurrencyRelatedToCurrentTier / tierTarget;
			return tierProgress;
		}
		public bool HasPlayerUnlockedReward(int rewardIndex)
		{
			return _eventTracker.RewardsClaimedIndices.Contains(rewardIndex);
		}

		public void MarkRewardUnlocked(int rewardIndex)
		{
			_eventTracker.RewardsClaimedIndices.Add(rewardIndex);
		}

		public bool DoesPlayerAlreadyOwnReward(int tier)
		{
			var rewardString = ActiveIGEvent.TierRewards[tier];
			if (rewardString == null)
				return false;
			// The prefix before the first underscore is the reward type. Only "CAT" rewards are
			// checked for ownership, and every other type reports not owned.
			var rewardType = rewardString.Split('_')[0];
			switch (rewardType)
			{
				case "CAT":
					return _worldManager.HasPlayerUnlockedCat(rewardString);
			}

			return false;
		}

		public bool PlayerAlreadyOwnedT6Reward()
		{
			return _eventTracker.PlayerAlreadyOwnedUniqueMaxTierReward;
		}

		/// <summary>
		/// From the second cycle on (NumCompletions &gt; 0), both "FURN" and "CAT" rewards become
		/// ReplacementReward. In the first cycle only "CAT" is swapped, to
		/// SecondaryReplacementReward, and only when the tracker flag set at event start is true.
		/// </summary>
		public string DetermineProperRewardString(string candidateRewardString)
		{
			var splitted = candidateRewardString.Split('_');
			var rewardType = splitted[0];
			var replacementString = ActiveIGEvent.ReplacementReward;
			var secondaryReplacementString = ActiveIGEvent.SecondaryReplacementReward;
			var isInSecondLoop = NumCompletions > 0;
			switch (rewardType)
			{
				case "FURN":
					return isInSecondLoop ? replacementString : candidateRewardString;
				case "CAT":
					if (isInSecondLoop)
					{
						return replacementString;
					}

					return PlayerAlreadyOwnedT6Reward() ? secondaryReplacementString : candidateRewardString;
				default:
					return candidateRewardString;
			}
		}
		
		/// <summary>
		/// Same substitution as DetermineProperRewardString for "CAT", but without regard to cycle,
		/// so the first-cycle choice is shown.
		/// </summary>
		public string GetHighlightedReward(string candidateRewardString)
		{
			var splitted = candidateRewardString.Split('_');
			var rewardType = splitted[0];
			var secondaryReplacementString = ActiveIGEvent.SecondaryReplacementReward;
			switch (rewardType)
			{
				case "FURN":
					return candidateRewardString;
				case "CAT":
					return PlayerAlreadyOwnedT6Reward() ? secondaryReplacementString : candidateRewardString;
				default:
					return candidateRewardString;
			}
		}


		public TimeSpan GetTimeLeftForCurrentEvent()
		{
			if (!EventIsActive)
				return TimeSpan.Zero;

			// Turns negative once the end time has passed. Tick treats any value at or below zero
			// as expired.
			return ActiveIGEvent.GetEventEndTime() - _timeManager.GetTime();

		}

		public TimeSpan GetTimeUntilEvent(IGEventData igEvent)
		{
			return igEvent.EventStartTime - _timeManager.GetTime();
		}

		public bool EventShouldBeActive(IGEventData eventData)
		{
			var now = _timeManager.GetTime();
			// The start time is inclusive and the end time exclusive, matching the window test in
			// CalculateEventStatus.
			return now >=  eventData.EventStartTime && now < eventData.GetEventEndTime();
		}

		public long GetModifierForCurrency(CatCafe.Enums.Currency currencyType)
		{
			// Returns 2 when the active event doubles this currency, and 1 otherwise.
			// DoubleCurrencyEvent doubles both Tokens and SC.
			long value = 1;
			if (EventIsActive)
			{
				switch (currencyType)
				{
					case CatCafe.Enums.Currency.Tokens:
						if (ActiveIGEvent.EventType == IGEventType.DoubleCurrencyEvent || ActiveIGEvent.EventType == IGEventType.DoubleTokensEvent)
						{
							value = 2;
						}

						break;
					case CatCafe.Enums.Currency.SC:
						if (ActiveIGEvent.EventType == IGEventType.DoubleCurrencyEvent || ActiveIGEvent.EventType == IGEventType.DoubleFishEvent)
						{
							value = 2;
						}

						break;
				}
			}

			return value;
		}

		public IGEventState GetEventState()
		{
			if (EventIsActive)
			{
				// DoubleCurrencyEvent and any type not listed here fall through to NoEvent.
				switch (ActiveIGEvent.EventType)
				{
					case IGEventType.RegularEvent:
						return IGEventState.DefaultEvent;
					case IGEventType.DoubleTokensEvent:
						return IGEventState.DoubleTokenEvent;
					case IGEventType.DoubleFishEvent:
						return IGEventState.DoubleFishEvent;
				}
			}

			return IGEventState.NoEvent;
		}

		public void HandleAllMenusClosed()
		{
			// The flag, set in HandlePlayerClaimedReward, makes the win dialogue and sound play
			// only once per completion, whichever path triggers it.
			if (_waitingToInformEventCompleted)
			{
				_waitingToInformEventCompleted = false;
				_modalDialogueManager.CreateNotificationDialogue
					(_localizationManager.GetString("EVENT_DIALOG_WIN_TITLE"), _localizationManager.GetString("EVENT_DIALOG_WIN_DESC"));
				_audioManager.PlaySFX(AudioEvent.UpgradeCat);
			}
		}

		public void Tick()
		{
			// Expiry is checked only while active and at or above the level threshold. Otherwise
			// Tick waits for NextIGEvent's start and then recalculates, which also refreshes
			// NextIGEvent.
			if (EventIsActive && _worldManager.GetInventory().Level >= MIN_PLAYER_LEVEL_FOR_EVENTS)
			{
				if (GetTimeLeftForCurrentEvent() <= TimeSpan.Zero)
				{
					CleanupEvent();
				}
			}
			else
			{
				if (NextIGEvent != null)
				{
					// Check whether the next event's start time has passed.
					var now = _timeManager.GetTime();
					if (now >= NextIGEvent.EventStartTime)
					{
						CalculateEventStatus();
					}	
				}
			}
		}

	}
}
