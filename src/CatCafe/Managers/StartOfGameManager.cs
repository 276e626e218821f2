/*
 * Runs first-session setup and decides when cat-inventory hints are shown. FirstTimeStartingGame
 * checks the inventory's first-time flag and, on the first session, grants starting currency and a
 * level-0 cat. Afterwards, in every case, it broadcasts whether any cat can be upgraded. The
 * guidance methods turn hints off once the player level passes 3.5.
 */
using System.Collections.Generic;
using Zenject;
using System.Collections;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Instances;

namespace CatCafe.Managers
{
	using Enums;
	public class StartOfGameManager
	{
		DeliveryManager _deliveryManager;
		CustomerManager _customerManager;

		WorldManager _worldManager;
		HintsManager _hintManager;
		CatManager _catManager;
		DataManager _dataManager;
		InventoryManager _inventoryManager;

		public bool DeliveryRewardFastClose;
		PushNotificationManager _pushNotificationManager;
		
		[Inject]
		public void Initialise(DeliveryManager deliveryManager,
							   CustomerManager customerManager, 
							   WorldManager worldManager,
							   HintsManager hintManager,
			                   PushNotificationManager pushNotificationManager,
			                   CatManager catManager,
			                   DataManager dataManager,
							   InventoryManager inventoryManager)
		{
			_deliveryManager = deliveryManager;
			_customerManager = customerManager;
			_worldManager = worldManager;
			_hintManager = hintManager;
			_pushNotificationManager = pushNotificationManager;
			_catManager = catManager;
			_dataManager = dataManager;
			_inventoryManager = inventoryManager;
		}

		public bool ShouldPerformFirstTimeDelivery()
		{
			var inventory = _worldManager.GetInventory();
			if (inventory.firstTimePlaying)
			{
				return true;
			}
			
			return false;
		}

		public IEnumerator FirstTimeStartingGame()
		{
			// Waits one frame before checking the flag.
			yield return 0;
			if (ShouldPerformFirstTimeDelivery())
			{
				_pushNotificationManager.CancelAllNotifications();
				// Customer arrival checks are off while the starting state changes and are turned
				// back on once the flag is cleared.
				_customerManager.CheckForCustomerArrival = false;
				
		    	_inventoryManager.ModifyCurrency(Currency.SC, 5L);
				
				var inventory = _worldManager.GetInventory();
				inventory.firstTimePlaying = false;
				_customerManager.CheckForCustomerArrival = true;
				// The starting cat is looked up by ID in the cat database and added at level 0.
				var catData = _dataManager.CatsDB.GetByID("CAT_003");
		        var catInstance = new CatInstance(catData);
		        catInstance.Level = 0;
		        _worldManager.AddCat(catInstance);
			}
			_catManager.OnCatUpgradeStatusChanged.Invoke(_catManager.CatsAreAvailableForUpgrade());
			yield return null;
		}

		public void SetCatInventoryButtonSoftGuidance(bool active)
		{
			if (_inventoryManager.GetPlayerLevel() > 3.5f)
			{
				_hintManager.SoftGuidance.SetCatHintGuidanceActive(false, 0f);
				return;
			}
			// Below the level cut-off, the requested state is passed on with 10 as the second
			// argument; above it, hints are forced off with 0.
			_hintManager.SoftGuidance.SetCatHintGuidanceActive(active, 10f);
		}

		public bool SetCatInventoryCardsSoftGuidance(bool active)
		{
			// The active argument does not affect the result; only the player level decides.
			if (_inventoryManager.GetPlayerLevel() > 3.5f)
			{
				return false;
			}
			return true;
		}
	}
}
