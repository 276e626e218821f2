/*
 * Tracks the menu buttons registered with it and opens one of their menus at a time by closing the
 * rest first. MenuButtonClicked toggles a button's menu. Opening goes through ShowMenu, which
 * first closes every managed menu through DeselectAllButtons, and closing goes through CloseMenu.
 * Each path updates the button highlight, tutorial and hint visibility, the audio volume
 * multiplier and the remembered open button. OpenShop and OpenCatDetail find a button by type and
 * open its menu before driving the panel. The back button closes whichever menu is remembered as
 * open.
 */
using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.UI;
using CatCafe.UI.CatInventory;
using CatCafe.UI.UIButton;
using CatCafe.UIControllers;
using Zenject;

namespace CatCafe.Managers
{
    public class MenuManager
    {
        public delegate void OnAllMenusClosedHandler();

        /// <summary>
        /// Set false by ShowMenu and true again by DeselectAllButtons and CloseMenu.
        /// </summary>
        public bool allMenusClosed = true;

        public OnAllMenusClosedHandler AllMenusClosed;
        List<MenuButtonBase> _managedMenuButtons    = new List<MenuButtonBase>();
        SettingsController   _settingsController;
        AudioManager         _audioManager;
        ItemSelectionScrollViewManager _itemSelectionScrollViewManager;
        TutorialUIController _tutorialController;
        HintsManager         _hintManager;
        ShopController       _shopController;
        CatInfoController    _catInfoController;

        /// <summary>
        /// Set only for the duration of ShowMenu, so the DeselectAllButtons it calls does not raise
        /// AllMenusClosed while a menu is being switched.
        /// </summary>
        bool                _openingAnotherMenu;
        private MenuButtonBase _currentlyOpenMenuButton; //menu button that corresponds to currently open menu

        [Inject]
        void Initialize(
            SettingsController    settingsController,
            AudioManager          audioManager,
            ItemSelectionScrollViewManager itemSelectionScrollViewManager,
            TutorialUIController  tutorialController,
            HintsManager          hintsManager,
            BackButtonManager     backButtonManager,
            ShopController        shopController,
            CatInfoController     catInfoController
        )
        {
            _settingsController = settingsController;
            _audioManager       = audioManager;
            _itemSelectionScrollViewManager = itemSelectionScrollViewManager;
            _tutorialController = tutorialController;
            _hintManager        = hintsManager;
            _shopController     = shopController;
            _catInfoController = catInfoController;
            backButtonManager.AddBackButtonAction("MenuManager", HandleOnBackButton, 50);
        }

        protected virtual bool HandleOnBackButton()
        {
            // Closes the remembered menu by clicking its button again, which toggles it shut, and
            // returns true. Returns false when none is open.
            if (_currentlyOpenMenuButton != null)
            {
                MenuButtonClicked(_currentlyOpenMenuButton);
                return true;
            }

            return false;
        }

        public void AddButtonToManagedMenuButtons(MenuButtonBase button)
        {
            // Buttons are appended with no duplicate check, so a button added twice is visited
            // twice by every loop here.
            _managedMenuButtons.Add(button);
        }

        public void MenuButtonClicked(MenuButtonBase button)
        {
            UIMenuController controllerToMessage = button.Controller;

            // The button's controller decides the direction: a showing menu is closed, otherwise
            // it is opened. HideWhileMenuUp receives true on close and false on open.
            if (controllerToMessage.IsShowing)
            {
                CloseMenu(controllerToMessage);
                _tutorialController.HideWhileMenuUp(true);
                _hintManager.SoftGuidance.HideWhileMenuUp(true);
                button.SetButtonHighlightStatus(false);
                _currentlyOpenMenuButton = null;
            }
            else
            {
                ShowMenu(controllerToMessage);
                _tutorialController.HideWhileMenuUp(false);
                _hintManager.SoftGuidance.HideWhileMenuUp(false);
                button.SetButtonHighlightStatus(true);
                _currentlyOpenMenuButton = button;
            }
        }

        public void OpenShop(ShopPackType shopPackType = ShopPackType.Delivery)
        {
            foreach (MenuButtonBase button in _managedMenuButtons)
            {
                if (button as ShopButton != null)
                {
                    // MenuButtonClicked toggles, so it is only called when the shop is hidden. An
                    // already open shop stays open and just scrolls.
                    if (!button.Controller.IsShowing)
                    {
                        MenuButtonClicked(button);
                    }
                    
                    _shopController.OnShopOpened();
                    (((ShopButton)button).Controller as ShopController).ScrollToSection(shopPackType);
                }
            }
        }

        public void OpenCatDetail(CatInstance catInstance)
        {
            foreach (MenuButtonBase button in _managedMenuButtons)
            {
                if (button as CatInventoryButton != null)
                {
                    // Same guard as OpenShop: the cat inventory is opened only if hidden, then the
                    // info panel is shown with the "Idle" argument.
                    if (!button.Controller.IsShowing)
                    {
                        MenuButtonClicked(button);
                    }
                    _catInfoController.ShowInfoPanel(catInstance, "Idle");
                }
            }
        }

        /*
         * Fetch every managed button, and have them hide / disable their controllers and deselect their buttons
         */
        public void DeselectAllButtons(bool includeFurnitureButton = true)
        {
            foreach (MenuButtonBase button in _managedMenuButtons)
            {
                // With includeFurnitureButton false, the furniture button falls through to the
                // else branch, and its controller's HideMenu is called instead of hiding the
                // scroll view.
                if (button as FurnitureInventoryButton != null && includeFurnitureButton)
                {
                    _itemSelectionScrollViewManager.HideScrollView(true);
                }
                else
                {
                    button.Controller.HideMenu();
                }
                button.SetButtonHighlightStatus(false);
            }

            if (!_openingAnotherMenu)
            {
                AllMenusClosed();
            }

            _tutorialController.HideWhileMenuUp(true);
            _settingsController.HideMenu();
            allMenusClosed = true;
            _currentlyOpenMenuButton = null;
        }

        /*
         * Show a menu - well, first deselect all things, and then open that panel
         */
        public void ShowMenu(UIMenuController targetController)
        {
            _openingAnotherMenu = true;

            DeselectAllButtons();

            // The furniture controller is shown by opening the scroll view for furniture storage
            // rather than by its own ShowMenu.
            if (targetController is FurnitureScrollViewController)
            {
                _itemSelectionScrollViewManager.OpenScrollView(ItemType.FurnitureStorage, FurnitureType.Normal);
            }
            else
            {
                targetController.ShowMenu();
            }

            // Passes true on opening; CloseMenu passes false.
            _audioManager.ChangeVolumeMutliplier(true);

            _openingAnotherMenu = false;
            allMenusClosed = false;
        }

        /*
         * Used to close a menu
         */
        public void CloseMenu(UIMenuController closedController)
        {
            
            if (closedController is FurnitureScrollViewController)
            {
                _itemSelectionScrollViewManager.HideScrollView(true);
            }
            else
            {
                closedController.HideMenu();
            }
            
            allMenusClosed = true;
            // Unlike DeselectAllButtons, this always raises AllMenusClosed and leaves button
            // highlighting to the caller.
            AllMenusClosed();
            _audioManager.ChangeVolumeMutliplier(false);
        }
    }
}
