/*
 * Schedules timed minigames. Each enabled type has a countdown, and a type is queued as pending
 * when its countdown drops below zero. A pending type starts once nothing is waiting or active
 * and, except for OpenCompartments, a candidate is registered. AttemptToStartMinigame resets the
 * timer, sets the waiting flag and, after a short per-type delay, hands a random registered cat or
 * customer to its AI. For OpenCompartments it creates an initiator instead.
 * InitializeMinigameStates must fill the timer and pool dictionaries before any registration.
 * CreateMinigame marks a minigame active and blocks input until DestroyMinigame clears the flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatCafe.AI;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Minigames;
using CatCafe.UIControllers;
using Runaway.Extensions;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
	public class MinigameManager : ITickable
	{
		private TimeManager _timeManager;

		private InputBlockerManager _inputBlockerManager;

		private MinigameController _minigameController;

		private DataManager _dataManager;

		private InventoryManager _inventoryManager;

		private CoroutineRunner _coroutineRunner;

		private MinigameInitiatorManager _minigameInitiatorManager;

		private WorldManager _worldManager;

		/// <summary>
		/// Copied from the settings database at initialisation; Tick reads the Enabled and
		/// PlayerMeetsLevelRequirement flags on these shared objects.
		/// </summary>
		private List<MinigameSettings> _minigameSettings = new List<MinigameSettings>();

		/// <summary>
		/// Time left per type before it becomes pending; a negative value means the type is due.
		/// </summary>
		private Dictionary<MinigameType, TimeSpan> _minigameTimers = new Dictionary<MinigameType, TimeSpan>();

		private Dictionary<MinigameType, List<ItemInstance>> _minigameAvailableInstances = new Dictionary<MinigameType, List<ItemInstance>>();

		/// <summary>
		/// Types whose timer has expired but that have not started; Contains checks keep each type
		/// in the list at most once.
		/// </summary>
		private List<MinigameType> _pendingMinigames = new List<MinigameType>();

		public bool StopMinigames;

		private float minResetCooldown = 30f;

		private float strictMinigameLevelReq = 2.5f;

		public bool IsMinigameWaitingToStart { get; private set; }

		public bool IsMinigameActive { get; private set; }

		[Inject]
		public void Initialise(TimeManager timeManager, InputBlockerManager inputBlockerManager, MinigameController minigameController, DataManager dataManager, InventoryManager inventoryManager, GamePauseManager gamePauseManager, CoroutineRunner coroutineRunner, MinigameInitiatorManager minigameInitiatorManager, WorldManager worldManager)
		{
			_timeManager = timeManager;
			_inputBlockerManager = inputBlockerManager;
			_minigameController = minigameController;
			_dataManager = dataManager;
			_inventoryManager = inventoryManager;
			_coroutineRunner = coroutineRunner;
			_minigameInitiatorManager = minigameInitiatorManager;
			_worldManager = worldManager;
			_inventoryManager.OnCurrencyModified += HandleCurrencyModified;
		}

		public void SetMinigameWaitingToStart(bool isWaiting)
		{
			IsMinigameWaitingToStart = isWaiting;
		}

		/// <summary>
		/// Uses Dictionary.Add, so it must run once and the database must list each type only once,
		/// or Add throws on the duplicate key. Other types start at cadence minus a random cut: a
		/// 120 s cadence gives a first timer between 30 and 120 s.
		/// </summary>
		public void InitializeMinigameStates()
		{
			_minigameSettings = _dataManager.MinigameSettingsDB.Items.ToList();
			foreach (MinigameSettings minigameSetting in _minigameSettings)
			{
				UnityEngine.Debug.Log(minigameSetting.Type + "is trying to be added");
				TimeSpan timeSpan = GetRandomReduceTime(minigameSetting.Cadence);
				if (minigameSetting.Type == MinigameType.OpenCompartments)
				{
					// OpenCompartments counts from the last video play instead: played 100 s ago
					// with a 600 s cadence gives -100 + 600 = 500 s. The int cast drops fractional
					// seconds.
					TimeSpan lastPlayFromNow = _worldManager.GetLastVideoMinigamePlayTime().Subtract(_timeManager.GetTime());
					int lastPlayFromNowSeconds = (int)lastPlayFromNow.TotalSeconds;
					TimeSpan timer = TimeSpan.FromSeconds(lastPlayFromNowSeconds) + TimeSpan.FromSeconds(_dataManager.MinigameSettingsDB.Items.FirstOrDefault((MinigameSettings i) => i.Type == MinigameType.OpenCompartments).Cadence);
					_minigameTimers.Add(minigameSetting.Type, timer);
				}
				else
				{
					_minigameTimers.Add(minigameSetting.Type, TimeSpan.FromSeconds(minigameSetting.Cadence) - timeSpan);
				}
				_minigameAvailableInstances.Add(minigameSetting.Type, new List<ItemInstance>());
			}
		}

		/// <summary>
		/// Same rule as InitializeMinigameStates, but it overwrites entries by key, so it can run
		/// repeatedly. The random value set for OpenCompartments is replaced by the last-play
		/// timer.
		/// </summary>
		public void ResetMinigameTimers()
		{
			foreach (MinigameSettings minigameSetting in _minigameSettings)
			{
				TimeSpan timeSpan = GetRandomReduceTime(minigameSetting.Cadence);
				_minigameTimers[minigameSetting.Type] = TimeSpan.FromSeconds(minigameSetting.Cadence) - timeSpan;
				if (minigameSetting.Type == MinigameType.OpenCompartments)
				{
					TimeSpan lastPlayFromNow = _worldManager.GetLastVideoMinigamePlayTime().Subtract(_timeManager.GetTime());
					int lastPlayFromNowSeconds = (int)lastPlayFromNow.TotalSeconds;
					TimeSpan timer = TimeSpan.FromSeconds(lastPlayFromNowSeconds) + TimeSpan.FromSeconds(_dataManager.MinigameSettingsDB.Items.FirstOrDefault((MinigameSettings i) => i.Type == MinigameType.OpenCompartments).Cadence);
					_minigameTimers[minigameSetting.Type] = timer;
				}
			}
		}

		/// <summary>
		/// Returns a random amount between 0 and cadence minus 30 seconds. Cadences under 30 s
		/// clamp to zero, so their timer starts at the full cadence.
		/// </summary>
		private TimeSpan GetRandomReduceTime(float minigameCadence)
		{
			float maxReduceSeconds = minigameCadence - minResetCooldown;
			if (maxReduceSeconds < 0f)
			{
				maxReduceSeconds = 0f;
			}
			return TimeSpan.FromSeconds(UnityEngine.Random.Range(0f, maxReduceSeconds));
		}

		/// <summary>
		/// Shared by all three CreateMinigame overloads. Setting the active flag pauses Tick's
		/// countdowns and makes CheckIfMinigameCanBePlayed fail.
		/// </summary>
		private void ActivateMinigame()
		{
			IsMinigameActive = true;
			_inputBlockerManager.CreateBlockingLayer(BlockerLayer.HUDandWorld, blocksInput: true);
		}

		public void CreateMinigame(CustomerInstance customerInstance, MinigameType type)
		{
			ActivateMinigame();
			_minigameController.ShowMenu(customerInstance, type);
		}

		public void CreateMinigame(CatInstance catInstance, MinigameType type)
		{
			ActivateMinigame();
			_minigameController.ShowMenu(catInstance, type);
		}

		public void CreateMinigame(MinigameInitiatorInstance initiatorInstance)
		{
			ActivateMinigame();
			_minigameController.ShowMenu(initiatorInstance);
		}

		/// <summary>
		/// Clears both the active and waiting flags so Tick resumes counting. giveReward chooses
		/// between the controller's reward-and-kill path and its plain kill path.
		/// </summary>
		public void DestroyMinigame(bool giveReward = true)
		{
			IsMinigameActive = false;
			SetMinigameWaitingToStart(isWaiting: false);
			if (giveReward)
			{
				_minigameController.GiveRewardAndKill();
			}
			else
			{
				_minigameController.KillNoReward();
			}
		}

		/// <summary>
		/// Setting the waiting flag first makes later pending types fail this same check in this
		/// tick. The timer goes back to the full cadence, with no random cut, before the delay
		/// starts, so a start that later finds no candidate still waits a whole cadence.
		/// </summary>
		private void AttemptToStartMinigame(MinigameType minigameType)
		{
			if (CheckIfMinigameCanBePlayed(minigameType))
			{
				SetMinigameWaitingToStart(isWaiting: true);
				_minigameTimers[minigameType] = GetCadenceForMinigameType(minigameType);
				_pendingMinigames.Remove(minigameType);
				TimeSpan delay = GetDelayForMinigameType(minigameType);
				_coroutineRunner.StartCoroutine(StartMinigameWithDelay(minigameType, delay));
			}
		}

		/// <summary>
		/// Picks a random registered candidate for the type and tells that cat's or customer's AI
		/// to wait for the minigame. OpenCompartments needs no candidate and creates an initiator
		/// instead.
		/// </summary>
		public void StartMinigame(MinigameType minigameType)
		{
			SetMinigameWaitingToStart(isWaiting: true);
			UnityEngine.Debug.Log(minigameType + "is trying to start");
			switch (minigameType)
			{
			case MinigameType.Brush:
			case MinigameType.CleanPawPrints:
			case MinigameType.GiveCatTreat:
				StartMinigame(_minigameAvailableInstances[minigameType].RandomItem() as CatInstance, minigameType);
				break;
			case MinigameType.OpenCompartments:
				StartOpenCompartmentsMinigame();
				break;
			case MinigameType.Coffee:
			case MinigameType.MakeSalad:
			case MinigameType.MakeSundae:
			case MinigameType.MakeSmoothie:
			case MinigameType.MakeWaffles:
				StartMinigame(_minigameAvailableInstances[minigameType].RandomItem() as CustomerInstance, minigameType);
				break;
			}
		}

		public void StartOpenCompartmentsMinigame()
		{
			UnityEngine.Debug.Log("TryToMakeCompartmentMinigame");
			_minigameInitiatorManager.CreateMinigameInitiator(null);
		}

		public void StartMinigame(CatInstance cat)
		{
			(cat.Behaviour.AI as CatAI).StartWaitingForMinigame();
		}

		public void StartMinigame(CustomerInstance customer)
		{
			(customer.Behaviour.AI as CustomerAI).StartWaitingForMinigame();
		}

		public void StartMinigame(CatInstance cat, MinigameType minigameType)
		{
			(cat.Behaviour.AI as CatAI).StartWaitingForMinigame(minigameType);
		}

		public void StartMinigame(CustomerInstance customer, MinigameType minigameType)
		{
			(customer.Behaviour.AI as CustomerAI).StartWaitingForMinigame(minigameType);
		}

		/// <summary>
		/// Polls TimeManager once per frame, so the delay follows the game clock rather than Unity
		/// time. Candidates may deregister during the wait, so the pool is checked again; if it is
		/// empty, the waiting flag is cleared and Tick can count again.
		/// </summary>
		public IEnumerator StartMinigameWithDelay(MinigameType minigameType, TimeSpan delay)
		{
			DateTime targetTime = _timeManager.GetTime() + delay;
			while (_timeManager.GetTime() < targetTime)
			{
				yield return 0;
			}
			if (_minigameAvailableInstances[minigameType].Count > 0 || minigameType == MinigameType.OpenCompartments)
			{
				StartMinigame(minigameType);
			}
			else
			{
				SetMinigameWaitingToStart(isWaiting: false);
			}
		}

		public void CheckIfPlayerEligibleForMinigames()
		{
			float playerLevel = _inventoryManager.GetPlayerLevel();
			StopMinigames = playerLevel < strictMinigameLevelReq;
			foreach (MinigameSettings minigameSetting in _minigameSettings)
			{
				// The result is cached on the shared settings objects; it is recalculated only
				// here, at load and on XP changes.
				minigameSetting.PlayerMeetsLevelRequirement = playerLevel >= (float)minigameSetting.MinPlayerLevel;
			}
		}

		/// <summary>
		/// Ignores an instance already in the pool. A type missing from the settings throws
		/// KeyNotFoundException.
		/// </summary>
		public void RegisterForMinigame(MinigameType minigameType, ItemInstance instance)
		{
			if (!_minigameAvailableInstances[minigameType].Contains(instance))
			{
				_minigameAvailableInstances[minigameType].Add(instance);
			}
		}

		public void DeregisterForAllMinigames(ItemInstance itemInstance)
		{
			foreach (KeyValuePair<MinigameType, List<ItemInstance>> item in _minigameAvailableInstances)
			{
				if (item.Value.Contains(itemInstance))
				{
					item.Value.Remove(itemInstance);
				}
			}
		}

		public void DeregisterForMinigame(MinigameType minigameType, ItemInstance instance)
		{
			_minigameAvailableInstances[minigameType].Remove(instance);
		}

		/// <summary>
		/// OpenCompartments always counts as having a candidate, because it creates its own
		/// initiator.
		/// </summary>
		public bool CheckIfMinigameCanBePlayed(MinigameType minigameType)
		{
			bool noMinigameActive = !IsMinigameActive;
			bool noneWaitingToStart = !IsMinigameWaitingToStart;
			bool hasCandidate = _minigameAvailableInstances[minigameType].Count > 0;
			if (minigameType == MinigameType.OpenCompartments)
			{
				hasCandidate = true;
			}
			return noMinigameActive && noneWaitingToStart && hasCandidate;
		}

		private TimeSpan GetCadenceForMinigameType(MinigameType minigameType)
		{
			return TimeSpan.FromSeconds(_minigameSettings.Where((MinigameSettings i) => i.Type == minigameType).FirstOrDefault().Cadence);
		}

		/// <summary>
		/// Brush, Coffee, MakeSalad, MakeSmoothie and MakeWaffles wait 1–4 s; OpenCompartments and
		/// MakeSundae wait 5–10 s. CleanPawPrints, GiveCatTreat and any other type start with no
		/// delay.
		/// </summary>
		private TimeSpan GetDelayForMinigameType(MinigameType minigameType)
		{
			float delaySeconds = 0f;
			switch (minigameType)
			{
			case MinigameType.Brush:
				delaySeconds = UnityEngine.Random.Range(1f, 4f);
				break;
			default:
				delaySeconds = 0f;
				break;
			case MinigameType.Coffee:
			case MinigameType.MakeSalad:
			case MinigameType.MakeSmoothie:
			case MinigameType.MakeWaffles:
				delaySeconds = UnityEngine.Random.Range(1f, 4f);
				break;
			case MinigameType.OpenCompartments:
				delaySeconds = UnityEngine.Random.Range(5f, 10f);
				break;
			case MinigameType.MakeSundae:
				delaySeconds = UnityEngine.Random.Range(5f, 10f);
				break;
			}
			return TimeSpan.FromSeconds(delaySeconds);
		}

		private void HandleCurrencyModified(TransactionReceiptInstance receipt)
		{
			if (receipt.TransactionInstance.Currency == Currency.XP)
			{
				CheckIfPlayerEligibleForMinigames();
			}
		}

		public void Tick()
		{
			if (StopMinigames)
			{
				return;
			}
			foreach (MinigameSettings minigameSetting in _minigameSettings)
			{
				// Disabled types and types above the player's level neither count down nor become
				// pending.
				if (!minigameSetting.Enabled || !minigameSetting.PlayerMeetsLevelRequirement)
				{
					continue;
				}
				// Counting pauses while a minigame is waiting or active. While any type is
				// pending, only types with registered candidates keep counting: with Coffee
				// pending and no customers, a cat-less CleanPawPrints freezes while Brush with a
				// cat keeps counting.
				if (!IsMinigameWaitingToStart && !IsMinigameActive && (!_pendingMinigames.Any() || _minigameAvailableInstances[minigameSetting.Type].Any()))
				{
					if (minigameSetting.Type == MinigameType.OpenCompartments)
					{
						TimeSpan lastPlayFromNow = _worldManager.GetLastVideoMinigamePlayTime().Subtract(_timeManager.GetTime());
						int lastPlayFromNowSeconds = (int)lastPlayFromNow.TotalSeconds;
						TimeSpan timer = TimeSpan.FromSeconds(lastPlayFromNowSeconds) + TimeSpan.FromSeconds(_dataManager.MinigameSettingsDB.Items.FirstOrDefault((MinigameSettings i) => i.Type == MinigameType.OpenCompartments).Cadence);
						_minigameTimers[minigameSetting.Type] = timer;
					}
					else
					{
						_minigameTimers[minigameSetting.Type] -= TimeSpan.FromSeconds(Time.deltaTime);
					}
				}
				// This check runs even when counting was skipped above, so a timer that is already
				// negative still queues its type.
				bool isPending = _pendingMinigames.Contains(minigameSetting.Type);
				if (!isPending && _minigameTimers[minigameSetting.Type] < TimeSpan.Zero)
				{
					_pendingMinigames.Add(minigameSetting.Type);
				}
			}
			// An index loop is used because AttemptToStartMinigame removes items from this list,
			// which would break a foreach enumerator. At most one type starts per tick, since the
			// first start sets the waiting flag.
			for (int i = 0; i < _pendingMinigames.Count; i++)
			{
				AttemptToStartMinigame(_pendingMinigames[i]);
			}
		}
	}
}
