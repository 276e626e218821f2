// The start's scenes, built in code with what the game's code needs: the installers' fields, the objects the
// code expects components on and the named children it looks up.
using System.Collections.Generic;
using CatCafe.Injection;
using CatCafe.Managers;
using CatCafe;
using CatCafe.Behaviours;
using CatCafe.Behaviours.Environment;
using CatCafe.CameraControl;
using CatCafe.CustomerViewer;
using CatCafe.Enums;
using CatCafe.SnapshotSharing;
using CatCafe.UI;
using CatCafe.UI.AttentionBadge;
using CatCafe.UI.CatInfo;
using CatCafe.UI.CatInventory;
using CatCafe.UI.CustomScrollRect;
using CatCafe.UI.KittenEvent;
using CatCafe.UI.Minigame;
using CatCafe.UI.ModalDialogue;
using CatCafe.UI.Shelf;
using CatCafe.UI.UIButton;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using static Host.SceneBuilder;

namespace Host
{
    public static class Scenes
    {
        public const string LoginScene = "LoginScene";
        public const string MainScene = "MainScene";
        public const string CustomerViewer = "CustomerViewer";

        public static void Register()
        {
            ProjectContext.PrefabFactory = BuildProjectContext;
            EngineHost.RegisterScene(LoginScene, 0, BuildLoginScene);
            EngineHost.RegisterScene(MainScene, 1, BuildMainScene);
            EngineHost.RegisterScene(CustomerViewer, 2, BuildCustomerViewer);
        }

        /// <summary>
        /// The project context, with the settings of a release build: saves on the server, data from the backend; with
        /// GAME_DEVELOPMENT_BUILD=1, those of a development build, whose inspector turns the dev menu, the build
        /// information and the detailed errors on (free purchases stay off).
        /// </summary>
        static GameObject BuildProjectContext()
        {
            GameObject go = new GameObject("ProjectContext");
            go.SetActive(false);
            GlobalSettings settings = go.AddComponent<GlobalSettings>();
            settings.SaveLocally = false;
            settings.DownloadDLC = true;
            if (System.Environment.GetEnvironmentVariable("GAME_DEVELOPMENT_BUILD") == "1")
            {
                foreach (string field in new[] { "_devMenuEnabled", "_showBuildInformation", "_showDetailedErrors" })
                {
                    typeof(GlobalSettings).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(settings, true);
                }
            }
            go.AddComponent<GlobalInstaller>();
            return go;
        }

        /// <summary>Camera and event system, which every scene has.</summary>
        static void Common()
        {
            Camera camera = Object<Camera>(null, "Main Camera");
            camera.tag = "MainCamera";
            camera.orthographicSize = 5f;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Object<EventSystem>(null, "EventSystem");
        }

