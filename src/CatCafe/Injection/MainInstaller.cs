/*
 * Configures the Zenject container for the main scene. Scene objects and prefabs assigned in the
 * inspector are registered as singletons or handed to factories, and manager and controller
 * classes are registered for the container to build. InstallBindings binds existing components
 * first, then container-built singletons, then objects found by name under GameEntitiesRoot and
 * the canvases, then ITickable aliases, and it calls InstallFactories last. The private fields
 * carry objects found in InstallBindings over to InstallFactories, so the FurnitureRoot lookup
 * must run before the factory step. Each factory instantiates its prefab per Create call, names
 * the new GameObject and, for some, parents it under a root transform captured at install time.
 */
using UPlatform;
using CatCafe.Audio;
using CatCafe.Behaviours;
using CatCafe.Behaviours.EntityGroups;
using CatCafe.Behaviours.Environment;
using CatCafe.CameraControl;
using UnityEngine;
using Zenject;
using CatCafe.Managers;
using CatCafe.Navigation;
using CatCafe.AI;
using Runaway.Extensions;
using CatCafe.UI.Panel;
using CatCafe.UI.Dev;
using CatCafe.UIControllers;
using CatCafe.UI.CatInventory;
using CatCafe.UI.CustomScrollRect;
using CatCafe.UI.CatInfo;
using CatCafe.UI.ModalDialogue;
using CatCafe.UI.Delivery;
using CatCafe.UI.Minigame;
using CatCafe.UI.ToolTip;
using CatCafe.UI.Settings;
using CatCafe.UI.Goal;
using CatCafe.UI.InputBlocking;
using CatCafe.UI.InGameEvent;
using CatCafe.UI.CollectableUI;
using CatCafe.UI.Effects;
using CatCafe.Animators;
using CatCafe.UI;
using CatCafe.UI.Canvases;
using CatCafe.UI.Shelf;
using CatCafe.Goal;
using CatCafe.Hub;
using CatCafe.SnapshotSharing;

using Runaway.Extensions.Managers;

namespace CatCafe.Injection
{
	/// <summary>
	/// Installer that Zenject runs while building the scene container; its public fields are
	/// serialized references assigned in the Unity inspector, and InstallBindings reads them
	/// directly, so a field left empty that is dereferenced here (for example a root whose
	/// transform is read) throws during install.
	/// </summary>
	public class MainInstaller : MonoInstaller<MainInstaller>
	{
		#region Header: Entities

		/// <summary>
		/// These fields hold prefabs consumed by InstallFactories, except CafeDoor and
		/// CoroutineRunner, which are scene objects bound as singletons.
		/// </summary>
		[Header("Entities")]
		public CatBehaviour CatPrefab;
		public KittenBehaviour KittenPrefab;
		public KittenBoxBehaviour KittenBoxPrefab;
		public CustomerBehaviour CustomerPrefab;
		public FurnitureBehaviour FurniturePrefab;
		public ThoughtBubble ThoughtBubblePrefab;
		public VIPThoughtBubble VIPThoughtBubblePrefab;
		public CollectibleBehaviour CollectiblePrefab;
		public CollectableUIBehaviour CollectableUIPrefab;
		public GhostCollectibleBehaviour GhostCollectiblePrefab;
		public MinigameInitiator MinigameInitiatorPrefab;
		public FurnitureInteraction furnitureInteractionPrefab;
		public CellBehaviour CellPrefab;
		public ShadowBehaviour ShadowPrefab;
		public CatLevelUpRequirement LevelUpRequirementPrefab;
		public PriceTag PriceTagPrefab;
		/// <summary>
		/// Bound as an existing instance, so every consumer receives this exact door object rather
		/// than a copy.
		/// </summary>
		public DoorBehaviour CafeDoor;
		public CustomisablePreview CustomisablePreviewPrefab;
		public CoroutineRunner CoroutineRunner;
		/// <summary>
		/// Despite the missing Prefab suffix, this is used only as the source prefab for the
		/// InteractiveFurnitureBehaviour factory, whose instances are placed under FurnitureRoot.
		/// </summary>
		public InteractiveFurnitureBehaviour InteractiveFurnitureBehaviour;

		#endregion Header: Entities

		#region Header: Audio

		/// <summary>
		/// Prefab cloned by the AudioChannel factory; each clone is parented under AudioManager's
		/// transform.
		/// </summary>
		[Header("Audio")]
		public AudioChannel AudioChannelPrefab;

		#endregion Header: Audio

		#region Header: Entity Groups

