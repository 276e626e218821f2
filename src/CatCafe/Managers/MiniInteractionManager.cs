/*
 * Each frame, once mini interactions are enabled, Tick compares the clock against a stored
 * deadline; when the deadline passes, it picks a random free, in-world cat that is not busy and
 * tells its AI to wait for a randomly chosen mini interaction, then sets a new deadline 15 to 25
 * seconds later. Enabling follows the player's level, which is rechecked on each XP gain reported
 * by the inventory manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Instances;
using Runaway.Extensions;
using UnityEngine;
using Zenject;
using CatCafe.AI;

namespace CatCafe.Managers {
	public class MiniInteractionManager : ITickable {
		public readonly float MinimumMiniInteractionInterval = 15;
		public readonly float MaximumMiniInteractionInterval = 25;

		public bool MiniInteractionsEnabled = false;
		
		private DateTime _nextMiniInteractionTime;
		
		private CatManager _catManager;
		private InventoryManager _inventoryManager;
		
		[Inject]
		private void Initialize(CatManager catManager, InventoryManager inventoryManager) {
			_catManager = catManager;
			_inventoryManager = inventoryManager;
			
			// The first deadline starts at injection and keeps running while disabled, so the
			// first interaction after enabling can fire on the next tick.
			_nextMiniInteractionTime = DateTime.Now + GetIntervalUntilNextInteraction();

			// We need to check if player eligible when they level up
			_inventoryManager.OnPlayerGainedXP += CheckIfPlayerEligibleForMiniInteractions;
		}

		public void Tick() {
			if(!MiniInteractionsEnabled) {
				return;
			}
			if (DateTime.Now >= _nextMiniInteractionTime) {
				TriggerNewMiniInteraction();

				// The deadline is reset even when no viable cat was found.
				_nextMiniInteractionTime = DateTime.Now + GetIntervalUntilNextInteraction();
			}
		}

		private TimeSpan GetIntervalUntilNextInteraction() {
			// The float overload allows fractional seconds, e.g. 17.3.
			return TimeSpan.FromSeconds(UnityEngine.Random.Range(MinimumMiniInteractionInterval, MaximumMiniInteractionInterval));
		}

		public void CheckIfPlayerEligibleForMiniInteractions(float level) {
			// Rechecked on every XP gain, so level 2.9 disables and 3 enables.
			if(level < 3) {
				MiniInteractionsEnabled = false;
			} else {
				MiniInteractionsEnabled = true;
			}
		}

		public void TriggerNewMiniInteraction() {
			MiniInteraction miniInteraction;

			List<CatInstance> freeCats = _catManager.GetAllFreeCats().Where(i => i.IsInWorld == true).ToList();
			List<CatInstance> viableCats = new List<CatInstance>();

			List<MiniInteraction> viableInteractions =
					new List<MiniInteraction> { MiniInteraction.CatKnead, MiniInteraction.CatStretch };

			List<CatAction> noInteractionActions = new List<CatAction> { CatAction.WaitForMinigame, CatAction.WaitForMiniInteraction, CatAction.SleepOnFurniture};
			
			foreach (var cat in freeCats) {
				// Excluding waiting cats stops one cat from being picked twice.
				if (!noInteractionActions.Contains((cat.Behaviour.AI as CatAI).CurrentAction)) {
					viableCats.Add(cat);
				}
			}

			CatInstance selectedCat = viableCats.RandomItem();
			
			//Use this to add the postscratch to list as we cant do it in the Enum
			GameObject go = GameObject.FindGameObjectWithTag ("Scratch_Post");
			// PostScratch is only offered while an active object tagged Scratch_Post exists.
			if (go != null) {
				viableInteractions.Add (MiniInteraction.PostScratch);
			}

			if (selectedCat == null) {
				return;
			}
			
			miniInteraction = viableInteractions.RandomItem();
			(selectedCat.Behaviour.AI as CatAI).StartWaitingForMiniInteraction(miniInteraction);
			freeCats.Clear();
			viableCats.Clear();
		}
	}
}
