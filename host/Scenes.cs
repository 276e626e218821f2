// The start's scenes, built in code with what the game's code needs: the installers' fields, the objects the
// code expects components on and the named children it looks up.
using System.Collections.Generic;
using CatCafe.Injection;
using CatCafe.Managers;
using CatCafe;
using CatCafe.UI;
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
        }

        /// <summary>The project context, with the settings of a release build: saves on the server, data from the backend.</summary>
        static GameObject BuildProjectContext()
        {
            GameObject go = new GameObject("ProjectContext");
            go.SetActive(false);
            GlobalSettings settings = go.AddComponent<GlobalSettings>();
            settings.SaveLocally = false;
            settings.DownloadDLC = true;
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
            installer.InputBlockerPanelPrefab.gameObject.AddComponent<Canvas>();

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
                HelpButton: Image Button
                HelpButton/HelpText: Text LocalizedText
                TroubleText: Text LocalizedText
                IDText: Text
                LoadingGameText: Text LocalizedText
                LoadingBar: LoadingBar
                LoadingBar/FillBar: Image
                LoadingBar/FileStatus: Text
                ModalLoginErrorDialoguePanel: ModalDialogueLoginScreen
                ModalLoginErrorDialoguePanel/ErrorBackground: Image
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
            ui.Find("DeviceAccounts/ScrollView").GetComponent<ScrollRect>().content = (RectTransform)ui.Find("DeviceAccounts/ScrollView/Viewport/Content");

            Object<SceneContext>(null, "SceneContext").Installers = new List<MonoInstaller> { installer };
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
            "VIPThoughtBubblePrefab", "furnitureInteractionPrefab"
        };

        static void BuildMainScene()
        {
            Common();
            Transform canvas = Object(null, "Canvas", typeof(Canvas), typeof(RectTransform)).transform;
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
            Children(installer.MenuPanelCanvasInstance.transform, "ResizableCanvas/MenuPanelRoot/MenuPanel: MenuPanel");
            Children(installer.FurnitureScrollRectContainer.transform, "RecycleArea: RecycleArea");
            Object(canvas, "SnapshotCanvas", typeof(Canvas));
            Object(canvas, "SideButtonsCanvas", typeof(Canvas));
            Object<Camera>(null, "ScreenshotCamera").enabled = false;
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
            Object<SceneContext>(null, "SceneContext").Installers = new List<MonoInstaller> { installer };
        }
    }
}
