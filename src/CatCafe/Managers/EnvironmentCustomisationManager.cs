/*
 * Keeps the sprites of customisable environment pieces in step with the chosen floor and wall
 * items. Scene objects register by FurnitureType into six lists. UpdateFurnitureResources pushes
 * one sprite path to every object in a list, and UpdateFurniturePackResources fans a floor or wall
 * item out to its packed entrance, divider or window sprites. PreviewEnvironmentFurniture shows an
 * item and stores it in _previewFurniture without saving it. ApplyEnvironmentPreviewFurniture then
 * saves it through WorldManager, or ResetEnvironmentFurniture restores the saved item, so a
 * preview must come before either call. BuyCustomisation records a purchase and charges tokens.
 */
using UnityEngine;
using Zenject;
using System.Collections.Generic;

using CatCafe.Interfaces;
using CatCafe.Data;
using CatCafe.UI;
using CatCafe.UIControllers;
using CatCafe.Behaviours.Environment;
using CatCafe.Instances;
using CatCafe.Enums;

namespace CatCafe.Managers
{
    public class EnvironmentCustomisationManager : IGameStartable
    {
        /// <summary>
        /// Fallback sprite paths, used when a pack item gives no entrance, divider or window
        /// resource.
        /// </summary>
        private readonly string _defaultEntrance = "EntranceFloor_Wood_Dark";
        private readonly string _defaultDividers = "WoodBoard_Long";
        private readonly string _defaultWindow = "Rustic_Window";

        #region Private Fields

        /// <summary>
        /// Filled by RegisterEnvironmentObject. An object registered twice is updated twice, and an
        /// object registered after an update keeps its old sprite until the next update.
        /// </summary>
        private List<CustomisableEnvironmentObject> _floors = new List<CustomisableEnvironmentObject>();
        private List<CustomisableEnvironmentObject> _dividers = new List<CustomisableEnvironmentObject>();
        private List<CustomisableEnvironmentObject> _entranceFloors = new List<CustomisableEnvironmentObject>();
        private List<CustomisableEnvironmentObject> _walls = new List<CustomisableEnvironmentObject>();
        private List<CustomisableEnvironmentObject> _doors = new List<CustomisableEnvironmentObject>();
        private List<CustomisableEnvironmentObject> _windows = new List<CustomisableEnvironmentObject>();

        /// <summary>
        /// The item being previewed. PreviewEnvironmentFurniture sets it and
        /// ResetEnvironmentFurniture clears it. Apply and Reset dereference it, so calling either
        /// with no preview throws NullReferenceException.
        /// </summary>
        private FurnitureItemData _previewFurniture;

        #endregion

        #region Injected Fields

        private StartableManager _startableManager;
        private WorldManager _worldManager;
        private DataManager _dataManager;
        private CustomisablePreview.Factory _customisablePreviewFactory;
        private InventoryManager _inventoryManager;
        private StatisticsManager _statsManager;

        private FurnitureScrollViewController _uiScrollViewController;

        #endregion

        [Inject]
        void Initialise(
            StartableManager startableManager,
            WorldManager worldManager,
            DataManager dataManager, 
            CustomisablePreview.Factory customisablePreviewFactory,
            InventoryManager inventoryManager,
            StatisticsManager statsManager,
            FurnitureScrollViewController uiScrollViewController)
        {
            _startableManager = startableManager;
            _worldManager = worldManager;
            _dataManager = dataManager;
            _customisablePreviewFactory = customisablePreviewFactory;
            _inventoryManager = inventoryManager;
            _statsManager = statsManager;
            _uiScrollViewController = uiScrollViewController;
        }

        void Start()
        {
            _startableManager.RegisterForStartup(this);
        }

        #region Interface Methods

        public void GameStarted()
        {
            
        }

        #endregion

