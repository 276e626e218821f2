/*
 * Coordinates the furniture and cat selection scroll views, the delivery panel and the other menus
 * that share the screen. It keeps two pieces of shared state. The first is the item type last
 * opened, which decides what HideScrollView closes. The second is the selected target customer,
 * whose glow and collider it toggles. Furniture pick-up and placement events shift the furniture
 * view down and up. A back-button action registered under "InventorySelection" closes the cat view
 * or hands the press to the selected customer's AI. HideAllWindows closes every menu and resets
 * the audio volume multiplier.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using CatCafe;
using CatCafe.AI;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Interfaces;
using CatCafe.CustomerGenerator;
using CatCafe.Animators;
using CatCafe.Behaviours;
using CatCafe.Events;




namespace CatCafe.Managers
{
    public class ItemSelectionScrollViewManager
    {
        private UIControllers.FurnitureScrollViewController _furnitureScrollViewController;
        private UIControllers.CatScrollViewController _catScrollViewController;

        private UIControllers.CatInfoController _catInfoController;
        private UIControllers.DeliveryController _deliveryController;
        private UIControllers.GoalController _goalController;
        private FurnitureManager _furnitureManager;
        private UIControllers.CurrencyTooltipController _currencyTooltipController;

        private WorldManager _worldManager;

        private HintsManager _hintsManager;
        private AudioManager _audioManager;

        private UI.ShopUI _shopUI;

        private ItemType _currentItemType;

        private BackButtonManager _backButtonManager;

        private UI.InputBlocking.CloseAllWindowsContainer _closeAllWindowsContainer;

        /// <summary>
        /// The selected customer, which the cat scroll view receives when it opens.
        /// </summary>
        private CustomerBehaviour _targetCustomer;

        [Inject]
        private void Initialise(UIControllers.FurnitureScrollViewController furnitureScrollViewController, UIControllers.CatScrollViewController catScrollViewController, UIControllers.CatInfoController catInfoController, UIControllers.CurrencyTooltipController currencyTooltipController, UIControllers.DeliveryController deliveryController, FurnitureManager furnitureManager, UI.InputBlocking.CloseAllWindowsContainer closeAllWindowsContainer, WorldManager worldManager, HintsManager hintsManager, AudioManager audioManager, UI.ShopUI shopUI, UIControllers.GoalController goalController, BackButtonManager backButtonManager)
        {
            _furnitureScrollViewController = furnitureScrollViewController;
            _catScrollViewController = catScrollViewController;
            _catInfoController = catInfoController;
            _deliveryController = deliveryController;
            _furnitureManager = furnitureManager;
            _closeAllWindowsContainer = closeAllWindowsContainer;
            _worldManager = worldManager;
            _hintsManager = hintsManager;
            _currencyTooltipController = currencyTooltipController;

            _audioManager = audioManager;

            _shopUI = shopUI;
            _goalController = goalController;

            // Picking up furniture shifts the view down and shows its hint. Placing furniture
            // hides the hint and may shift the view back up.
            _furnitureManager.OnFurniturePickedUp += _furnitureManager_OnFurniturePickedUp;
            _furnitureManager.OnFurniturePlaced += _furnitureManager_OnFurniturePlaced;

            // Registered at priority 200, InitialiseBackButton's default.
            InitialiseBackButton(backButtonManager, "InventorySelection");
        }

        protected void InitialiseBackButton(BackButtonManager backButtonManager, string menuName, int priority = 200)
        {
            _backButtonManager = backButtonManager;
            _backButtonManager.AddBackButtonAction(menuName, HandleOnBackButton, priority);
        }

        /// <summary>
        /// Returns true when the press was handled. With the cat view open, a selected customer
        /// with a CustomerAI handles the press; without one, the view is hidden and furniture mode
        /// is left alone. With the cat view closed, it returns false.
        /// </summary>
        protected virtual bool HandleOnBackButton()
        {
            if (IsCatScrollViewOpen())
            {
                if (_targetCustomer != null)
                {
                    CustomerAI ai = _targetCustomer.AI as CustomerAI;

                    if (ai != null)
                    {
                        ai.HandleBackButton();
                        return true;
                    }
                }

                HideScrollView(false);
                return true;
            }

            return false;
        }

        private void _furnitureManager_OnFurniturePlaced(object sender, FurnitureEventArgs e)
        {
            // Furniture mode is turned back on after a placement. The view shifts up unless the
            // container reports that it is down-shifted.
            _furnitureManager.SetFurnitureModeActive(true);

            (_furnitureScrollViewController.UIBehaviour as UI.CustomScrollRect.FurnitureScrollContainer).SetHintTextVisible(false);

            if (!(_furnitureScrollViewController.UIBehaviour as UI.CustomScrollRect.FurnitureScrollContainer).IsDownShifted)
            {
                _furnitureScrollViewController.ShiftUpScrollView();
            }
        }

        private void _furnitureManager_OnFurniturePickedUp(object sender, FurnitureEventArgs e)
        {
            _furnitureScrollViewController.ShiftDownScrollView(true);

            (_furnitureScrollViewController.UIBehaviour as UI.CustomScrollRect.FurnitureScrollContainer).SetHintTextVisible(true);
        }

        public bool IsItemSelectionScrollviewOpen()
        {
            return IsFurnitureScrollViewOpen() || IsCatScrollViewOpen();
        }

        public bool IsFurnitureScrollViewOpen()
        {
            return _furnitureScrollViewController.UIBehaviour.IsActive;
        }

        public bool IsCatScrollViewOpen()
        {
            return _catScrollViewController.UIBehaviour.IsActive;
        }

        public ItemType GetCurrentItemType()
        {
            return _currentItemType;
        }

        public bool OpenScrollView(ItemType itemType, FurnitureType furnitureType = FurnitureType.Normal)
        {
            Debug.LogFormat("Open scroll view: {0}", itemType.ToString());

            // Hiding runs before _currentItemType changes, so HideScrollView still closes the view
            // that was open before.
            if (itemType == ItemType.FurnitureStorage)
            {
                HideAllWindows();
            }

            _currentItemType = itemType;

            // Types other than Cats and FurnitureStorage are only recorded. The method returns
            // true in every case.
            switch (itemType)
            {
                case ItemType.Cats:
                    _catScrollViewController.ShowScrollView(_targetCustomer);
                    break;

                case ItemType.FurnitureStorage:
                    _furnitureManager.OnFurnitureModeSet(true);
                    _furnitureScrollViewController.ShowScrollView(itemType, null, furnitureType);
                    break;
            }

            return true;
        }

        public void HideScrollView(bool closeFurnitureMode = true)
        {
            // Example: if FurnitureStorage is current and closeFurnitureMode is false, neither
            // branch runs, so only the target customer is cleared.
            if (GetCurrentItemType() == ItemType.FurnitureStorage && closeFurnitureMode == true)
            {
                _furnitureScrollViewController.HideMenu();
                _furnitureManager.OnFurnitureModeSet(false);
            }
            else if (GetCurrentItemType() == ItemType.Cats)
            {
                _catScrollViewController.HideMenu();
                DeselectAllCustomers();
                _hintsManager.DragHint.Hide();
            }

            SetTargetCustomer(null);
        }

        /// <summary>
        /// The previous target loses its glow, selection and interaction collider before the new
        /// one gains them. Passing null just clears the selection.
        /// </summary>
        public void SetTargetCustomer(CustomerBehaviour customer)
        {
            if (_targetCustomer != null)
            {
                _targetCustomer.SetGlowActive(false);
                _targetCustomer.IsSelected = false;

                _targetCustomer.InteractionCollider.enabled = false;
            }

            _targetCustomer = customer;

            if (customer != null)
            {
                customer.SetGlowActive(true);
                _targetCustomer.IsSelected = true;

                _targetCustomer.InteractionCollider.enabled = true;
            }
        }

        public void DeselectAllCustomers()
        {
            List<CustomerInstance> customers = _worldManager.GetAllCustomersInWorld();

            // Also deselect animated customers which are (Instantiated) in the scene
            foreach (CustomerInstance cat in customers)
            {
                if (cat.Behaviour != null)
                {
                    CustomerBehaviour customerBehaviour = cat.Behaviour as CustomerBehaviour;
                    if (customerBehaviour.AI != null)
                    {
                        (customerBehaviour.AI as CustomerAI).Deselect();
                    }
                }
            }

            // The field is cleared directly, without SetTargetCustomer's glow and collider changes
            // on the old target.
            _targetCustomer = null;
        }

        public CustomerBehaviour GetTargetCustomer()
        {
            return _targetCustomer;
        }

        public bool OpenDeliveryPanel()
        {
            // Works as a toggle. An open panel is hidden and false is returned; otherwise every
            // window is closed, the panel is shown and true is returned. The result therefore says
            // whether the panel is now open, and the audio multiplier is turned on only while it
            // is.
            if (_deliveryController.UIBehaviour.IsActive)
            {
                HideDeliveryPanel();

                _audioManager.ChangeVolumeMutliplier(false);

                return false;
            }

            HideAllWindows();

            _deliveryController.ShowMenu();

            _audioManager.ChangeVolumeMutliplier(true);

            return true;
        }

        public void HideDeliveryPanel()
        {
            _deliveryController.HideMenu();
        }

        public void HideRewards()
        {
            _deliveryController.HideRewards();
        }

        public bool RewardsAreDisplaying()
        {
            return _deliveryController.RewardsShowing;
        }

        public void OpenCloseAllWindowsContainer()
        {
            _closeAllWindowsContainer.gameObject.SetActive(true);  
        }

        public void CloseCloseAllWindowsContainer()
        {
            _closeAllWindowsContainer.gameObject.SetActive(false);
        }

        public void HideAllWindows()
        {
            // HideScrollView(true) also leaves furniture mode when the furniture view was current,
            // and it clears the target customer.
            _audioManager.ChangeVolumeMutliplier(false);
            _closeAllWindowsContainer.gameObject.SetActive(false);
            HideScrollView(true);
            _catInfoController.HideMenu();
            _deliveryController.HideMenu();
            _currencyTooltipController.HideMenu();
            _shopUI.HideMenu();
            _goalController.HideMenu();
        }
    }
}
