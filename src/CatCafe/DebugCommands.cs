/*
 * Developer cheat actions on a MonoBehaviour, as public handlers that each hand one change to a
 * game manager. Zenject calls Initialise to inject the managers into private fields, and only
 * Initialise assigns them, so a handler called before injection finds them null. Most handlers
 * grant currency, items, furniture, cats or hearts, skip time, start a minigame on a randomly
 * chosen subject, or set a flag that another manager reads later, such as a reset on load or a
 * forced VIP or unique customer. The handlers take no parameters, except AddEventCurrencyHandler,
 * which takes an amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Injection;
using CatCafe.Managers;
using UnityEngine;
using Runaway.Extensions;
using UnityEngine.SceneManagement;
using Zenject;

namespace CatCafe
{
    /// <summary>
    /// Debug Commands
    /// </summary>
    public class DebugCommands : MonoBehaviour
    {
		/// <summary>
		/// Zenject injection entry point: all seventeen managers arrive here together, and the
		/// method only stores them.
		/// </summary>
		[Inject]
		public void Initialise(GlobalSettings globalSettings, WorldManager worldManager, PersistenceManager persistenceManager, CatManager catManager, InventoryManager inventoryManager,
		                       FurnitureManager furnitureManager, TimeManager timeManager, MinigameManager minigameManager, DataManager dataManager, ErrorHandlerManager errorHandlerManager,
		                       StatisticsManager statisticsManager, VIPManager vipManager, ModalDialogueManager modalDialogueManager, RatePromptManager ratePromptManager, DeliveryManager deliveryManager,
							   SnapshotModeManager snapshotModeManager, CustomerManager customerManager)
        {
            _globalSettings = globalSettings;

            _worldManager = worldManager;

            _persistenceManger = persistenceManager;

            _catManager = catManager;

            _inventoryManager = inventoryManager;

            _furnitureManager = furnitureManager;

            _timeManager = timeManager;

            _minigameManager = minigameManager;

            _dataManager = dataManager;

            _errorHandlerManager = errorHandlerManager;

            _statsManager = statisticsManager;

            _vipManager = vipManager;

            _modalDialogueManager = modalDialogueManager;

            _ratePromptManager = ratePromptManager;

            _deliveryManager = deliveryManager;

			_snapshotModeManager = snapshotModeManager;

			_customerManager = customerManager;
        }

        private GlobalSettings _globalSettings;

        private WorldManager _worldManager;

        private PersistenceManager _persistenceManger;

        private CatManager _catManager;

        private InventoryManager _inventoryManager;

        private FurnitureManager _furnitureManager;

        private TimeManager _timeManager;

        private MinigameManager _minigameManager;

        private DataManager _dataManager;

        private ErrorHandlerManager _errorHandlerManager;

        private StatisticsManager _statsManager;

        private VIPManager _vipManager;

        private ModalDialogueManager _modalDialogueManager;

        private RatePromptManager _ratePromptManager;

        private DeliveryManager _deliveryManager;

		private SnapshotModeManager _snapshotModeManager;

		private CustomerManager _customerManager;

        private void Update()
        {
        }

        /// <summary>
        /// Wipes out the world and creates a new one.
        /// </summary>
        public void ResetGameButtonHandler()
        {
            // The reset is deferred. The method only sets the world instance's reset-on-load flag,
            // and the save that follows writes that flag out before any later load reads it.
            _worldManager.WorldInstance.ShouldResetStateOnLoad = true;

            _persistenceManger.SaveGame();
        }

        public void GiveXPButtonHandler()
        {
            // The level is cast to long before the multiply, so the grant is ten times the current
            // player level; for example, level 7 grants 70 XP.
            _inventoryManager.ModifyCurrency(Currency.XP, (long)_inventoryManager.GetPlayerLevel() * 10);
        }

        public void GiveSCButtonHandler()
        {
            // A fixed grant of 50 on each press. The HC handler below differs only in the
            // currency.
            _inventoryManager.ModifyCurrency(Currency.SC, 50);
        }

        public void GiveHCButtonHandler()
        {
            _inventoryManager.ModifyCurrency(Currency.HC, 50);
        }

        public void GiveFurnitureButtonHandler()
        {
            _furnitureManager.GiveAllFurniture();
        }

        public void LevelUpAllCats()
        {
            // Covers every cat the world manager returns, not only active ones.
            IList<CatInstance> cats = _worldManager.GetAllCats();

            foreach (CatInstance cat in cats)
            {
                // Each cat rises one level, except cats at level 0 and cats already at 10, so 10
                // is the cap here; for example, levels 3, 9, 10 and 0 become 4, 10, 10 and 0.
                if (cat.Level < 10 && cat.Level != 0)
                {
                    cat.Level++;
                }
            }
        }

        public void GiveHeartsHandler()
        {
            // Grants exactly the amount GetHeartsNeeded reports, not a fixed sum.
            _inventoryManager.ModifyCurrency(Currency.Hearts, _inventoryManager.GetHeartsNeeded());
        }

        public void SkipTimeButtonHandler()
        {
            // Each press moves game time forward two hours through the time manager's cheat.
            _timeManager.CheatTime(TimeSpan.FromHours(2));
        }

        public void SaveHandler()
        {
            _persistenceManger.SaveGame();
        }

        public void StopMinigamesHandler()
        {
            // This only sets the manager's StopMinigames flag and does not end any running
            // minigame here.
            _minigameManager.StopMinigames = true;
        }

        public void GiveAllCatsHandler()
        {
            _catManager.GiveAllCats();
        }

        public void GoToCustomerViewerHandler()
        {
            // LoadScene by default loads in single mode, replacing the current scenes, and it
            // needs a scene named CustomerViewer in the build settings.
            SceneManager.LoadScene("CustomerViewer");
        }

        public void GiveItemsHandler()
        {
            // One proxy is made per cat upgrade item, each with amount 50, and all of them go to
            // the inventory in a single ModifyItems call; for example, 12 items in the DB give 12
            // proxies.
            List<UpgradeItemProxy> itemList = new List<UpgradeItemProxy>();

            foreach (CatUpgradeItemData item in _dataManager.CatUpgradeItemDB.Items)
            {
                itemList.Add(new UpgradeItemProxy(item.ID, 50));
            }

            _inventoryManager.ModifyItems(itemList);
        }

        public void GiveFCHandler()
        {
            // Unlike the other currency grants, this one goes through a TransactionInstance
            // stamped with local DateTime.Now and gives 100 Tokens.
            _inventoryManager.ModifyCurrency(new TransactionInstance(Currency.Tokens, 100, DateTime.Now));
        }

        public void IntroduceVIPCustomerHandler()
        {
            // Flags only that the next customer should be a VIP, rather than queueing a particular
            // one.
            _vipManager.NextCustomerShouldBeVIP = true;
        }

        public void IntroduceCherryHandler()
        {
            // Each named VIP handler queues the record for the one ID it hard-codes, from VIP_001
            // to VIP_006, so renaming an ID in the VIP DB also means changing the matching handler
            // here.
            _vipManager.QueueVIPArrival(_dataManager.VIPCustomerDB.GetByID("VIP_001"));
        }

        public void IntroduceSarahHandler()
        {
            _vipManager.QueueVIPArrival(_dataManager.VIPCustomerDB.GetByID("VIP_002"));
        }

        public void IntroduceRileyHandler()
        {
            _vipManager.QueueVIPArrival(_dataManager.VIPCustomerDB.GetByID("VIP_003"));
        }

        public void IntroduceJunSeoHandler()
        {
            _vipManager.QueueVIPArrival(_dataManager.VIPCustomerDB.GetByID("VIP_004"));
        }

        public void IntroduceJordanHandler()
        {
            _vipManager.QueueVIPArrival(_dataManager.VIPCustomerDB.GetByID("VIP_005"));
        }

        public void IntroduceSuzyHandler()
        {
            _vipManager.QueueVIPArrival(_dataManager.VIPCustomerDB.GetByID("VIP_006"));
        }

        #region Minigames

        public void TriggerBrushMinigameHandler()
        {
            // Brush and paw-print cleaning pick a random active cat as the subject; the minigame
            // starts only when the pick is not null.
            CatInstance subject = _catManager.GetAllActiveCats().RandomItem();

            if (subject != null)
            {
                _minigameManager.StartMinigame(subject, MinigameType.Brush);
            }
        }

        public void TriggerDrinkMinigameHandler()
        {
            // The drink and food minigames draw only from non-VIP customers whose HasPaired is
            // true. The filtered sequence becomes a list before the random pick, and nothing
            // starts when the pick is null. The salad, sundae, smoothie and waffle handlers below
            // repeat this selection.
            CustomerInstance subject = _worldManager.GetAllNonVIPCustomersInWorld().Where(i => i.HasPaired == true).ToList().RandomItem();

            if (subject != null)
            {
                _minigameManager.StartMinigame(subject, MinigameType.Coffee);
            }
        }

        public void TriggerPawprintsMinigameHandler()
        {
            CatInstance subject = _catManager.GetAllActiveCats().RandomItem();

            if (subject != null)
            {
                _minigameManager.StartMinigame(subject, MinigameType.CleanPawPrints);
            }
        }

        public void TriggerSaladMinigameHandler()
        {
            CustomerInstance subject = _worldManager.GetAllNonVIPCustomersInWorld().Where(i => i.HasPaired == true).ToList().RandomItem();

            if (subject != null)
            {
                _minigameManager.StartMinigame(subject, MinigameType.MakeSalad);
            }
        }

        public void TriggerSundaeMinigameHandler()
        {
            CustomerInstance subject = _worldManager.GetAllNonVIPCustomersInWorld().Where(i => i.HasPaired == true).ToList().RandomItem();

            if (subject != null)
            {
                _minigameManager.StartMinigame(subject, MinigameType.MakeSundae);
            }
        }

        public void TriggerSmoothieMinigameHandler()
        {
            CustomerInstance subject = _worldManager.GetAllNonVIPCustomersInWorld().Where(i => i.HasPaired == true).ToList().RandomItem();

            if (subject != null)
            {
                _minigameManager.StartMinigame(subject, MinigameType.MakeSmoothie);
            }
        }

        public void TriggerAdMinigameHandler()
        {
            // Unlike the other minigames, this one needs no cat or customer subject.
            _minigameManager.StartOpenCompartmentsMinigame();
        }

        public void TriggerWaffleMinigameHandler()
        {
            CustomerInstance subject = _worldManager.GetAllNonVIPCustomersInWorld().Where(i => i.HasPaired == true).ToList().RandomItem();

            if (subject != null)
            {
                _minigameManager.StartMinigame(subject, MinigameType.MakeWaffles);
            }
        }

        #endregion

		public void GiveCatHearts()
		{
			// Every cat in the world gains 50 on its total hearts earned, whatever its level; the
			// player's Hearts currency is not passed to ModifyCurrency here.
			List<CatInstance> cats = _worldManager.GetAllCats();

			foreach(CatInstance cat in cats)
			{
				cat.IncrementTotalHeartsEarned(50);
			}
		}

		/// <summary>
		/// The only handler with a parameter; the amount goes to ModifyCurrency unchanged,
		/// including zero or negative values.
		/// </summary>
		public void AddEventCurrencyHandler(int amount)
		{
			_inventoryManager.ModifyCurrency(Currency.EventCurrency, amount);
		}

		#region RateGame

		public void RateGameHandler()
		{
			_ratePromptManager.DebugForceShowRatePrompt();
		}

		#endregion

		public void FreeDelivery()
		{
			// First() throws InvalidOperationException if no delivery has the ID FC01, so this
			// handler depends on that DB entry. The instance is built with 0 as its second
			// argument and passed to the delivery manager as a free delivery.
			DeliveryItemData delivery = _dataManager.DeliveryItemsDB.Items.Where(i => i.ID == "FC01").First();
			DeliveryInstance deliveryInstance = new DeliveryInstance(delivery, 0);
			_deliveryManager.AddFreeDelivery(deliveryInstance);
		}

		public void ToggleIncentivisedShare()
		{
			_snapshotModeManager.ToggleIncentivisedShareRewardActive();
		}

		public void ArriveUniqueCustomer()
		{
			// Sets only a flag; the customer manager decides when the unique customer arrives.
			_customerManager.ForceUniqueCustomer = true;
		}

		public void ArriveShelby()
		{
			// Order matters: the CUST_008 data is made pending before the arrival is forced, so
			// that the forced unique customer can be this one.
			_customerManager.PendingUniqueCustomer = _dataManager.UniqueCustomerDB.GetByID("CUST_008");
			this.ArriveUniqueCustomer();
		}
	}
}