        /// <summary>
        /// Reads the saved floor and wall IDs from WorldManager, looks each one up, and applies it
        /// with its packed resources. SetEnvironmentFurniture writes the same IDs back.
        /// </summary>
        public void LoadCustomisations()
        {
            FurnitureItemData floorItem = _dataManager.FurnitureDB.GetByID(_worldManager.GetCustomisationID(FurnitureType.WorldFloor));
            SetEnvironmentFurniture(floorItem);

            FurnitureItemData wallItem = _dataManager.FurnitureDB.GetByID(_worldManager.GetCustomisationID(FurnitureType.WorldWall));
            SetEnvironmentFurniture(wallItem);
        }

        /// <summary>
        /// Types outside the six environment types fall through the switch, so the object is
        /// ignored.
        /// </summary>
        public void RegisterEnvironmentObject(CustomisableEnvironmentObject environmentObject, FurnitureType furnitureType)
        {
            switch (furnitureType)
            {
                case FurnitureType.WorldFloor:
                    _floors.Add(environmentObject);
                    break;

                case FurnitureType.WorldWall:
                    _walls.Add(environmentObject);
                    break;

                case FurnitureType.WorldDivider:
                    _dividers.Add(environmentObject);
                    break;

                case FurnitureType.WorldEntranceFloor:
                    _entranceFloors.Add(environmentObject);
                    break;

                case FurnitureType.WorldDoor:
                    _doors.Add(environmentObject);
                    break;

                case FurnitureType.WorldWindow:
                    _windows.Add(environmentObject);
                    break;
            }
        }

        #region Preview

        /// <summary>
        /// The item's own type gets its ID as the sprite path. A floor also drives the entrance
        /// floors from PackedResource1 and the dividers from PackedResource2, and a wall drives the
        /// windows from PackedResource1. For example, a floor whose PackedResource2 is "-" gives
        /// the dividers _defaultDividers.
        /// </summary>
        public void UpdateFurniturePackResources(FurnitureItemData furnitureItemData)
        {
            UpdateFurnitureResources(furnitureItemData.FurnitureType, furnitureItemData.ID);

            if (furnitureItemData.FurnitureType == FurnitureType.WorldFloor)
            {
                UpdateFurnitureResources(FurnitureType.WorldEntranceFloor, furnitureItemData.PackedResource1);
                UpdateFurnitureResources(FurnitureType.WorldDivider, furnitureItemData.PackedResource2);
            }
            else if (furnitureItemData.FurnitureType == FurnitureType.WorldWall)
            {
                UpdateFurnitureResources(FurnitureType.WorldWindow, furnitureItemData.PackedResource1);
            }
        }

        /// <summary>
        /// Only the divider, entrance and window cases replace a null, empty or "-" path with a
        /// default. Floor, wall and door paths go through as given.
        /// </summary>
        public void UpdateFurnitureResources(FurnitureType furnitureType,string path)
        {
            Debug.Log(path);

            List<CustomisableEnvironmentObject> updateList;

            switch (furnitureType)
            {
                case FurnitureType.WorldFloor:
                    updateList = _floors;
                    break;

                case FurnitureType.WorldWall:
                    updateList = _walls;
                    break;

                case FurnitureType.WorldDivider:
                    updateList = _dividers;
                    if (path == null || path == string.Empty || path == "-")
                    {
                        path = _defaultDividers;
                    }
                    break;

                case FurnitureType.WorldEntranceFloor:
                    updateList = _entranceFloors;
                    if (path == null || path == string.Empty || path == "-")
                    {
                        path = _defaultEntrance;
                    }
                    break;

                case FurnitureType.WorldDoor:
                    // Door updates are routed to the door list.
                    updateList = _doors;
                    break;

                case FurnitureType.WorldWindow:
                    if (path == null || path == string.Empty || path == "-")
                    {
                        path = _defaultWindow;
                    }
                    updateList = _windows;
                    break;

                // Any other type gets an empty list, so the loop below changes nothing.
                default:
                    updateList = new List<CustomisableEnvironmentObject>();
                    break;
            }

            foreach (CustomisableEnvironmentObject item in updateList)
            {
                item.SetCustomisationSprite(path);
            }
        }

