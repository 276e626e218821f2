using System.Collections;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Injection;
using CatCafe.Instances;
using CatCafe.UI;
using CatCafe.UIControllers;
using UnityEngine;
using UPlatform;
using Zenject;

namespace CatCafe.Managers
{
    /// <summary>
    /// Builds the café when the main scene loads and starts the game, then looks after the
    /// session: the back key, mail checks, and saving on pause, quit and logout. StartableManager,
    /// DebugCommands and SupportManager sit on the same GameObject.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        private DataManager _dataManager;
        private StatisticsManager _statsManager;
        private CustomerEthnicityToColorsManager _customerEthnicityToColorsManager;
        private AudioManager _audioManager;
        private UIManager _uiManager;
        private MenuPanelController _menuPanelController;
        private ItemSelectionScrollViewManager _itemSelectionScrollViewManager;
        private ResourceManager _resourceManager;
        private EnvironmentCustomisationManager _environmentCustomisationManager;
        private DeliveryManager _deliveryManager;
        private MinigameManager _minigameManager;
        private MiniInteractionManager _miniInteractionManager;
        private ExpansionManager _expansionManager;
        private NavigationManager _navigationManager;
        private FurnitureManager _furnitureManager;
        private CatManager _catManager;
        private CustomerManager _customerManager;
        private InteractionManager _interactionManager;
        private CollectibleManager _collectibleManager;
        private GoalManager _goalManager;
        private WorldManager _worldManager;
        private AnalyticsManager _analyticsManager;
        private SupportManager _supportManager;
        private PlayerAccountManager _playerAccountManager;
        private PersistenceManager _persistenceManager;
        private MailboxManager _mailboxManager;
        private GlobalSettings _globalSettings;
        private LoadingScreenUI _loadingScreenUI;
        private StartableManager _startableManager;
        private BackButtonManager _backButtonManager;
        private GamePauseManager _gamePauseManager;
        private PushNotificationManager _pushNotificationManager;
        private PlatformServer<WorldInstance, CatCafePublicData> _platformServer;

        /// <summary>
        /// Set when this manager paused the game, so a resume without a pause is ignored.
        /// </summary>
        private bool _paused;

        [Inject]
        void Initialise(DataManager dataManager, StatisticsManager statsManager,
            CustomerEthnicityToColorsManager customerEthnicityToColorsManager, AudioManager audioManager,
            UIManager uiManager, MenuPanelController menuPanelController,
            ItemSelectionScrollViewManager itemSelectionScrollViewManager, ResourceManager resourceManager,
            EnvironmentCustomisationManager environmentCustomisationManager, DeliveryManager deliveryManager,
            MinigameManager minigameManager, MiniInteractionManager miniInteractionManager,
            ExpansionManager expansionManager, NavigationManager navigationManager,
            FurnitureManager furnitureManager, CatManager catManager, CustomerManager customerManager,
            InteractionManager interactionManager, CollectibleManager collectibleManager, GoalManager goalManager,
            WorldManager worldManager, AnalyticsManager analyticsManager, SupportManager supportManager,
            PlayerAccountManager playerAccountManager, PersistenceManager persistenceManager,
            MailboxManager mailboxManager, GlobalSettings globalSettings, LoadingScreenUI loadingScreenUI,
            StartableManager startableManager, BackButtonManager backButtonManager,
            GamePauseManager gamePauseManager, PushNotificationManager pushNotificationManager,
            PlatformServer<WorldInstance, CatCafePublicData> platformServer)
        {
            _dataManager = dataManager;
            _statsManager = statsManager;
            _customerEthnicityToColorsManager = customerEthnicityToColorsManager;
            _audioManager = audioManager;
            _uiManager = uiManager;
            _menuPanelController = menuPanelController;
            _itemSelectionScrollViewManager = itemSelectionScrollViewManager;
            _resourceManager = resourceManager;
            _environmentCustomisationManager = environmentCustomisationManager;
            _deliveryManager = deliveryManager;
            _minigameManager = minigameManager;
            _miniInteractionManager = miniInteractionManager;
            _expansionManager = expansionManager;
            _navigationManager = navigationManager;
            _furnitureManager = furnitureManager;
            _catManager = catManager;
            _customerManager = customerManager;
            _interactionManager = interactionManager;
            _collectibleManager = collectibleManager;
            _goalManager = goalManager;
            _worldManager = worldManager;
            _analyticsManager = analyticsManager;
            _supportManager = supportManager;
            _playerAccountManager = playerAccountManager;
            _persistenceManager = persistenceManager;
            _mailboxManager = mailboxManager;
            _globalSettings = globalSettings;
            _loadingScreenUI = loadingScreenUI;
            _startableManager = startableManager;
            _backButtonManager = backButtonManager;
            _gamePauseManager = gamePauseManager;
            _pushNotificationManager = pushNotificationManager;
            _platformServer = platformServer;
        }