		/// <summary>
		/// Parent transforms for spawned entities; the factory bindings read each root's transform
		/// once, at install time.
		/// </summary>
		[Header("Entity Groups")]
		public CatsRoot CatsRoot;
		public KittensRoot KittensRoot;
		public CustomersRoot CustomersRoot;
		public EffectsRoot EffectsRoot;
		public MiscInteractiblesRoot MiscInteractiblesRoot;
		/// <summary>
		/// Plain GameObject with no binding of its own; it serves only as the search root for
		/// HintsRoot and FurnitureRoot.
		/// </summary>
		public GameObject GameEntitiesRoot;

		#endregion Header: Entity Groups

		#region Header: Singleton World Entities

		/// <summary>
		/// Scene singletons bound with BindInstance, so consumers share these exact objects.
		/// </summary>
		[Header("Singleton World Entities")]
		public GameManager GameManagerInstance;
		public WorldBounds WorldBounds;
		public CameraBounds CameraBounds;
		public WaitingAreaBounds WaitingAreaBounds;
		public ExpansionDefinitions ExpansionDefinitions;
		/// <summary>
		/// Also provides the parent transform for Cell instances, through GetCellRendererStorage.
		/// </summary>
		public NavigationGrid NavigationGrid;
		/// <summary>
		/// Also parents every AudioChannel created by its factory.
		/// </summary>
		public AudioManager AudioManager;
		public FurnitureBounds FurnitureBoundsGroup;
		public DeliveryFeedback DeliveryFeedback;
		public ErrorHandlerManager ErrorHandler;
		public IAPManager IAPManager;
		public VIPTraitUnlockFeedback VIPTraitUnlockFeedback;

		#endregion Header: Singleton World Entities

		#region Header: UI Canvases

		/// <summary>
		/// StatusViewCanvasInstance is never bound; it is used only to locate StatusPanel. The
		/// other four canvases are bound as instances.
		/// </summary>
		[Header("UI Canvases")]
		public CollectableCanvas CollectableCanvasInstance;
		public StatusViewCanvas StatusViewCanvasInstance;
		public MenuPanelCanvas MenuPanelCanvasInstance;
		public PopupMenuCanvas PopupMenuCanvasInstance;
		public FloatyTextCanvas FloatyTextCanvas;

		#endregion Header: UI Canvases

		#region Header: UI Menus

		/// <summary>
		/// Both menu objects are bound as singleton instances.
		/// </summary>
		[Header("UI Menus")]
		public DevMenu DevMenuPanel;
		public SettingsContainer SettingsContainer;

		#endregion Header: UI Menus

		#region Header: UI Prefabs

		/// <summary>
		/// Fields whose names end in Prefab, plus the card, slot and reward fields, feed factories;
		/// container-style fields such as the Container, Panel and UI fields are bound directly as
		/// scene instances.
		/// </summary>
		[Header("UI Prefabs")]
		public ScrollRectCard ScrollRectCardPrefab;
		public CatCard ScrollRectCatCardPrefab;
		public FurnitureCard ScrollRectFurnitureCard;
		public DeliveryRewardCard DeliveryRewardCard;
		public CatSelectionScrollContainer CatSelectionScrollRectContainer;
		public FurnitureScrollContainer FurnitureScrollRectContainer;
		public CatInventoryCards CatInventoryCardPrefab;
		public CatInventoryContainer CatInventory;
		public CatInfoContainer CatInfoContainer;
		public ModalDialogueContainer ModalDialogueContainer;
		public DeliveryContainer DeliveryContainer;
		public DeliveryRewardContainer DeliveryRewardContainer;
		public CloseAllWindowsContainer CloseAllWindowsContainer;
		public CloseAllTooltipsContainer CloseAllTooltipsContainer;
		public FloatyTextBehaviour FloatyTextBehaviourPrefab;
		public CustomerNote CustomerNotePrefab;
		public InputBlocker InputBlockerPanelPrefab;
		public CurrencyTooltip CurrencyTooltip;
		public SoftGuidance SoftGuidance;
		public DeliverySlot DeliverySlot;
		public DeliverySlotPlaceHolder DeliverySlotPlaceHolder;

		public ShopUI ShopUI;

		public ShopCard ShopCardPrefab;
		public ShopCardComplex ShopCardComplexPrefab;
		public ShopCardInformationUI ShopCardInformationUI;
		public ShopRow ShopRowPrefab;

		public HubContainer HubContainer;

		public GoalCardBase GoalCardBase;
		public SuccessfulPurchaseUI SuccessfulPurchaseUI;
		public PurchasedShopPack PurchasedShopPackPrefab;
		public PurchaseItem PurchaseItemPrefab;
		public GamePortal GamePortalPrefab;
		/// <summary>
		/// Bound as an instance, so anything that injects Shelf receives this assigned object
		/// itself. ShelfGamePrefab, in contrast, is cloned by a factory.
		/// </summary>
		public Shelf ShelfPrefab;
		public TutorialUIContainer TutorialContainer;
		public GoalNotificationContainer GoalNotification;
		public ToDoButton ToDoButton;