        /// <summary>
        /// Nothing is written to WorldManager here, so the saved ID still names the old item;
        /// ResetEnvironmentFurniture relies on that to undo the preview. The scroll view is rebuilt
        /// so the cards reflect the new preview.
        /// </summary>
        public void PreviewEnvironmentFurniture(FurnitureItemData furnitureItemData)
        {
            _previewFurniture = furnitureItemData;

            UpdateFurniturePackResources(furnitureItemData);

            _uiScrollViewController.RebuildContents();
        }

        /// <summary>
        /// Looks up the saved ID for the previewed item's type and reapplies that item's pack. For
        /// example, previewing wall W2 while W1 is saved puts back W1 and W1's window sprite.
        /// </summary>
        public void ResetEnvironmentFurniture()
        {
            FurnitureItemData defualtFurniture = _dataManager
                .FurnitureDB.GetByID(_worldManager.GetCustomisationID(_previewFurniture.FurnitureType));

            UpdateFurniturePackResources(defualtFurniture);

            _previewFurniture = null;

            _uiScrollViewController.RebuildContents();
        }

        /// <summary>
        /// The sprites already show the preview, so only the saved ID changes. _previewFurniture is
        /// left set. The analytics event carries one entry, keyed by item name, with the furniture
        /// type as its value.
        /// </summary>
        public void ApplyEnvironmentPreviewFurniture()
        {
            _worldManager
                .SetCustomisationID(_previewFurniture.FurnitureType, _previewFurniture.ID);

            _uiScrollViewController.RebuildContents();

            Dictionary<string, string> analytics = new Dictionary<string, string>();
            analytics.Add(_previewFurniture.Name, _previewFurniture.FurnitureType.ToString());

            _statsManager.SendEvent(TrackedEvent.PlaceFurniture, analytics);
        }

        /// <summary>
        /// Saves and shows the item in one step, without touching the preview state.
        /// </summary>
        public void SetEnvironmentFurniture(FurnitureItemData furnitureItemData)
        {
            _worldManager.SetCustomisationID(furnitureItemData.FurnitureType, furnitureItemData.ID);

            UpdateFurniturePackResources(furnitureItemData);
        }

        public CustomisablePreview CreateCustomisablePreview(FurnitureItemData furnitureItemData, bool purchasePreview)
        {
            CustomisablePreview newCustomisablePreview = _customisablePreviewFactory.Create(furnitureItemData, purchasePreview);
            
            return newCustomisablePreview;
        }

        /// <summary>
        /// Adds a new instance to storage and passes the negated cost to ModifyCurrency. There is
        /// no affordability check here; CustomisablePreview checks before showing the purchase
        /// dialogue.
        /// </summary>
        public void BuyCustomisation(FurnitureItemData furniture)
        {
            _worldManager.AddFurnitureToStorage(new FurnitureInstance(furniture));
            _inventoryManager.ModifyCurrency(Currency.Tokens, -furniture.Cost);
            _uiScrollViewController.UpdateCardForID(furniture.ID);

            _statsManager.SendEvent(TrackedEvent.AcquireFurniture, null);
        }

        #endregion

        /// <summary>
        /// Gathers walls, floors, entrance floors and dividers into one list and unsets each
        /// object's sprite.
        /// </summary>
        public void UnloadCustomisationSprites()
        {
            List<CustomisableEnvironmentObject> unsetList = new List<CustomisableEnvironmentObject>();

            unsetList.AddRange(_walls);
            unsetList.AddRange(_floors);
            unsetList.AddRange(_entranceFloors);
            unsetList.AddRange(_dividers);

            foreach (CustomisableEnvironmentObject item in unsetList)
            {
                item.UnsetCustomisationSprite();
            }
        }
    }
}