        static void BuildLoginScene()
        {
            Common();
            LoginInstaller installer = Object<LoginInstaller>(null, "LoginInstaller");
            Fill(installer, new[] { "DeviceAccountCardPrefab", "InputBlockerPanelPrefab" });
            installer.LoginSceneManager.gameObject.AddComponent<StartableManager>();
            Children(installer.DeviceAccountCardPrefab.transform, @"
                Button: Button Image
                Name: Text LocalizedText
                Level: Text
                CreatedOn: Text
                UpdatedOn: Text");
            Dress(installer.InputBlockerPanelPrefab.gameObject);

            Transform canvas = Object(null, "Canvas", typeof(Canvas), typeof(RectTransform)).transform;
            Transform ui = Object(canvas, "LoginUI", typeof(LoginUI)).transform;
            Children(ui, @"
                Logo: Image
                NewGameButton: Image Button
                NewGameButton/Text: Text LocalizedText
                LoginButton: Image Button
                LoginButton/Text: Text LocalizedText
                FacebookButton: Image Button
                FacebookButton/Text: Text LocalizedText
                RecoverButton: Image Button
                RecoverButton/Text: Text LocalizedText
                BackButton: Image Button
                BackButton/Text: Text LocalizedText
                HelpButton: Image Button StandaloneHelpButton
                HelpButton/HelpText: Text LocalizedText
                TroubleText: Text LocalizedText
                IDText: Text
                LoadingGameText: Text LocalizedText
                LoadingBar: LoadingBar
                LoadingBar/FillBar: Image
                LoadingBar/FileStatus: Text
                ModalLoginErrorDialoguePanel: ModalDialogueLoginScreen
                ModalLoginErrorDialoguePanel/ErrorBackground: Image
                ModalLoginErrorDialoguePanel/ModalBackground: Image
                ModalLoginErrorDialoguePanel/Title: Text
                ModalLoginErrorDialoguePanel/Description: Text
                ModalLoginErrorDialoguePanel/AcceptButton: Image Button
                ModalLoginErrorDialoguePanel/AcceptButton/Text: Text
                ModalLoginErrorDialoguePanel/CancelButton: Image Button
                ModalLoginErrorDialoguePanel/CancelButton/Text: Text
                GDPRPrivacyPanel: ModalDialogueGDPR
                GDPRPrivacyPanel/Title: Text
                GDPRPrivacyPanel/Description: Text
                GDPRPrivacyPanel/Toggle: Toggle
                GDPRPrivacyPanel/Toggle/Label: Text
                GDPRPrivacyPanel/Privacy: Image Button
                GDPRPrivacyPanel/Privacy/Text: Text
                GDPRPrivacyPanel/Submit: Image Button
                GDPRPrivacyPanel/Submit/Text: Text
                DeviceAccounts/ScrollView: ScrollRect
                DeviceAccounts/ScrollView/Viewport/Content");
            Content(ui.Find("DeviceAccounts/ScrollView"), "Viewport/Content");
            LoginJoins(installer, ui);

            Object<SceneContext>(null, "SceneContext").Installers = new List<MonoInstaller> { installer };
        }

        /// <summary>
        /// The login scene's joins that the editor makes: the account card's button calls its own card, and the login
        /// dialog's buttons carry their labels (the dialog sets its title and description only).
        /// </summary>
        static void LoginJoins(LoginInstaller installer, Transform ui)
        {
            TapToClose(installer.InputBlockerPanelPrefab);
            DeviceAccountCard card = installer.DeviceAccountCardPrefab;
            card.transform.Find("Button").GetComponent<Button>().onClick.AddPersistentListener(card, "ButtonTapped");
            ui.Find("ModalLoginErrorDialoguePanel/AcceptButton/Text").GetComponent<Text>().text = "OK";
            ui.Find("ModalLoginErrorDialoguePanel/CancelButton/Text").GetComponent<Text>().text = "Cancel";
        }

        /// <summary>The installer's fields that FromComponentInNewPrefab copies: assets, not scene objects.</summary>
        static readonly string[] MainPrefabs =
        {
            "AudioChannelPrefab", "CatInventoryCardPrefab", "CatPrefab", "CellPrefab", "CollectableUIPrefab", "CollectiblePrefab",
            "CustomerNotePrefab", "CustomerPrefab", "CustomisablePreviewPrefab", "DeliveryContentsInfoPrefab", "DeliveryRewardCard",
            "DeliverySlot", "DeliverySlotPlaceHolder", "EventRewardItem", "FloatyTextBehaviourPrefab", "FurniturePrefab",
            "GhostCollectiblePrefab", "GoalCardBase", "HighlightedEventReward", "InputBlockerPanelPrefab", "InteractiveFurnitureBehaviour",
            "LevelUpRequirementPrefab", "MinigameBrushCatPrefab", "MinigameCleanCoffeePrefab", "MinigameCleanHairballPrefab",
            "MinigameCleanPawPrintsPrefab", "MinigameGiveCatTreatPrefab", "MinigameInitiatorPrefab", "MinigameMakeCoffeePrefab",
            "MinigameMakeSaladPrefab", "MinigameMakeSmoothiePrefab", "MinigameMakeSundaePrefab", "MinigameMakeWafflesPrefab",
            "MinigameOpenCompartmentsPrefab", "NewsItemPrefab", "PriceTagPrefab", "PurchaseItemPrefab", "PurchasedShopPackPrefab",
            "ScrollRectCardPrefab", "ScrollRectCatCardPrefab", "ScrollRectFurnitureCard", "ShadowPrefab", "ShelfGamePrefab",
            "ShopCardComplexPrefab", "ShopCardPrefab", "ShopPackContentsItem", "ShopRowPrefab", "ThoughtBubblePrefab",
            "VIPThoughtBubblePrefab", "furnitureInteractionPrefab", "KittenPrefab", "KittenBoxPrefab"
        };

        /// <summary>The installer's panels that the scene holds switched off until the code shows them.</summary>
        static readonly string[] MainHidden =
        {
            "CatInfoContainer", "CatInventory", "CloseAllTooltipsContainer", "CurrencyTooltip", "DeliveryContainer",
            "DoubleRewardEventPanel", "EmailInputDialogue", "FuristasClubMembershipPanel", "GamePortalPrefab", "GoalNotification",
            "HubContainer", "InGameEventPanel", "MinigameContainer", "PurchaseMoreCurrencyPanel", "SettingsContainer", "ShelfPrefab",
            "ShopCardInformationUI", "ShopUI", "TutorialContainer", "VIPTraitUnlockFeedback"
        };

        static void BuildMainScene()
        {
            Common();
            Camera.main.gameObject.AddComponent<CameraController>();
            Object<BoxCollider2D>(Camera.main.transform, "CameraPanner", typeof(CameraPanner)).size = new Vector2(40f, 30f);
            Transform canvas = CameraCanvas("Canvas");
            MainInstaller installer = Object<MainInstaller>(null, "MainInstaller");
            Fill(installer, MainPrefabs, canvas);
            GameObject manager = installer.GameManagerInstance.gameObject;
            manager.AddComponent<StartableManager>();
            manager.AddComponent<DebugCommands>();
            manager.AddComponent<SupportManager>();
            Children(installer.GameEntitiesRoot.transform, @"
                HintsRoot: HintsRoot
                HintsRoot/TapHint: TapHint
                HintsRoot/DragHint: DragHint
                FurnitureRoot: FurnitureRoot");
            Children(installer.StatusViewCanvasInstance.transform, "ResizableCanvas/StatusPanelRoot/StatusPanel: StatusPanel");
            Children(installer.MenuPanelCanvasInstance.transform, @"
                ResizableCanvas/MenuPanelRoot/MenuPanel: MenuPanel
                ResizableCanvas/MenuPanelRoot/MenuPanel/CatInventoryButton: CatInventoryButton CustomButton
                ResizableCanvas/MenuPanelRoot/MenuPanel/FurnitureInventoryButton: FurnitureInventoryButton CustomButton");
            Children(installer.FurnitureScrollRectContainer.transform, "RecycleArea: RecycleArea");
            Children(installer.CloseAllWindowsContainer.transform, "CloseAllWindowsButton: CloseAllWindowsButton CustomButton Image");
            Children(installer.CatInfoContainer.transform, @"
                Window/CloseButton: CatInfoCloseButton CustomButton Image
                Window/NextCatButton: CustomButton Image
                Window/PreviousCatButton: CustomButton Image");
            Move(installer.SnapshotWidget, Object(null, "SnapshotCanvas", typeof(Canvas), typeof(RectTransform)).transform, "ResizableCanvas: Canvas");
            Move(installer.SideButtonsPanel, Object(null, "SideButtonsCanvas", typeof(Canvas), typeof(RectTransform)).transform, "");
            Move(installer.FurnitureScrollRectContainer, CameraCanvas("FurnitureCanvas"), "");
            // The rows of cards run along the bottom of the screen from its middle, below the waiting area, so that a card
            // is pulled upward out of its row onto the café.
            foreach (Component row in new Component[] { installer.CatSelectionScrollRectContainer, installer.FurnitureScrollRectContainer })
            {
                ((RectTransform)row.transform).anchoredPosition = new Vector2(0f, 100f - Screen.height / 2f);
            }
            // The reward screen's parts sit beside the container, below the root three levels up that it shows and hides.
            Transform rewards = Object(canvas, "DeliveryRewards").transform;
            Move(installer.DeliveryRewardContainer, rewards, "Summary/Cards");
            Children(rewards, @"
                Light
                Basket/BasketFront: Image
                Basket/BasketFront/BasketLid
                Basket/BasketFull: Image
                Basket/CardCanvas/AnimationCardHolder/CatImage: Image
                Basket/CardCanvas/AnimationCardHolder/TraitBG/TraitImage: Image
                Basket/CardCanvas/AnimationCardHolder/LevelImage/Image: Image
                Basket/CardCanvas/AnimationCardHolder/AmountOfCardsImage: Image
                Basket/CardCanvas/AnimationCardHolder/AmountOfCardsImage/AmountRarity: Image
                Basket/CardCanvas/AnimationCardHolder/AmountOfCardsImage/AmountOfCardsText: Text
                Basket/CardCanvas/AnimationCardHolder/BG/Border: Image
                Basket/CardCanvas/AnimationCardHolder/DescriptionText: Text LocalizedText
                Basket/CardCanvas/AnimationCardHolder/CatName/CatName: Text LocalizedText
                Basket/CardCanvas/AnimationCardHolder/CurrencyHolder/ImageAndTextHolder/CurrencyText: Text
                Basket/CardCanvas/AnimationCardHolder/CurrencyHolder/ImageAndTextHolder/CurrencyImage: Image
                Basket/CardCanvas/AnimationCardHolder/ApplicableCatsHolder/CatBox/PlusText
                Basket/CardCanvas/AnimationCardHolder/ApplicableCatsHolder/CatBox/Cats/Cat1: Image
                Basket/CardCanvas/AnimationCardHolder/ApplicableCatsHolder/CatBox/Cats/Cat2: Image
                Basket/CardCanvas/AnimationCardHolder/ApplicableCatsHolder/CatBox/Cats/Cat3: Image
                Basket/CardCanvas/AnimationCardHolder/MultiplierText: Text
                Close
                TapToContinue: Text TextEffects
                SwipeUpToOpen: Text TextEffects
                Fade: Image
                SpecialEffect/SpecialText: Text LocalizedText
                SpecialEffect/NewCatParticles: ParticleSystem
                SpecialEffect/EpicCatParticles: ParticleSystem
                SpecialEffect/LegendaryCatParticles: ParticleSystem
                RewardMultiplierButtons/MultiplyRewardsButton/TextParent/MultiplyRewardsText: Text LocalizedText");
            rewards.gameObject.SetActive(false);
            // The kitten event's HUD: its bar, where collected kitten currency flies to, and its button (it shows when the
            // kitten currency reaches its target).
            Children(Object<KittenEventContainer>(canvas, "KittenEventContainer").transform,
                "KittenEventHUD/KittenEventButton: KittenEventActivateButton CustomButton Image");
            Object<Camera>(null, "ScreenshotCamera").enabled = false;
            Object<StartOfGameContainer>(null, "StartOfGameContainer");
            // The dialogs' panels, which the scene holds below the dialog container, switched off until shown: each of the
            // kind its field names, or of a kind of its own; the installer's prompt is the container's.
            Dictionary<string, System.Type> panelTypes = new Dictionary<string, System.Type>
            {
                ["ModalLevelUpDialoguePanel"] = typeof(LevelUpModalPanel),
                ["CustomerBioPanel"] = typeof(CustomerBioPanel),
                ["VIPCustomerBioPanel"] = typeof(CustomerBioPanel),
                ["ModalGoalHelperDialoguePanel"] = typeof(ModalGoalHelpPanel),
                ["FirstTimePlayingDialoguePanel"] = typeof(FirstTimePlayingDialogue)
            };
            foreach (System.Reflection.FieldInfo field in typeof(ModalDialogueContainer).GetFields())
            {
                System.Type kind = panelTypes.ContainsKey(field.Name) ? panelTypes[field.Name] : field.FieldType;
                Component panel = field.FieldType == typeof(PurchaseMoreCurrencyPrompt) ? installer.PurchaseMoreCurrencyPanel
                    : Object(installer.ModalDialogueContainer.transform, field.Name, kind).GetComponent(field.FieldType);
                panel.transform.SetParent(installer.ModalDialogueContainer.transform, false);
                field.SetValue(installer.ModalDialogueContainer, panel);
                panel.gameObject.SetActive(false);
            }
            // The shop's parts that the scene holds: the detail card, the purchase failure dialogs, the club area, and the
            // status panel's shop shortcut and currency tooltip.
            installer.ShopCardInformationUI.ShopCardInformationCard = Object<ShopCardInformationCard>(installer.ShopCardInformationUI.transform, "ShopCardInformationCard");
            installer.SuccessfulPurchaseUI.Spawn = (RectTransform)Object(installer.SuccessfulPurchaseUI.transform, "Spawn", typeof(RectTransform)).transform;
            Object<FailedPurchaseUI>(canvas, "FailedPurchaseUI");
            Object<FCMShopArea>(Path(installer.ShopUI.transform, "Viewport/Content").transform, "FCMShopArea");
            Children(installer.StatusViewCanvasInstance.transform.Find("ResizableCanvas/StatusPanelRoot/StatusPanel"), @"
                HC/HCImage: CatCafe.UI.ToolTip.CurrencyTooltipTarget BoxCollider2D
                HC/ShopButton: ShopButtonOnCurrency CustomButton Image");
            // The dev menu's parts, off unless the dev menu is on; the build and analytics overlays.
            DevMenuParts(installer.DevMenuPanel.transform);
            Object<BuildInfo>(canvas, "BuildInfo");
            Object<AnalyticInfo>(canvas, "AnalyticInfo");
            List<GameObject> all = new List<GameObject>(EngineHost.Roots());
            foreach (System.Reflection.FieldInfo field in typeof(MainInstaller).GetFields())
            {
                Component prefab = field.GetValue(installer) as Component;
                if (prefab != null && System.Array.IndexOf(MainPrefabs, field.Name) >= 0)
                {
                    all.Add(prefab.gameObject);
                }
            }
            foreach (GameObject go in all)
            {
                Dress(go);
                Deserialize(go);
            }
            World(installer);
            // The furniture view's category tabs, each with the furniture types the inspector gives it.
            Transform tabs = installer.FurnitureScrollRectContainer.transform.Find("RectBody/Tabs");
            foreach (FurnitureType[] types in new[] { new[] { FurnitureType.Normal, FurnitureType.FloorObject }, new[] { FurnitureType.Rug },
                new[] { FurnitureType.Wall }, new[] { FurnitureType.WorldFloor }, new[] { FurnitureType.WorldWall } })
            {
                Object<ScrollRectTab>(tabs, types[0] + "Tab").FurnitureTypes = new List<FurnitureType>(types);
            }
            Bones(installer.CatPrefab, "root", "Body", "Head");
            Bones(installer.KittenPrefab, "root", "Body", "Head");
            Bones(installer.CustomerPrefab, "root", "Head", "Cat_Bone");
            // A delivery card shows its front; its info side is turned to by a tap.
            installer.DeliverySlot.transform.Find("DeliveryAvailable/DeliveryRoot/MoreInfo").gameObject.SetActive(false);
            // The shop cards' card and hanger and the shop row's items and width, as the inspector sets them on the prefabs;
            // the shop's background tile.
            foreach (ShopCard card in new ShopCard[] { installer.ShopCardPrefab, installer.ShopCardComplexPrefab })
            {
                card.Card = Path(card.transform, "Card");
                card.Hanger = Path(card.transform, "Hanger");
            }
            installer.ShopRowPrefab.LayoutChild = (RectTransform)Path(installer.ShopRowPrefab.transform, "Items").transform;
            installer.ShopUI.TilingBackground = (RectTransform)Path(installer.ShopUI.transform, "Viewport/Content/TilingBackground").transform;
            installer.ShopUI.TilingBackground.sizeDelta = new Vector2(0f, 400f);
            ((RectTransform)installer.ShopRowPrefab.transform).sizeDelta = new Vector2(1000f, 300f);
            // The shop's taps and settings, as the inspector wires them.
            ShopCardInformationCard infoCard = installer.ShopCardInformationUI.ShopCardInformationCard;
            infoCard.transform.Find("BuyButton").GetComponent<Button>().onClick.AddListener(infoCard.OnBuyButtonTapped);
            FCMShopArea clubArea = installer.ShopUI.GetComponentInChildren<FCMShopArea>();
            clubArea.transform.Find("MemberYES/ClaimButton").GetComponent<CustomButton>().RegisterEvent(clubArea.HandleClaimCurrencyButtonPressed);
            clubArea.transform.Find("MemberNOPE/Backing").GetComponent<CustomButton>().RegisterEvent(clubArea.HandleNopeBackingClicked);
            Transform clubButtons = installer.FuristasClubMembershipPanel.transform.Find("Container/Buttons");
            clubButtons.Find("BuySubscription").GetComponent<CustomButton>().RegisterEvent(installer.FuristasClubMembershipPanel.BuyNewSubscriptionButtonClicked);
            clubButtons.Find("Renew").GetComponent<CustomButton>().RegisterEvent(installer.FuristasClubMembershipPanel.RenewSubscriptionButtonClicked);
            ShopButtonOnCurrency hcShortcut = installer.StatusViewCanvasInstance.GetComponentInChildren<ShopButtonOnCurrency>();
            hcShortcut.typeToShortcutTo = CatCafe.Enums.ShopPackType.KittyKash;
            hcShortcut.GetComponent<CustomButton>().RegisterEvent(hcShortcut.OnTap);
            // The drag hint's hand, as its prefab's art.
            installer.GameEntitiesRoot.transform.Find("HintsRoot/DragHint/Hand").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Hints/DragHand");
            Minigames(installer);
            ShopDeliveryAndGoalJoins(installer, rewards);
            // The menu buttons' taps, as the inspector wires them.
            // What the prefabs set in the inspector: the kitten's name renderer, the customer's tag, a floaty text's lifespan
            // (the one its factory gives by default).
            installer.KittenPrefab.CatNameRenderer = installer.KittenPrefab.GetComponentInChildren<CatCafe.Animators.CatNameRenderer>(true);
            installer.CustomerPrefab.tag = "Customer";
            installer.FloatyTextBehaviourPrefab.DeathTimer = 2.5f;
            // The buttons' taps, as the inspector wires them.
            Transform menu = installer.MenuPanelCanvasInstance.transform.Find("ResizableCanvas/MenuPanelRoot/MenuPanel");
            menu.Find("CatInventoryButton").GetComponent<CustomButton>().RegisterEvent(menu.GetComponentInChildren<CatInventoryButton>().OpenCatInventory);
            menu.Find("DeliveryButton").gameObject.AddComponent<CustomButton>().RegisterEvent(menu.GetComponentInChildren<DeliveryButton>().OpenDeliveryContainer);
            menu.Find("ShopButton").gameObject.AddComponent<CustomButton>().RegisterEvent(menu.GetComponentInChildren<ShopButton>().OnTap);
            // The settings button with its support badge, and the settings panel's register button.
            GameObject settingsButton = installer.SideButtonsPanel.transform.Find("SettingsButtonRoot/Button").gameObject;
            settingsButton.AddComponent<CustomButton>().RegisterEvent(settingsButton.AddComponent<SettingsButton>().ToggleSettingsMenu);
            Object<HelpshiftAttentionBadge>(settingsButton.transform, "HelpshiftAttentionBadge");
            installer.SettingsContainer.transform.Find("Window/ScrollView/Viewport/Content/AccountDataSettings/RegisterButton").gameObject
                .AddComponent<CustomButton>().RegisterEvent(installer.SettingsContainer.OnRegisterButtonTapped);
            installer.ToDoButton.gameObject.AddComponent<CustomButton>().RegisterEvent(installer.ToDoButton.ToggleGoalMenu);
            Transform sideButtons = installer.SideButtonsPanel.transform;
            sideButtons.Find("SnapshotModeButtonRoot/Button").GetComponent<CustomButton>().RegisterEvent(sideButtons.GetComponentInChildren<CatCafe.SnapshotSharing.SnapshotModeButton>().OnClick);
            sideButtons.Find("InGameEventButtonRoot/Button").GetComponent<CustomButton>().RegisterEvent(sideButtons.GetComponentInChildren<CatCafe.UI.InGameEvent.IGEventButton>().OpenEventPanel);
            Transform hubTabs = installer.HubContainer.transform.Find("Tabs");
            hubTabs.Find("GoalTab").gameObject.AddComponent<CustomButton>().RegisterEvent(installer.HubContainer.ShowGoalView);
            hubTabs.Find("NewsTab").gameObject.AddComponent<CustomButton>().RegisterEvent(installer.HubContainer.ShowNewsView);
            menu.Find("FurnitureInventoryButton").GetComponent<CustomButton>().RegisterEvent(menu.GetComponentInChildren<FurnitureInventoryButton>().OpenFurnitureInventory);
            CloseAllWindowsButton closeAll = installer.CloseAllWindowsContainer.GetComponentInChildren<CloseAllWindowsButton>();
            closeAll.GetComponent<CustomButton>().RegisterEvent(closeAll.CloseAllWindows);
            Transform catInfo = installer.CatInfoContainer.transform.Find("Window");
            catInfo.Find("CloseButton").GetComponent<CustomButton>().RegisterEvent(catInfo.GetComponentInChildren<CatInfoCloseButton>(true).CloseCatInfo);
            catInfo.Find("NextCatButton").GetComponent<CustomButton>().RegisterEvent(installer.CatInfoContainer.GoToNextCat);
            catInfo.Find("PreviousCatButton").GetComponent<CustomButton>().RegisterEvent(installer.CatInfoContainer.GoToPreviousCat);
            canvas.Find("KittenEventContainer/KittenEventHUD/KittenEventButton").GetComponent<CustomButton>().RegisterEvent(canvas.GetComponentInChildren<KittenEventActivateButton>().ActivateKittenEvent);
            SharingVolumesAndLockSign(installer);
            TapToClose(installer.InputBlockerPanelPrefab);
            Content(installer.CatInfoContainer.transform.Find("Window/InfoBG"), "Mask/Container");
            Content(installer.ShopUI.transform, "Viewport/Content");
            installer.CatInventory.transform.Find("BG/Viewport/Content").GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            foreach (string name in MainHidden)
            {
                ((Component)typeof(MainInstaller).GetField(name).GetValue(installer)).gameObject.SetActive(false);
            }
            Object<SceneContext>(null, "SceneContext").Installers = new List<MonoInstaller> { installer };
        }

        /// <summary>
        /// The café's world, in world units (the camera shows 10 high and 5.6 wide): the first area one screen and the
        /// camera's margin wide round the origin (its lock sign stands at its right side), each later area to the right of
        /// the one before, 8 high with a wall strip along their top; the waiting area in the first area's lower part, above
        /// the rows of cards at the bottom of the screen, and the door below it; the camera's bounds round the first area,
        /// and a navigation grid and the rules of the floor and the wall over all of them; the floor and the wall whose look
        /// the player chooses.
        /// </summary>
        static void World(MainInstaller installer)
        {
            Place(installer.WorldBounds, 0f, 0f, 6.4f, 8f);
            Place(installer.CameraBounds, 0f, 0f, 7.2f, 10f);
            Place(installer.WaitingAreaBounds, 0.5f, -2.5f, 2f, 1f);
            installer.CafeDoor.transform.position = new Vector3(0f, -6.5f, 0f);
            installer.NavigationGrid.transform.position = new Vector3(6f, -1f, 0f);
            installer.NavigationGrid.GridWorldSize = new Vector2(19f, 14f);
            Transform areas = installer.ExpansionDefinitions.transform;
            Place(Object<ExpansionArea>(areas, "Expansion1"), 0f, 0f, 6.4f, 8f).ID = "EXPANSION_1";
            Place(Object<ExpansionArea>(areas, "Expansion2"), 6.2f, 0f, 6f, 8f).ID = "EXPANSION_2";
            Place(Object<ExpansionArea>(areas, "Expansion3"), 12.2f, 0f, 6f, 8f).ID = "EXPANSION_3";
            FurnitureRuleArea floor = Place(Object<FurnitureRuleArea>(installer.FurnitureBoundsGroup.transform, "Floor"), 6f, -0.5f, 19f, 7f);
            floor.Normal = floor.Rug = floor.FloorObject = true;
            Place(Object<FurnitureRuleArea>(installer.FurnitureBoundsGroup.transform, "Wall"), 6f, 3.5f, 19f, 1f).Wall = true;
            Object<CustomisableEnvironmentObject>(installer.GameEntitiesRoot.transform, "CafeFloor", typeof(SpriteRenderer)).FurnitureType = FurnitureType.WorldFloor;
            Object<CustomisableEnvironmentObject>(installer.GameEntitiesRoot.transform, "CafeWall", typeof(SpriteRenderer)).FurnitureType = FurnitureType.WorldWall;
        }

        /// <summary>
        /// The minigames' inspector values: each ingredient's number (the piece is named after it), the treat game's
        /// boxes and treat pointing at it and the treat's tag, the spill's kind of mess; the container's video and
        /// continue buttons.
        /// </summary>
        static void Minigames(MainInstaller installer)
        {
            foreach (ServeCustomerMinigame game in new ServeCustomerMinigame[] { installer.MinigameMakeCoffeePrefab, installer.MinigameMakeSaladPrefab,
                installer.MinigameMakeSundaePrefab, installer.MinigameMakeSmoothiePrefab, installer.MinigameMakeWafflesPrefab })
            {
                foreach (ServeCustomerMGDraggable piece in game.GetComponentsInChildren<ServeCustomerMGDraggable>(true))
                {
                    piece.myIngredient = (int)System.Enum.Parse(game.GetType().GetNestedType("Ingredient"), piece.name);
                }
            }
            MinigameGiveCatTreat treats = installer.MinigameGiveCatTreatPrefab;
            treats.GetComponentInChildren<TreatMGTreatBox>(true).Manager = treats;
            TreatMGDraggableTreat treat = treats.GetComponentInChildren<TreatMGDraggableTreat>(true);
            treat.Manager = treats;
            treat.gameObject.tag = "DraggableCatTreat";
            installer.MinigameCleanCoffeePrefab.GetComponentInChildren<PawPrintsMGPaws>(true).typeToClean = CleaningMGType.CoffeeSpill;
            Transform extra = installer.MinigameContainer.transform.Find("VideoMinigameExtraUI");
            extra.Find("VideoButtonHolder").GetComponent<CustomButton>().RegisterEvent(installer.MinigameContainer.VideoButtonClicked);
            extra.Find("ContinueButtonHolder").GetComponent<CustomButton>().RegisterEvent(installer.MinigameContainer.CloseButtonClicked);
        }

        /// <summary>The buttons that the dev menu joins to its commands by name.</summary>
        static readonly string[] DevMenuButtons =
        {
            "ResetGameButton", "GiveXPButton", "GiveSCButton", "GiveHCButton", "GiveFCButton", "GiveFurnitureButton", "GiveHearts",
            "LevelUpAllCats", "CheatTimeButton", "StopMinigames", "GiveAllCatsButton", "CustomerViewer", "GiveItems",
            "IntroduceVIPCustomer", "TriggerBrushMinigame", "TriggerDrinkMinigame", "TriggerPawprintsMinigame", "TriggerSaladMinigame",
            "TriggerSundaeMinigame", "TriggerSmoothieMinigame", "TriggerAdMinigame", "TriggerWaffleMinigame", "GiveCatHearts",
            "Free Delivery", "IntroduceCherry", "IntroduceSarah", "IntroduceRiley", "IntroduceJunSeo", "IntroduceJordan", "IntroduceSuzy",
            "ToggleShareIncentive", "IntroduceUniqueCustomer", "IntroduceShelby"
        };

        /// <summary>The values that the inspector gives the dev buttons' methods that take one.</summary>
        static readonly Dictionary<string, object> DevButtonValues = new Dictionary<string, object>
        {
            ["MakeMultipleModalDialogues"] = 3,
            ["CloseModal"] = false,
            ["GetError"] = true
        };

        /// <summary>
        /// The dev menu (it hides itself unless the dev menu is on): a button that opens its menu, and in the menu a button
        /// that closes it, the buttons that it joins by name, and the dev buttons and test hooks, each public method of
        /// theirs with a button named after it that calls it (the input blocker does not stop them, so the blocker's
        /// button lifts it again and the dialog's closes a dialog). Where the dev menu joins a command to that name too,
        /// the button is the game's CustomButton, which the dev menu does not join.
        /// </summary>
        static void DevMenuParts(Transform panel)
        {
            GameObject menu = Object(panel, "Menu", typeof(RectTransform));
            Object<Button>(panel, "OpenButton", typeof(Image)).onClick.AddListener(() => menu.SetActive(true));
            Object<Button>(menu.transform, "CloseButton", typeof(Image)).onClick.AddListener(() => menu.SetActive(false));
            foreach (string name in DevMenuButtons)
            {
                Object(menu.transform, name, typeof(Button), typeof(Image));
            }
            Children(menu.transform, @"
                DevButtons: ModalDevButton DeliveryDevButton ToggleInputBlockerButton StopMinigamesButton ComingSoonButton ModalDialogueButton
                Tests: GoalTests HelpshiftTests ItemGiftingTests SharingTests ShopTests");
            foreach (string holder in new[] { "DevButtons", "Tests" })
            {
                Transform hooks = menu.transform.Find(holder);
                foreach (MonoBehaviour hook in hooks.GetComponents<MonoBehaviour>())
                {
                    foreach (System.Reflection.MethodInfo method in hook.GetType().GetMethods(System.Reflection.BindingFlags.Instance
                        | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                    {
                        CustomButton.HandleButton tapped = method.GetParameters().Length == 0
                            ? (CustomButton.HandleButton)System.Delegate.CreateDelegate(typeof(CustomButton.HandleButton), hook, method)
                            : () => method.Invoke(hook, new[] { DevButtonValues[method.Name] });
                        GameObject button = Object(hooks, method.Name, typeof(Image));
                        if (System.Array.IndexOf(DevMenuButtons, method.Name) >= 0)
                        {
                            button.AddComponent<CustomButton>().RegisterEvent(tapped);
                        }
                        else
                        {
                            button.AddComponent<Button>().onClick.AddListener(tapped.Invoke);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The taps and values that the editor gives the shop, the status panel, the deliveries and the goals: the shop
        /// cards' backgrounds (a basket's card shows only its wide one); a tooltip target on each currency's icon (the
        /// icon the status panel pulses for it) and the full-screen backing that closes the tooltips; the delivery slot's
        /// card (its basket), start and hurry buttons, an info button on the card (on both its sides) and a collect button
        /// on the arrived basket, below the slot where they look for it; the reward screen's fast-forward area and close
        /// button; the goal cards' collect and help buttons, the all-goals-complete button and the tutorial card's help.
        /// </summary>
        static void ShopDeliveryAndGoalJoins(MainInstaller installer, Transform rewards)
        {
            foreach (ShopCard card in new ShopCard[] { installer.ShopCardPrefab, installer.ShopCardComplexPrefab })
            {
                foreach (string background in new[] { "NormalBackground", "SpecialBackground", "WideBackground" })
                {
                    OnTap(card, background, "OnTap");
                }
            }
            Transform status = installer.StatusViewCanvasInstance.transform.Find("ResizableCanvas/StatusPanelRoot/StatusPanel");
            Dictionary<string, Currency> icons = new Dictionary<string, Currency>
            {
                ["SC/SCImage"] = Currency.SC, ["Hearts/HeartsImage"] = Currency.Hearts, ["Tokens/TokensImage"] = Currency.Tokens, ["LevelIcon"] = Currency.XP
            };
            foreach (KeyValuePair<string, Currency> icon in icons)
            {
                Children(status, icon.Key + ": CatCafe.UI.ToolTip.CurrencyTooltipTarget BoxCollider2D");
                status.Find(icon.Key).GetComponent<CatCafe.UI.ToolTip.CurrencyTooltipTarget>().Currency = icon.Value;
            }
            CatCafe.UI.ToolTip.CloseTooltipsButton closeTooltips = Object<CatCafe.UI.ToolTip.CloseTooltipsButton>(installer.CloseAllTooltipsContainer.transform,
                "Backing", typeof(CustomButton), typeof(Image));
            closeTooltips.GetComponent<CustomButton>().RegisterEvent(closeTooltips.CloseAllTooltips);

            CatCafe.UI.Delivery.DeliverySlot slot = installer.DeliverySlot;
            Children(slot.transform, @"
                DeliveryAvailable/DeliveryRoot/InfoButton: DeliveryInfoButton Image
                DeliveryAvailable/BasketArrived: DeliveryCollectButton");
            Transform slotCard = slot.transform.Find("DeliveryAvailable/DeliveryRoot");
            OnTap(slot, "DeliveryAvailable/DeliveryRoot", "HandleInput");
            OnTap(slotCard.GetComponentInChildren<CatCafe.UI.Delivery.DeliveryStartButton>(true), ".", "OnTap");
            OnTap(slotCard.GetComponentInChildren<CatCafe.UI.Delivery.DeliverySlotButton>(true), ".", "TapDeliveryButton");
            OnTap(slotCard.GetComponentInChildren<CatCafe.UI.Delivery.DeliveryInfoButton>(true), ".", "TapDeliveryInfoButton");
            OnTap(slot.GetComponentInChildren<CatCafe.UI.Delivery.DeliveryCollectButton>(true), ".", "TapDeliveryCollectButton");
            CatCafe.UI.Delivery.DeliveryRewardFastForwardButtron fastForward = Object<CatCafe.UI.Delivery.DeliveryRewardFastForwardButtron>(rewards,
                "FastForwardButton", typeof(CustomButton), typeof(Image));
            fastForward.GetComponent<CustomButton>().RegisterEvent(fastForward.FastForwardRewardCard);
            GameObject close = rewards.Find("Close").gameObject;
            close.AddComponent<CustomButton>().RegisterEvent(close.AddComponent<RewardCloseButton>().CloseDeliveryRewardWindow);

            CatCafe.UI.Goal.GoalCardBase goalCard = installer.GoalCardBase;
            OnTap(goalCard.GetComponentInChildren<GoalCollectButton>(true), ".", "CollectReward");
            OnTap(goalCard.GetComponentInChildren<GoalHelpButton>(true), ".", "CreateHelpModal");
            CatCafe.UI.Goal.GoalView goals = installer.HubContainer.GetComponentInChildren<CatCafe.UI.Goal.GoalView>(true);
            goals.transform.Find("AllGoalsCompleteHolder/GoalCollectButtonHolder/CollectButton").gameObject.AddComponent<CustomButton>()
                .RegisterEvent(goals.CollectAllGoalsComplete);
            GoalHelpButton tutorialHelp = installer.TutorialContainer.transform.Find("Card/HelpIcon").GetComponent<GoalHelpButton>();
            tutorialHelp.gameObject.AddComponent<CustomButton>().RegisterEvent(tutorialHelp.CreateHelpModal);
        }

        /// <summary>A tap on the input blocker's panel (on the prefab, so each blocker its own) asks it to close.</summary>
        static void TapToClose(CatCafe.UI.InputBlocking.InputBlocker blocker)
        {
            blocker.transform.Find("Panel").GetComponent<Button>().onClick.AddPersistentListener(blocker, "ClosePanelWithTap");
        }

        /// <summary>
        /// A tap on the object at a path below the target (".": the target's own) calls the target's method, as the
        /// inspector sets a prefab's button: a persistent listener, so each copy calls its own copy.
        /// </summary>
        static void OnTap(Component target, string path, string method)
        {
            GameObject button = Path(target.transform, path);
            Children(button.transform, ".: CustomButton");
            Deserialize(button);
            button.GetComponent<CustomButton>()._event.AddPersistentListener(target, method);
        }

        /// <summary>
        /// The inspector's joins for sharing, the volumes and the world's edge: a shelf tile's tap (on the prefab, so each
        /// tile shows its own game), the newsletter's submit button; snapshot mode's size buttons, the shutter on the frame
        /// (hidden with it outside snapshot mode) and the share dialog's buttons; the settings' volume sliders; and the
        /// café's right-hand edge with its lock sign, which the code moves and labels.
        /// </summary>
        static void SharingVolumesAndLockSign(MainInstaller installer)
        {
            installer.ShelfGamePrefab.gameObject.AddComponent<Button>().onClick.AddPersistentListener(installer.ShelfGamePrefab, "ShowGame");
            Children(installer.EmailInputDialogue.transform, "Container/SubmitButton: Button Image");
            installer.EmailInputDialogue.transform.Find("Container/SubmitButton").GetComponent<Button>().onClick.AddListener(installer.EmailInputDialogue.HandleEmailSubmitted);
            Transform sideButtons = installer.SideButtonsPanel.transform;
            foreach (SnapshotCameraSize size in new[] { SnapshotCameraSize.Small, SnapshotCameraSize.Medium, SnapshotCameraSize.Large })
            {
                GameObject button = sideButtons.Find(size + "CameraButtonRoot/Button").gameObject;
                SnapshotCameraSizeButton sizeButton = button.AddComponent<SnapshotCameraSizeButton>();
                sizeButton.CameraSize = size;
                button.AddComponent<CustomButton>().RegisterEvent(sizeButton.ButtonClickedHandler);
            }
            SnapshotWidget widget = installer.SnapshotWidget;
            Object<CustomButton>(widget.transform, "ShutterButton", typeof(Image)).RegisterEvent(widget.SnapshotTaken);
            widget.gameObject.SetActive(false);
            SnapshotShareDialogue share = installer.ModalDialogueContainer.SnapshotShareDialogue;
            Transform shareButtons = share.transform.Find("Container/ButtonGroup");
            Children(shareButtons, @"
                TwitterButton: Button Image
                FacebookButton: Button Image
                MoreButton: Button Image
                DeviceButton: Button Image");
            shareButtons.Find("TwitterButton").GetComponent<Button>().onClick.AddListener(share.HandleTwitterButtonPressed);
            shareButtons.Find("FacebookButton").GetComponent<Button>().onClick.AddListener(share.HandleFacebookButtonPressed);
            shareButtons.Find("MoreButton").GetComponent<Button>().onClick.AddListener(share.HandleMoreButtonPressed);
            shareButtons.Find("DeviceButton").GetComponent<Button>().onClick.AddListener(share.HandleDeviceButtonPressed);
            Transform sound = installer.SettingsContainer.transform.Find("Window/ScrollView/Viewport/Content/CommunityAndSoundSettings/Sound");
            sound.Find("MusicSlider").GetComponent<Slider>().onValueChanged.AddPersistentListener(installer.SettingsContainer, "OnMusicValueChanged");
            sound.Find("SFXSlider").GetComponent<Slider>().onValueChanged.AddPersistentListener(installer.SettingsContainer, "OnSFXValueChanged");
            GameObject edge = Object(installer.GameEntitiesRoot.transform, "WorldBoundary", typeof(WorldBoundaryBehaviour));
            Dress(edge);
            Deserialize(edge);
        }

        /// <summary>
        /// A Screen Space - Camera canvas of the main camera, in the plane of the café, placed as the scene holds it (the
        /// engine keeps it in front of the camera as the camera moves): the main canvas (the game places its texts half a
        /// unit above its buttons, and its minigames' pieces meet in world units) and the furniture view's (its cards
        /// look up their place in the camera's view).
        /// </summary>
        static Transform CameraCanvas(string name)
        {
            Canvas canvas = Object<Canvas>(null, name, typeof(RectTransform));
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.planeDistance = -Camera.main.transform.position.z;
            canvas.worldCamera = Camera.main;
            Canvas.FollowCameras();
            return canvas.transform;
        }

        /// <summary>A world rectangle: centre and size in world units.</summary>
        static T Place<T>(T bounds, float x, float y, float width, float height) where T : Component
        {
            RectTransform rect = bounds.transform as RectTransform ?? bounds.gameObject.AddComponent<RectTransform>();
            rect.position = new Vector3(x, y, 0f);
            rect.sizeDelta = new Vector2(width, height);
            return bounds;
        }

        /// <summary>The customer part types that the viewer has a controller for.</summary>
        static readonly string[] ViewerPartTypes =
        {
            "Skins", "Hairstyles", "Eyes", "Brows", "Noses", "Mouths", "Beards", "Glasses", "Hats", "Shirts", "Belts",
            "Bracelets", "Pants", "Skirts", "Socks", "Shoes"
        };

        /// <summary>
        /// The dev menu's customer viewer: the manager with its part data, a customer to dress, one part controller
        /// for each part type (arrows, hide button, label), the clash list and the button back to the café.
        /// </summary>
        static void BuildCustomerViewer()
        {
            Common();
            Object<CoroutineRunner>(null, "CoroutineRunner");
            Transform canvas = Object(null, "Canvas", typeof(Canvas), typeof(RectTransform)).transform;
            CustomerViewerManager manager = Object<CustomerViewerManager>(null, "CustomerViewerManager", typeof(CustomerPartData));
            manager.CustomerPartData = manager.GetComponent<CustomerPartData>();
            manager.ViewCustomer = Object<SimpleCustomerAnimator>(null, "ViewCustomer");
            manager.ControllerContents = Object(canvas, "Controllers").transform;
            foreach (string type in ViewerPartTypes)
            {
                PartController controller = Object<PartController>(manager.ControllerContents, type);
                controller.SlavePartType = type;
                controller.CustomerViewerManager = manager;
                controller.CustomerPartData = manager.CustomerPartData;
                Children(controller.transform, @"
                    L_Arrow: ChangePartButton BoxCollider2D
                    R_Arrow: ChangePartButton BoxCollider2D
                    HideButton: Button Image
                    PartValue: Text");
                controller.transform.Find("L_Arrow").GetComponent<ChangePartButton>().PartChangeAmount = -1;
                controller.transform.Find("R_Arrow").GetComponent<ChangePartButton>().PartChangeAmount = 1;
            }
            manager.ClashContents = Object(canvas, "Clashes").transform;
            Children(manager.ClashContents, "Clash: Text");
            Children(canvas, "MiscButtons/Exit: Button Image");
            canvas.Find("MiscButtons/Exit").GetComponent<Button>().onClick.AddListener(manager.ExitCustomerViewer);
            foreach (GameObject go in EngineHost.Roots())
            {
                Dress(go);
                Deserialize(go);
            }
        }

        /// <summary>The bones that the code looks up on a prefab's skeleton, as its skeleton file would declare them.</summary>
        static void Bones(Component prefab, params string[] bones)
        {
            SkeletonAnimation skeleton = prefab.GetComponentInChildren<SkeletonAnimation>(true);
            skeleton.skeletonDataAsset = new SkeletonDataAsset { name = prefab.name + " SkeletonData", BoneNames = new List<string>(bones) };
        }

        /// <summary>A ScrollRect's content, as the inspector sets it.</summary>
        static void Content(Transform scrollRect, string path)
        {
            scrollRect.GetComponent<ScrollRect>().content = (RectTransform)scrollRect.Find(path);
        }

        /// <summary>Puts a component's object below parent, at the end of a path of new objects ("A/B: Types" or "").</summary>
        static void Move(Component component, Transform parent, string path)
        {
            if (path.Length > 0)
            {
                Children(parent, path);
                parent = SceneBuilder.Path(parent, path.Split(':')[0].Trim()).transform;
            }
            component.transform.SetParent(parent, false);
        }
    }
}