        /// <summary>
        /// Runs after every scene object's Awake, so the environment objects have registered and
        /// the UI has found its children.
        /// </summary>
        private void Start()
        {
            StartCoroutine(LoadGame());
        }

        /// <summary>
        /// The order follows what each step reads: tables before anything that looks data up,
        /// atlases before anything drawn from them, the unlocked area and the navigation grid
        /// before furniture, furniture before cats, cats (with their data) and minigame slots
        /// before customers, both before the interactions that join them, and the rewards of
        /// customers who left while away before the saved collectibles are built.
        /// </summary>
        private IEnumerator LoadGame()
        {
            _dataManager.LoadDataBlobs();
            _statsManager.SetupEventLists();
            _customerEthnicityToColorsManager.SetupManager();
            _statsManager.SendEvent(TrackedEvent.LoadGameScene);

            _audioManager.Setup();
            _uiManager.ResizeCanvases();
            _uiManager.SetManagers(_menuPanelController, _itemSelectionScrollViewManager);

            yield return StartCoroutine(_resourceManager.CacheSpriteAtlases());

            _environmentCustomisationManager.LoadCustomisations();
            _deliveryManager.DeliveryInitialization();
            _minigameManager.InitializeMinigameStates();
            _minigameManager.CheckIfPlayerEligibleForMinigames();
            _miniInteractionManager.CheckIfPlayerEligibleForMiniInteractions(_worldManager.GetInventory().Level);

            _expansionManager.UpdateBoundsFromUnlockedAreas();
            _navigationManager.RebuildNavigationGrid();

            _furnitureManager.CreateLoadedFurnitureInstancesInWorld();
            GiveNewFurniture();
            _furnitureManager.CheckForNewFurniture();

            _catManager.CreateLoadedCatInstancesInWorld();
            _customerManager.CheckAllCustomersShouldBeInGame(true);
            yield return StartCoroutine(_customerManager.CreateLoadedCustomerInstancesInWorld());
            _interactionManager.InitializeLoadedCatInteractionInstances();
            _collectibleManager.InitializeLoadedCollectibleInstances();

            _goalManager.Setup();

            _worldManager.IncrementSessionCount();
            _analyticsManager.UpdateAllCurrencies();
            _supportManager.LoginPlayer(_playerAccountManager.AccountID);
            _customerManager.CheckForCustomerArrival = true;
            _persistenceManager.StartSaveLoop();

            // The screen ignores Hide while it is forced up.
            _loadingScreenUI.ForceLoadingScreen = false;
            _loadingScreenUI.Hide(true);
            _startableManager.GameStarted();
            _statsManager.SendEvent(TrackedEvent.PostLoadGameScene);

            StartCoroutine(CheckForMailLoop());
        }

        /// <summary>
        /// A new save gets the starting furniture and the backend's HC balance from its wallet; a
        /// save older than wall customisations gets the starting wall pieces once. Both flags are
        /// spent here.
        /// </summary>
        private void GiveNewFurniture()
        {
            WorldInstance world = _worldManager.WorldInstance;
            if (world.IsNewSave)
            {
                _furnitureManager.GiveNewGameFurniture(false);
                _platformServer.InitialiseHCBalance("Generic", (int) world.InventoryInstance.HC,
                    data => { world.InventoryInstance.LastHCTransaction = (int) data.hc_transaction_id; });
            }
            else if (world.ShouldGiveWallCustomisations)
            {
                _furnitureManager.GiveNewGameFurniture(true);
            }
            world.IsNewSave = false;
            world.ShouldGiveWallCustomisations = false;
        }

        private IEnumerator CheckForMailLoop()
        {
            var waiter = new WaitForSeconds(_globalSettings.CheckMailFrequency);
            while (true)
            {
                _mailboxManager.CheckForMail();
                yield return waiter;
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                _backButtonManager.TriggerBackButton();
            }
        }

        /// <summary>
        /// Going to the background saves at once and leaves notifications behind; coming back
        /// clears them. Nothing happens before the game has started.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!_startableManager.IsGameStarted())
            {
                return;
            }

            if (pause)
            {
                _persistenceManager.SaveGame();
                _pushNotificationManager.ScheduleNotifications();
                _gamePauseManager.TriggerOnGamePaused();
                _paused = true;
            }
            else if (_paused)
            {
                _paused = false;
                _pushNotificationManager.CancelAllNotifications();
                _gamePauseManager.TriggerOnGameResumed();
            }
        }

        private void OnApplicationQuit()
        {
            if (_startableManager.IsGameStarted())
            {
                _persistenceManager.SaveGame();
            }
            _supportManager.NotifyQuit();
        }

        /// <summary>
        /// The last save of this session; the loop stops first so it cannot save after the logout.
        /// </summary>
        public void SaveFromLogout()
        {
            _persistenceManager.StopSaveLoop();
            _persistenceManager.SaveGame();
        }
    }
}