		public IGEventPanel InGameEventPanel;
		public RewardItem EventRewardItem;
		public HighlightedReward HighlightedEventReward;
		public PackContentItemUI ShopPackContentsItem;

		public SnapshotWidget SnapshotWidget;

		public ShelfGame ShelfGamePrefab;
		public EmailInputDialogue EmailInputDialogue;
		public SideButtonsPanel SideButtonsPanel;
		public DeliveryContentsInfo DeliveryContentsInfoPrefab;

		public DoubleRewardEventPanel DoubleRewardEventPanel;

		public PurchaseMoreCurrencyPrompt PurchaseMoreCurrencyPanel;
		public LoadingScreenUI LoadingScreenUI;
		public NewsItem NewsItemPrefab;
		public FuristasClubMembershipPanel FuristasClubMembershipPanel;

		#endregion Header: UI Prefabs

		#region Header: Minigame Prefabs

		/// <summary>
		/// MinigameContainer is bound as an instance; each remaining field is the prefab of one
		/// minigame factory.
		/// </summary>
		[Header("Minigame Prefabs")]
		public MinigameContainer MinigameContainer;
		public MinigameBrushCat MinigameBrushCatPrefab;
		public MinigameMakeCoffee MinigameMakeCoffeePrefab;
		public MinigameCleanHairball MinigameCleanHairballPrefab;
		public MinigameCleanPawPrints MinigameCleanPawPrintsPrefab;
		public MinigameCleanCoffee MinigameCleanCoffeePrefab;
		public MinigameOpenCompartments MinigameOpenCompartmentsPrefab;
		public MinigameMakeSalad MinigameMakeSaladPrefab;
		public MinigameMakeSundae MinigameMakeSundaePrefab;
		public MinigameMakeSmoothie MinigameMakeSmoothiePrefab;
		public MinigameMakeWaffles MinigameMakeWafflesPrefab;
		public MinigameGiveCatTreat MinigameGiveCatTreatPrefab;

		#endregion Header: Minigame Prefabs

		/// <summary>
		/// Objects found by path during InstallBindings. Only _furnitureRoot is read again later,
		/// as a factory parent in InstallFactories.
		/// </summary>
		MenuPanel _menuPanel;
		FurnitureRoot _furnitureRoot;
		StatusPanel _statusPanel;
		HintsRoot _hintsRoot;
		TapHint _tapHint;

		/// <summary>
		/// Called by Zenject while it installs the container, before anything is resolved.
		/// Statement order only matters for the by-name lookups and for the final InstallFactories
		/// call; binding order does not affect resolution.
		/// </summary>
		public override void InstallBindings()
		{
			Debug.Log("Installing Bindings");
			// BindInstance registers an already existing object; AsSingle makes it the one
			// instance served for that type.
			Container.BindInstance(GameManagerInstance).AsSingle();
			Container.BindInstance(CafeDoor).AsSingle();
			Container.BindInstance(CoroutineRunner).AsSingle();
			// GetComponent returns the component on GameManager's own GameObject, so these three
			// bindings depend on that object's component layout.
			Container.BindInstance(GameManagerInstance.GetComponent<StartableManager>()).AsSingle();

			Container.BindInstance(GameManagerInstance.GetComponent<DebugCommands>()).AsSingle();
			Container.BindInstance(GameManagerInstance.GetComponent<SupportManager>()).AsSingle();

			// FromNew with AsSingle means the container constructs one instance, injecting its
			// dependencies, the first time the type is requested, and then reuses it for every
			// later request.
			Container.Bind<TimeManager>().FromNew().AsSingle();
			Container.Bind<CatManager>().FromNew().AsSingle();
			Container.Bind<CustomerManager>().FromNew().AsSingle();
			Container.Bind<InteractionManager>().FromNew().AsSingle();
			Container.Bind<PartLookupManager>().FromNew().AsSingle();
			Container.Bind<ItemSelectionScrollViewManager>().FromNew().AsSingle();
			Container.Bind<InventoryManager>().FromNew().AsSingle();
			Container.Bind<FurnitureManager>().FromNew().AsSingle();
			Container.Bind<InputBlockerManager>().FromNew().AsSingle();
			Container.Bind<ModalDialogueManager>().FromNew().AsSingle();
			Container.Bind<ThoughtBubbleManager>().FromNew().AsSingle();
			Container.Bind<DeliveryManager>().FromNew().AsSingle();
			Container.Bind<ResourceManager>().FromNew().AsSingle();
			Container.Bind<CollectibleManager>().FromNew().AsSingle();
			Container.Bind<MinigameManager>().FromNew().AsSingle();
			Container.Bind<NavigationManager>().FromNew().AsSingle();
			Container.Bind<StartOfGameManager>().FromNew().AsSingle();
			Container.Bind<ExpansionManager>().FromNew().AsSingle();
			Container.Bind<HintsManager>().FromNew().AsSingle();
			Container.Bind<PushNotificationManager>().FromNew().AsSingle();
			Container.Bind<MinigameInitiatorManager>().FromNew().AsSingle();
			Container.Bind<ItemManager>().FromNew().AsSingle();
			Container.Bind<MiniInteractionManager>().FromNew().AsSingle();
			Container.Bind<ShopManager>().FromNew().AsSingle();
			Container.Bind<StatisticsManager>().FromNew().AsSingle();
			Container.Bind<CurrencyFeedbackManager>().FromNew().AsSingle();
			Container.Bind<MenuManager>().FromNew().AsSingle();
			Container.Bind<GoalManager>().FromNew().AsSingle();
			Container.Bind<GoalCreator>().FromNew().AsSingle();
			Container.Bind<VIPManager>().FromNew().AsSingle();
			Container.Bind<GamePauseManager>().FromNew().AsSingle();
			Container.Bind<EnvironmentCustomisationManager>().FromNew().AsSingle();
			Container.Bind<LogHandlerManager>().FromNew().AsSingle();
			Container.Bind<MailboxManager>().FromNew().AsSingle();
			Container.Bind<RatePromptManager>().FromNew().AsSingle();
			Container.Bind<KittenEventManager>().FromNew().AsSingle();
			// NonLazy forces these four singletons to be created when the container initializes,
			// even if nothing injects them; the lazily bound types above are only built on demand.
			Container.Bind<MailboxUI>().FromNew().AsSingle().NonLazy();
			Container.Bind<IGEventManager>().FromNew().AsSingle().NonLazy();
			Container.Bind<SnapshotModeManager>().FromNew().AsSingle().NonLazy();
			Container.Bind<NewsManager>().FromNew().AsSingle().NonLazy();
			Container.Bind<FCMManager>().FromNew().AsSingle();

			// UI controllers follow the same pattern: plain classes built once by the container on
			// first request.
			Container.Bind<MenuPanelController>().FromNew().AsSingle();
			Container.Bind<StatusPanelController>().FromNew().AsSingle();
			Container.Bind<FurnitureScrollViewController>().FromNew().AsSingle();
			Container.Bind<CatScrollViewController>().FromNew().AsSingle();
			Container.Bind<CatInventoryController>().FromNew().AsSingle();
			Container.Bind<CatInfoController>().FromNew().AsSingle();
			Container.Bind<InputBlockerController>().FromNew().AsSingle();
			Container.Bind<ModalDialogueController>().FromNew().AsSingle();
			Container.Bind<DeliveryController>().FromNew().AsSingle();
			Container.Bind<MinigameController>().FromNew().AsSingle();
			Container.Bind<CurrencyTooltipController>().FromNew().AsSingle();
			Container.Bind<TooltipController>().FromNew().AsSingle();
			Container.Bind<SettingsController>().FromNew().AsSingle();
			Container.Bind<GoalController>().FromNew().AsSingle();
			Container.Bind<ShelfController>().FromNew().AsSingle();
			Container.Bind<ShopController>().FromNew().AsSingle();
			Container.Bind<TutorialUIController>().FromNew().AsSingle();
			Container.Bind<IGEventController>().FromNew().AsSingle();
			Container.Bind<FuristasClubMemberController>().FromNew().AsSingle();
			Container.Bind<KittenEventController>().FromNew().AsSingle();

			Container.Bind<VideoPlayer>().FromNew().AsSingle();
			// Unlike the FromNew bindings, this object is constructed immediately while
			// InstallBindings runs, not by the container on first request, and no scope call
			// follows the binding.
			Container.Bind<AssetBundleManager>().FromInstance(new AssetBundleManager());

			// Scene objects assigned in the inspector, exposed as singletons under their own
			// types.
			Container.BindInstance(WorldBounds).AsSingle();
			Container.BindInstance(FurnitureBoundsGroup).AsSingle();
			Container.BindInstance(CameraBounds).AsSingle();
			Container.BindInstance(WaitingAreaBounds).AsSingle();
			Container.BindInstance(DeliveryFeedback).AsSingle();
			Container.BindInstance(ErrorHandler).AsSingle();
			Container.BindInstance(NavigationGrid).AsSingle();
			Container.BindInstance(IAPManager).AsSingle();
			Container.BindInstance(VIPTraitUnlockFeedback).AsSingle();
			Container.BindInstance(CollectableCanvasInstance).AsSingle();
			Container.BindInstance(FloatyTextCanvas).AsSingle();

			// Hint objects are located by name in the hierarchy. TapHint and DragHint are searched
			// under HintsRoot, so HintsRoot must be found first, and renaming any of these
			// GameObjects changes what the lookup finds.
			_hintsRoot = GameEntitiesRoot.transform.SearchForNamedChild<HintsRoot>("HintsRoot");
			Container.BindInstance(_hintsRoot).AsSingle();
			_tapHint = _hintsRoot.transform.SearchForNamedChild<TapHint>("TapHint");
			Container.BindInstance(_tapHint).AsSingle();
			Container.BindInstance(_hintsRoot.transform.SearchForNamedChild<DragHint>("DragHint")).AsSingle();

			// Stored in a field because InstallFactories parents Furniture, InteractiveFurniture,
			// PriceTag and CustomisablePreview instances under it; this lookup must therefore
			// happen before InstallFactories runs.
			_furnitureRoot = GameEntitiesRoot.transform.SearchForNamedChild<FurnitureRoot>("FurnitureRoot");
			Container.BindInstance(_furnitureRoot).AsSingle();

			// The argument is a slash-separated path below each canvas, so the panels are found
			// only while that nesting stays intact.
			_statusPanel = StatusViewCanvasInstance.transform.SearchForNamedChild<StatusPanel>("ResizableCanvas/StatusPanelRoot/StatusPanel");
			_menuPanel = MenuPanelCanvasInstance.transform.SearchForNamedChild<MenuPanel>("ResizableCanvas/MenuPanelRoot/MenuPanel");


			Container.BindInstance(MenuPanelCanvasInstance).AsSingle();
			Container.BindInstance(PopupMenuCanvasInstance).AsSingle();
			Container.BindInstance(CatSelectionScrollRectContainer).AsSingle();
			Container.BindInstance(FurnitureScrollRectContainer).AsSingle();
			// RecycleArea is not an inspector field; it is found by name under the furniture
			// scroll container and bound from there.
			Container.BindInstance(FurnitureScrollRectContainer.transform.SearchForNamedChild<RecycleArea>("RecycleArea")).AsSingle();
			Container.BindInstance(_menuPanel).AsSingle();
			Container.BindInstance(_statusPanel).AsSingle();
			Container.BindInstance(DevMenuPanel).AsSingle();
			Container.BindInstance(CatInventory).AsSingle();
			Container.BindInstance(CatInfoContainer).AsSingle();
			Container.BindInstance(ModalDialogueContainer).AsSingle();
			Container.BindInstance(DeliveryContainer).AsSingle();
			Container.BindInstance(SettingsContainer).AsSingle();
			Container.BindInstance(DeliveryRewardContainer).AsSingle();
			Container.BindInstance(MinigameContainer).AsSingle();
			Container.BindInstance(CurrencyTooltip).AsSingle();
			Container.BindInstance(CloseAllWindowsContainer).AsSingle();
			Container.BindInstance(CloseAllTooltipsContainer).AsSingle();
			Container.BindInstance(ExpansionDefinitions).AsSingle();
			Container.BindInstance(SoftGuidance).AsSingle();
			Container.BindInstance(AudioManager).AsSingle();
			Container.BindInstance(ShopUI).AsSingle();
			Container.BindInstance(ShopCardInformationUI).AsSingle();
			Container.BindInstance(HubContainer).AsSingle();
			Container.BindInstance(SuccessfulPurchaseUI).AsSingle();
			// GamePortalPrefab is bound directly as an instance, so consumers receive the assigned
			// object itself and no copy is instantiated here.
			Container.BindInstance(GamePortalPrefab).AsSingle();
			Container.BindInstance(ShelfPrefab).AsSingle();
			Container.BindInstance(TutorialContainer).AsSingle();
			Container.BindInstance(GoalNotification).AsSingle();
			Container.BindInstance(ToDoButton).AsSingle();
			Container.BindInstance(InGameEventPanel).AsSingle();
			Container.BindInstance(SnapshotWidget).AsSingle();
			Container.BindInstance(EmailInputDialogue).AsSingle();
			Container.BindInstance(SideButtonsPanel).AsSingle();
			Container.BindInstance(DoubleRewardEventPanel).AsSingle();
			Container.BindInstance(PurchaseMoreCurrencyPanel).AsSingle();
			Container.BindInstance(LoadingScreenUI).AsSingle();
			Container.BindInstance(FuristasClubMembershipPanel).AsSingle();


			// Registers these managers as ITickable so Zenject's TickableManager calls their Tick
			// every frame. With AsSingle, each alias resolves to the same instance of the concrete
			// type as its FromNew binding above, so ticking does not create a second manager.
			Container.Bind<ITickable>().To<DeliveryManager>().AsSingle();
			Container.Bind<ITickable>().To<CustomerManager>().AsSingle();
			Container.Bind<ITickable>().To<CatManager>().AsSingle();
			Container.Bind<ITickable>().To<InteractionManager>().AsSingle();
			Container.Bind<ITickable>().To<MinigameManager>().AsSingle();
			Container.Bind<ITickable>().To<MiniInteractionManager>().AsSingle();
			Container.Bind<ITickable>().To<VIPManager>().AsSingle();
			// IGEventManager is both NonLazy and ticked, so it is created at startup and updated
			// each frame from then on.
			Container.Bind<ITickable>().To<IGEventManager>().AsSingle();
			Container.Bind<ITickable>().To<KittenEventManager>().AsSingle();

			// Runs last because several factories parent their instances under _furnitureRoot,
			// which is assigned above.
			InstallFactories();
		}

		/// <summary>
		/// Registers the factories that other classes inject to spawn objects at runtime. With
		/// FromComponentInNewPrefab, each Create call clones the prefab, injects the new object and
		/// returns its component of the bound type.
		/// </summary>
		void InstallFactories()
		{
			Debug.Log("Installing Factories");
			// Every spawned cat's GameObject is named Cat and placed under CatsRoot; names are not
			// unique across instances.
			Container.BindFactory<CatBehaviour, CatBehaviour.Factory>()
				.FromComponentInNewPrefab(CatPrefab)
				.WithGameObjectName("Cat")
				.UnderTransform(CatsRoot.transform);

			Container.BindFactory<KittenBehaviour, KittenBehaviour.Factory>()
				.FromComponentInNewPrefab(KittenPrefab)
				.WithGameObjectName("Kitten")
				.UnderTransform(KittensRoot.transform);

			// No UnderTransform is given, so KittenBox instances receive no parent from this
			// binding.
			Container.BindFactory<KittenBoxBehaviour, KittenBoxBehaviour.Factory>()
				.FromComponentInNewPrefab(KittenBoxPrefab)
				.WithGameObjectName("KittenBox");

			Container.BindFactory<CustomerBehaviour, CustomerBehaviour.Factory>()
				.FromComponentInNewPrefab(CustomerPrefab)
				.WithGameObjectName("Customer")
				.UnderTransform(CustomersRoot.transform);

			Container.BindFactory<FurnitureBehaviour, FurnitureBehaviour.Factory>()
				.FromComponentInNewPrefab(FurniturePrefab)
				.WithGameObjectName("Furniture")
				.UnderTransform(_furnitureRoot.transform);

			// Thought bubbles are parented under CustomersRoot, the same root as customers. VIP
			// bubbles below receive no parent.
			Container.BindFactory<ThoughtBubble, ThoughtBubble.Factory>()
				.FromComponentInNewPrefab(ThoughtBubblePrefab)
				.WithGameObjectName("ThoughtBubble")
				.UnderTransform(CustomersRoot.transform);

			Container.BindFactory<VIPThoughtBubble, VIPThoughtBubble.Factory>()
				.FromComponentInNewPrefab(VIPThoughtBubblePrefab)
				.WithGameObjectName("VIPThoughtBubble");

			Container.BindFactory<CollectibleBehaviour, CollectibleBehaviour.Factory>()
				.FromComponentInNewPrefab(CollectiblePrefab)
				.WithGameObjectName("Collectible");

			Container.BindFactory<CollectableUIBehaviour, CollectableUIBehaviour.Factory>()
				.FromComponentInNewPrefab(CollectableUIPrefab)
				.WithGameObjectName("Collectable");

			Container.BindFactory<MinigameInitiator, MinigameInitiator.Factory>()
				.FromComponentInNewPrefab(MinigameInitiatorPrefab)
				.WithGameObjectName("MinigameInitiator")
				.UnderTransform(MiscInteractiblesRoot.transform);

			Container.BindFactory<FurnitureInteraction, FurnitureInteraction.Factory>()
				.FromComponentInNewPrefab(furnitureInteractionPrefab)
				.WithGameObjectName("FurnitureInteraction");

			// GetCellRendererStorage is called once here, so every Cell goes under the transform
			// it returned at install time, even if the storage object changes later.
			Container.BindFactory<CellBehaviour, CellBehaviour.Factory>()
				.FromComponentInNewPrefab(CellPrefab)
				.WithGameObjectName("Cell")
				.UnderTransform(NavigationGrid.GetCellRendererStorage());

			Container.BindFactory<ShadowBehaviour, ShadowBehaviour.Factory>()
				.FromComponentInNewPrefab(ShadowPrefab)
				.WithGameObjectName("Shadow");

			// Bound to GhostFactory rather than a class named Factory. Its instances share the
			// GameObject name Collectible with normal collectibles, so the two cannot be told
			// apart by name in the hierarchy.
			Container.BindFactory<GhostCollectibleBehaviour, GhostCollectibleBehaviour.GhostFactory>()
				.FromComponentInNewPrefab(GhostCollectiblePrefab)
				.WithGameObjectName("Collectible");

			Container.BindFactory<CatLevelUpRequirement, CatLevelUpRequirement.Factory>()
				.FromComponentInNewPrefab(LevelUpRequirementPrefab)
				.WithGameObjectName("Requirement");

			Container.BindFactory<NewsItem, NewsItem.Factory>()
				.FromComponentInNewPrefab(NewsItemPrefab)
				.WithGameObjectName("NewsItem");

			Container.BindFactory<InteractiveFurnitureBehaviour, InteractiveFurnitureBehaviour.Factory>()
				.FromComponentInNewPrefab(InteractiveFurnitureBehaviour)
				.WithGameObjectName("InteractiveFurniture")
				.UnderTransform(_furnitureRoot.transform);

			// Price tags and customisation previews sit under FurnitureRoot along with the
			// furniture they relate to.
			Container.BindFactory<PriceTag, PriceTag.Factory>()
				.FromComponentInNewPrefab(PriceTagPrefab)
				.WithGameObjectName("PriceTag")
				.UnderTransform(_furnitureRoot.transform);

			Container.BindFactory<CustomisablePreview, CustomisablePreview.Factory>()
				.FromComponentInNewPrefab(CustomisablePreviewPrefab)
				.WithGameObjectName("CustomisablePreview")
				.UnderTransform(_furnitureRoot.transform);

			// Audio channels are created under the bound AudioManager's transform.
			Container.BindFactory<AudioChannel, AudioChannel.Factory>()
				.FromComponentInNewPrefab(AudioChannelPrefab)
				.WithGameObjectName("AudioChannel")
				.UnderTransform(AudioManager.transform);

			// UI card factories give no parent, so the caller has to reparent each card into its
			// layout after Create.
			Container.BindFactory<ScrollRectCard, ScrollRectCard.Factory>()
				.FromComponentInNewPrefab(ScrollRectCardPrefab)
				.WithGameObjectName("Card");

			Container.BindFactory<CatCard, CatCard.Factory>()
				.FromComponentInNewPrefab(ScrollRectCatCardPrefab)
				.WithGameObjectName("CatCard");

			Container.BindFactory<FurnitureCard, FurnitureCard.Factory>()
				.FromComponentInNewPrefab(ScrollRectFurnitureCard)
				.WithGameObjectName("FurnitureCard");

			Container.BindFactory<CatInventoryCards, CatInventoryCards.Factory>()
				.FromComponentInNewPrefab(CatInventoryCardPrefab)
				.WithGameObjectName("CatInventoryCard");

			Container.BindFactory<DeliveryRewardCard, DeliveryRewardCard.Factory>()
				.FromComponentInNewPrefab(DeliveryRewardCard)
				.WithGameObjectName("DeliveryRewardCard");

			// One factory per minigame type, each bound to its own prefab field. Adding a minigame
			// requires a new prefab field, a new factory binding here, and an assigned prefab.
			Container.BindFactory<MinigameBrushCat, MinigameBrushCat.Factory>()
				.FromComponentInNewPrefab(MinigameBrushCatPrefab)
				.WithGameObjectName("MinigameBrushCat");


			Container.BindFactory<MinigameMakeCoffee, MinigameMakeCoffee.Factory>()
				.FromComponentInNewPrefab(MinigameMakeCoffeePrefab)
				.WithGameObjectName("MinigameMakeCoffee");

			Container.BindFactory<MinigameCleanHairball, MinigameCleanHairball.Factory>()
				.FromComponentInNewPrefab(MinigameCleanHairballPrefab)
				.WithGameObjectName("MinigameCleanHairball");

			Container.BindFactory<MinigameCleanPawPrints, MinigameCleanPawPrints.Factory>()
				.FromComponentInNewPrefab(MinigameCleanPawPrintsPrefab)
				.WithGameObjectName("MinigameCleanPawPrints");

			Container.BindFactory<MinigameCleanCoffee, MinigameCleanCoffee.Factory>()
				.FromComponentInNewPrefab(MinigameCleanCoffeePrefab)
				.WithGameObjectName("MinigameCleanCoffee");

			Container.BindFactory<MinigameOpenCompartments, MinigameOpenCompartments.Factory>()
				.FromComponentInNewPrefab(MinigameOpenCompartmentsPrefab)
				.WithGameObjectName("MinigameOpenCompartments");

			Container.BindFactory<MinigameMakeSalad, MinigameMakeSalad.Factory>()
				.FromComponentInNewPrefab(MinigameMakeSaladPrefab)
				.WithGameObjectName("MinigameMakeSalad");

			Container.BindFactory<MinigameMakeSundae, MinigameMakeSundae.Factory>()
				.FromComponentInNewPrefab(MinigameMakeSundaePrefab)
				.WithGameObjectName("MinigameMakeSundae");

			Container.BindFactory<MinigameMakeSmoothie, MinigameMakeSmoothie.Factory>()
				.FromComponentInNewPrefab(MinigameMakeSmoothiePrefab)
				.WithGameObjectName("MinigameMakeSmoothie");

			Container.BindFactory<MinigameMakeWaffles, MinigameMakeWaffles.Factory>()
				.FromComponentInNewPrefab(MinigameMakeWafflesPrefab)
				.WithGameObjectName("MinigameMakeWaffles");

			Container.BindFactory<MinigameGiveCatTreat, MinigameGiveCatTreat.Factory>()
				.FromComponentInNewPrefab(MinigameGiveCatTreatPrefab)
				.WithGameObjectName("MinigameGiveCatTreat");

			Container.BindFactory<FloatyTextBehaviour, FloatyTextBehaviour.Factory>()
				.FromComponentInNewPrefab(FloatyTextBehaviourPrefab)
				.WithGameObjectName("FloatyText");

			// Instances are named HeartCollectablePanel instead of CustomerNote, so search the
			// hierarchy for that name.
			Container.BindFactory<CustomerNote, CustomerNote.Factory>()
				.FromComponentInNewPrefab(CustomerNotePrefab)
				.WithGameObjectName("HeartCollectablePanel");

			Container.BindFactory<ShopCard, ShopCard.Factory>()
				.FromComponentInNewPrefab(ShopCardPrefab)
				.WithGameObjectName("ShopCard");

			// ShopCardComplex instances also use the name ShopCard, identical to plain shop cards.
			Container.BindFactory<ShopCardComplex, ShopCardComplex.Factory>()
				.FromComponentInNewPrefab(ShopCardComplexPrefab)
				.WithGameObjectName("ShopCard");

			Container.BindFactory<PurchasedShopPack, PurchasedShopPack.Factory>()
				.FromComponentInNewPrefab(PurchasedShopPackPrefab)
				.WithGameObjectName("PurchasedShopPack");

			Container.BindFactory<PurchaseItem, PurchaseItem.Factory>()
				.FromComponentInNewPrefab(PurchaseItemPrefab)
				.WithGameObjectName("PurchaseItem");

			Container.BindFactory<ShopRow, ShopRow.Factory>()
				.FromComponentInNewPrefab(ShopRowPrefab)
				.WithGameObjectName("ShopRow");

			Container.BindFactory<PackContentItemUI,PackContentItemUI.Factory>()
				.FromComponentInNewPrefab(ShopPackContentsItem)
				.WithGameObjectName("ShopPackContentsItem");

			// InputBlocker panels are cloned from InputBlockerPanelPrefab, also with no parent
			// set.
			Container.BindFactory<InputBlocker, InputBlocker.Factory>()
				.FromComponentInNewPrefab(InputBlockerPanelPrefab)
				.WithGameObjectName("InputBlockerPanel");

			// With no From method, these factories construct plain C# objects with injected
			// dependencies, so no prefab or GameObject is involved.
			Container.BindFactory<CatAI, CatAI.Factory>();
			Container.BindFactory<KittenAI, KittenAI.Factory>();
			Container.BindFactory<CustomerAI, CustomerAI.Factory>();
			Container.BindFactory<CollectibleAI, CollectibleAI.Factory>();

			// Goal cards are cloned from the GoalCardBase field and named GoalCard.
			Container.BindFactory<GoalCardBase, GoalCardBase.Factory>()
						.FromComponentInNewPrefab(GoalCardBase)
						.WithGameObjectName("GoalCard");

			// Delivery slots and their placeholders each have their own prefab and factory.
			Container.BindFactory<DeliverySlot, DeliverySlot.Factory>()
				.FromComponentInNewPrefab(DeliverySlot)
				.WithGameObjectName("DeliverySlot");

			Container.BindFactory<DeliverySlotPlaceHolder, DeliverySlotPlaceHolder.Factory>()
				.FromComponentInNewPrefab(DeliverySlotPlaceHolder)
				.WithGameObjectName("DeliverySlotPlaceHolder");

			// In-game event rewards come from EventRewardItem and HighlightedEventReward.
			Container.BindFactory<RewardItem, RewardItem.Factory>()
				.FromComponentInNewPrefab(EventRewardItem)
				.WithGameObjectName("RewardItem");

			Container.BindFactory<HighlightedReward, HighlightedReward.Factory>()
				.FromComponentInNewPrefab(HighlightedEventReward)
				.WithGameObjectName("HighlightedReward");

			Container.BindFactory<ShelfGame, ShelfGame.Factory>()
				.FromComponentInNewPrefab(ShelfGamePrefab)
				.WithGameObjectName("ShelfGame");

			// The final factory; like most UI factories, it sets only the instance name.
			Container.BindFactory<DeliveryContentsInfo, DeliveryContentsInfo.Factory>()
				.FromComponentInNewPrefab(DeliveryContentsInfoPrefab)
				.WithGameObjectName("DeliveryContentsInfo");
		}
	}
}
