using System.Collections.Generic;
using CatCafe.Behaviours;
using CatCafe.Behaviours.EntityGroups;
using CatCafe.Data;
using CatCafe.Events;
using CatCafe.Instances;
using CatCafe.UIControllers;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
	public class FurnitureManager
	{
		private DataManager              _dataManager;
		private WorldManager             _worldManager;
		private FurnitureBehaviour.Factory _furnitureBehaviourFactory;
		private InventoryManager         _inventoryManager;
		private StatisticsManager        _statsManager;
		private FurnitureScrollViewController _uiScrollViewController;
		private FurnitureRoot            _furnitureRoot;
		private InteractiveFurnitureBehaviour.Factory _interactiveFurniturewBehaviourFactory;

		public event FurnitureEventHandler OnFurniturePlaced;
		public event FurnitureEventHandler OnFurniturePickedUp;
		public event FurnitureEventHandler OnFurnitureSelected;
		public event FurnitureEventHandler OnFurnitureDeselected;

		private bool furnitureModeActive;
		public OnFurnitureModeSetHandler OnFurnitureModeSet;
		public delegate void OnFurnitureModeSetHandler(bool active);

		[Inject]
		private void Initialise(DataManager dataManager, WorldManager worldManager, FurnitureBehaviour.Factory furnitureBehaviourFactory, 
								InventoryManager inventoryManager, StatisticsManager statsManager,
								FurnitureScrollViewController uiScrollViewController, FurnitureRoot furnitureRoot, 
								InteractiveFurnitureBehaviour.Factory interactiveFurniturebehaviourFactory)
		{
			this._dataManager               = dataManager;
			this._worldManager              = worldManager;
			this._furnitureBehaviourFactory = furnitureBehaviourFactory;
			this._inventoryManager          = inventoryManager;
			this._statsManager              = statsManager;
			this._uiScrollViewController    = uiScrollViewController;
			this._interactiveFurniturewBehaviourFactory = interactiveFurniturebehaviourFactory;
			this._furnitureRoot             = furnitureRoot;
			// The handler is wired here, so invoking OnFurnitureModeSet updates both the flag and
			// the colliders.
			OnFurnitureModeSet += SetFurnitureModeActive;
			// After a level up, navigation on all placed furniture is refreshed.
			_inventoryManager.OnLatePlayerLevelUp += HandleLatePlayerLevelUp;
		}

		private void Furniture_OnSelected(object sender, FurnitureEventArgs e)
		{
			if (OnFurnitureSelected != null)
				OnFurnitureSelected.Invoke(this, e);
		}

		private void Furniture_OnDeselected(object sender, FurnitureEventArgs e)
		{
			if (OnFurnitureDeselected != null)
				OnFurnitureDeselected.Invoke(this, e);
		}

		private void Furniture_OnPickedUp(object sender, FurnitureEventArgs e)
		{
			if (OnFurniturePickedUp != null)
				OnFurniturePickedUp.Invoke(this, e);
		}
		
		private void Furniture_OnPlaced(object sender, FurnitureEventArgs e)
		{
			// The stats event and the card rebuild only run when something subscribes to
			// OnFurniturePlaced; with no listener, placement sends no stats.
			if (OnFurniturePlaced != null)
			{
				OnFurniturePlaced.Invoke(this, e);
				
				var Params = new Dictionary<string, string>();
				// Assumes the instance Data is a FurnitureItemData; any other type gives null here
				// and throws.
				Params.Add("VarString", (e.FurnitureInstance.Data as FurnitureItemData).FurnitureType.ToString());
				_statsManager.SendEvent(Enums.TrackedEvent.PlaceFurniture, Params);
				_uiScrollViewController.RebuildContents();
			}
		}

		public void SetFurnitureModeActive(bool active)
		{
			// Colliders are toggled only on furniture already in the world list; previews are not
			// in that list and are not touched.
			SetFurnitureInteractionEnabled(active);
			furnitureModeActive = active;
		}

		private void HandleLatePlayerLevelUp(float newLevel)
		{
			RefreshFurnitureNavigationStatus();
		}

		public void CreateLoadedFurnitureInstancesInWorld()
		{
			List<FurnitureInstance> list = _worldManager.GetAllFurnitureInWorld();

			foreach(FurnitureInstance instance in list)
			{
				var data = _dataManager.FurnitureDB.GetByID(instance.ItemID);
				instance.Data = data;
				CreateFurnitureInWorldFromInstance(instance);
			}

			// Colliders start off after loading, so furniture can't be picked up until furniture
			// mode turns them back on.
			SetFurnitureInteractionEnabled(false);
		}

		/// <summary>
		/// Sets IsInWorld and wires the behaviour events to this manager's relays before the world
		/// list is updated, so placement and selection events bubble up as coming from the manager.
		/// </summary>
		public FurnitureInstance CreateInteractiveFurnitureInWorldFromInstance(FurnitureInstance furnitureInstance)
		{
			var furnitureBehaviour = _interactiveFurniturewBehaviourFactory.Create(furnitureInstance);
			furnitureBehaviour.transform.position = new Vector2(furnitureInstance.PositionX, furnitureInstance.PositionY);
			
			furnitureInstance.IsInWorld = true;

			furnitureBehaviour.OnPickedUp += Furniture_OnPickedUp;
			furnitureBehaviour.OnPlaced   += Furniture_OnPlaced;
			furnitureBehaviour.OnSelected += Furniture_OnSelected;
			furnitureBehaviour.OnDeselected += Furniture_OnDeselected;

			if (furnitureInstance.IsPurchasePreview == false) 
			{
				_worldManager.AddFurnitureToWorld(furnitureInstance);
			}
			
			return furnitureInstance;
		}

		/// <summary>
		/// Adds the FurnitureBehaviour to the provided FurnitureInstance and places it in the world.
		/// Requires a valid data object to be assigned to the Instance.
		/// </summary>
		public FurnitureInstance CreateNormalFurnitureInWorldFromInstance(FurnitureInstance furnitureInstance)
		{			
			var furnitureBehaviour = _furnitureBehaviourFactory.Create(furnitureInstance);
			furnitureBehaviour.transform.position = new Vector2(furnitureInstance.PositionX, furnitureInstance.PositionY);

			furnitureInstance.IsInWorld = true;

			furnitureBehaviour.OnPickedUp += Furniture_OnPickedUp;
			furnitureBehaviour.OnPlaced   += Furniture_OnPlaced;
			furnitureBehaviour.OnSelected += Furniture_OnSelected;
			furnitureBehaviour.OnDeselected += Furniture_OnDeselected;

			if (furnitureInstance.IsPurchasePreview == false) 
			{
				_worldManager.AddFurnitureToWorld(furnitureInstance);
			}
			
			return furnitureInstance;
		}

		/// <summary>
		/// Data must already be set and be a FurnitureItemData, or the cast gives null and
		/// InteractionTag throws; CatInteract furniture gets the interactive behaviour.
		/// </summary>
		public FurnitureInstance CreateFurnitureInWorldFromInstance(FurnitureInstance furnitureInstance)
		{
			var data = furnitureInstance.Data as FurnitureItemData;

			if(data.InteractionTag == Enums.FurnitureInteractionType.CatInteract)
				return CreateInteractiveFurnitureInWorldFromInstance(furnitureInstance);
			else
				return CreateNormalFurnitureInWorldFromInstance(furnitureInstance);
		}

		/// <summary>
		/// Creates a new FurnitureInstance with its data and creates a FurnitureBehaviour to place it in the world.
		/// </summary>
		public FurnitureInstance CreateFurnitureInWorldFromData(FurnitureItemData furnitureData, bool isPurchasePreview)
		{
			var furnitureStorageInstance = _worldManager.GetFurnitureStorageForData(furnitureData);

			var instance = new FurnitureInstance(furnitureData);

			// A large purchase from the customizer will need to make a temporary 'fake' instance on the world - 
			// This instance will be converted into a real persistent instance from the customizer if this furniture is bought.
			if (isPurchasePreview)
			{
				// A preview skips both the storage count and AddFurnitureToWorld, so it has no
				// effect on saved state until bought.
				instance.IsPurchasePreview = true;
			}
			else
			{
				// Only a real placement takes one from storage; nothing here checks Quantity
				// first, so callers should check CanCreateFurnitureFromData, or the count can drop
				// below zero.
				furnitureStorageInstance.Quantity--;
			}

			// The CatInteract case is routed here and again in CreateFurnitureInWorldFromInstance;
			// both paths pick the same factory.
			if(furnitureData.InteractionTag == Enums.FurnitureInteractionType.CatInteract)
				return CreateInteractiveFurnitureInWorldFromInstance(instance);
			else
				return CreateFurnitureInWorldFromInstance(instance);
		}

		/// <summary>
		/// Creates a new FurnitureInstance with its data and creates a FurnitureBehaviour to place it in the world.
		/// </summary>
		public FurnitureInstance CreateFurnitureInWorldFromID(string id, bool isPurchasePreview)
		{
			var furnitureData = _dataManager.FurnitureDB.GetByID(id);
			return CreateFurnitureInWorldFromData(furnitureData, isPurchasePreview);
		}

		/// <summary>
		/// Checks to see if furniture can be created from a furniture data item.
		/// </summary>
		public bool CanCreateFurnitureFromData(FurnitureItemData furnitureData)
		{
			FurnitureStorageInstance storageInstance = _worldManager.GetFurnitureStorageForData(furnitureData);

			if(storageInstance.Quantity > 0)
				return true;
			return false;
		}

		/// <summary>
		/// Checks to see if furniture can be created from a furniture asset ID.
		/// </summary>
		public bool CanCreateFurnitureFromID(string id)
		{
			var furnitureData = _dataManager.FurnitureDB.GetByID(id);
			return CanCreateFurnitureFromData(furnitureData);
		}

		/// <summary>
		/// Checks to see if the player can afford this furniture's cost.
		/// </summary>
		public bool CanAffordFurnitureFromData(FurnitureItemData furnitureData)
		{
			return _inventoryManager.CanAfford(Enums.Currency.Tokens, furnitureData.Cost);
		}

		/// <summary>
		/// Checks to see if the player can afford the furniture with this asset ID.
		/// </summary>
		public bool CanAffordFurnitureFromID(string id)
		{
			var furnitureData = _dataManager.FurnitureDB.GetByID(id);
			return CanAffordFurnitureFromData(furnitureData);
		}

		/// <summary>
		/// Buys the item wrapped in this FurnitureInstance.
		/// </summary>
		public void BuyFurniture(FurnitureInstance furniture)
		{
			var furnitureData = (FurnitureItemData)furniture.Data;
			// Takes the cost without checking the balance, so callers should check
			// CanAffordFurnitureFromData first.
			_inventoryManager.ModifyCurrency(Enums.Currency.Tokens, -furnitureData.Cost);
			_worldManager.AddFurnitureToWorld(furniture);

			_statsManager.SendEvent(Enums.TrackedEvent.AcquireFurniture, null);

			if (OnFurniturePlaced != null)
				OnFurniturePlaced.Invoke(this, new FurnitureEventArgs(furniture, true));
		}

		/// <summary>
		/// Removes the item wrapped in this FurnitureInstance from the world.
		/// If recycle is true, furniture will be converted into tokens, and no need to readd to the world storage.
		/// If recycle is false, furniture instance will be returned to the player's storage.
		/// </summary>
		public void RemoveFurniture(FurnitureInstance furniture, bool recycle = false)
		{
			// New furniture objects that are being set up in the customizer are temporary, and will be replaced
			// with the real instances if the player buys the furniture.
			// So only their world object needs to be destroyed.
			if (!furniture.IsPurchasePreview)
			{
				// Add furniture instance back into the player's storage if they're not recycling it.
				if (!recycle)
				{
					// Get furniture storage instance.
					var storageInstance = _worldManager.GetFurnitureStorageForData((FurnitureItemData)furniture.Data);

					// Goes back to storage as a count; the instance itself is then taken off the
					// world list below.
					storageInstance.Quantity++;
				}
				else
				{
					// If recycling, give player tokens from halving the cost.
					_inventoryManager.ModifyCurrency(Enums.Currency.Tokens, GetRecycleCostForFurniture(furniture.ItemID));
				}

				// This must come after the storage or token update and before the card refresh, so
				// the card shows the new quantity.
				_worldManager.RemoveFurnitureFromWorld(furniture);
				_uiScrollViewController.UpdateCardForID(furniture.Data.ID);
			}

			// The game object is always destroyed, including for previews that never entered the
			// world list.
			Object.Destroy(furniture.Behaviour.gameObject);
		}

		/// <summary>
		/// Returns half the cost of a piece of furniture, rounded down.
		/// </summary>
		public long GetRecycleCostForFurniture(string id)
		{
			// Integer division rounds down, so a cost of 7 gives 3 tokens and a cost of 1 gives 0.
			return _dataManager.FurnitureDB.GetByID(id).Cost / 2;
		}

		/// <summary>
		/// Creates a random new furniture instance in the world.
		/// </summary>
		public FurnitureInstance CreateRandomFurnitureInWorld()
		{
			var furnitureData = _dataManager.FurnitureDB.GetRandomItem();
			return CreateFurnitureInWorldFromData(furnitureData, false);
		}

		/// <summary>
		/// [DEV] Gives the player the specified furniture instance.
		/// </summary>
		public void GiveFurniture(string id, int quantity)
		{
			var furnitureData     = _dataManager.FurnitureDB.GetByID(id);
			var furnitureInstance = new FurnitureInstance(furnitureData);
			_worldManager.AddFurnitureToStorage(furnitureInstance);
		}

		/// <summary>
		/// [DEV] Gives the player the specified furniture instance.
		/// </summary>
		public void GiveFurniture(string id)
		{
			GiveFurniture(id, 1);
		}

		/// <summary>
		/// [DEV] Gives the player every valid furniture instances.
		/// </summary>
		public void GiveAllFurniture()
		{
			// The cast throws if FurnitureDB.Items is not a List.
			var items = (List<FurnitureItemData>)_dataManager.FurnitureDB.Items;
			
			foreach(var data in items)
			{
				var furnitureInstance = new FurnitureInstance(data);
				_worldManager.AddFurnitureToStorage(furnitureInstance);
			}
		}

		public bool IsFurnitureModeActive()
		{
			return furnitureModeActive;
		}

		private void SetFurnitureInteractionEnabled(bool enabled)
		{
			List<FurnitureInstance> list = _worldManager.GetAllFurnitureInWorld();
			foreach(FurnitureInstance instance in list)
			{
				// The cast assumes every world instance already has a behaviour; one without a
				// behaviour fails here.
				var behaviour = (FurnitureBehaviour)instance.Behaviour;
				behaviour.SetColliderActive(enabled);
			}
		}

		public void CheckForNewFurniture()
		{
			foreach(var data in _dataManager.FurnitureDB.Items)
			{	
				// Check for default 'Standard' items - these need to be automatically added according
				// to player level (done by the GetFurnitureStorageForData() function).
				// Do not add events or rotational items here.
				if(data.ObtainMethod == Enums.FurnitureObtainMethod.Standard)
				{
					// The call runs only for its side effect of adding storage for newly unlocked
					// Standard items; the returned value is not used.
					_worldManager.GetFurnitureStorageForData(data);
				}
			}
		}

		/// <summary>
		/// Generates a set of default furniture for a new game.
		/// </summary>
		public void GiveNewGameFurniture(bool onlyWallDecorations)
		{
			var furnitureList = _dataManager.NewGameFurnitureDB.Items;

			foreach(var data in furnitureList)
			{
				// Find furniture data by ItemID for asset values and data.
				var furnitureData = _dataManager.FurnitureDB.GetByID(data.ItemID);

				// Convert GridPosition into a pixel position and apply to instance.
				var furnitureInstance = data.ToFurnitureInstance(furnitureData);

				// When only wall decorations are requested, skip all other furniture.
				if(onlyWallDecorations == true && furnitureData.FurnitureType != Enums.FurnitureType.Wall)
				{
					// The lookup and conversion above still run for skipped entries, so every
					// ItemID in NewGameFurnitureDB must exist in FurnitureDB.
					continue;
				}

				// Entries placed in the world are built at their converted position; the rest go
				// to storage as fresh instances without a position.
				if (furnitureInstance.IsInWorld)
				{
					// Add instance data into instance data.
					var furnitureItemData = _dataManager.FurnitureDB.GetByID(furnitureInstance.ItemID);
					furnitureInstance.Data = furnitureItemData;

					CreateFurnitureInWorldFromInstance(furnitureInstance);
				}
				else
				{
					// Add instance into world storage.
					_worldManager.AddFurnitureToStorage(new FurnitureInstance(_dataManager.FurnitureDB.GetByID(furnitureInstance.ItemID)));
				}
			}

			// The extra storage items are only given on a full new game, not when just wall
			// decorations are added.
			if(onlyWallDecorations == false)
			{
				// Add extra furniture
				_worldManager.AddFurnitureToStorage(new FurnitureInstance(_dataManager.FurnitureDB.GetByID("FURN_018"))); // Toy Lamp
				_worldManager.AddFurnitureToStorage(new FurnitureInstance(_dataManager.FurnitureDB.GetByID("FURN_023"))); // Toy Box
			}
		}

		public int GetAvailableFurnitureSpace()
		{
			return 15;
		}

		public int GetMaxFurnitureSpace()
		{
			return 20;
		}

		public int GetUsedFurnitureSpace()
		{
			return 5;
		}

		public bool CanFurnitureFitInSpace(int size)
		{
			return GetAvailableFurnitureSpace() >= size;
		}

		public void RefreshFurnitureNavigationStatus()
		{
			List<FurnitureInstance> list = _worldManager.GetAllFurnitureInWorld();
			foreach(FurnitureInstance instance in list)
			{
				var behaviour = (FurnitureBehaviour)instance.Behaviour;
				behaviour.RefreshFurnitureNavigation(true);
			}
		}

		public List<FurnitureStorageInstance> GetValidFurnitureForCustomisation()
		{
			return GetValidFurnitureForCustomisation(
				new List<Enums.FurnitureType>{ 	Enums.FurnitureType.FloorObject,
												Enums.FurnitureType.Normal,
												Enums.FurnitureType.Rug,
												Enums.FurnitureType.Wall,
												Enums.FurnitureType.WorldFloor,
												Enums.FurnitureType.WorldWall
											 });
		}

		public List<FurnitureStorageInstance> GetValidFurnitureForCustomisation(Enums.FurnitureType furnitureType)
		{
			// None and FloorObject both list Normal and FloorObject together.
			if(furnitureType == Enums.FurnitureType.None || furnitureType == Enums.FurnitureType.FloorObject)
			{
				return GetValidFurnitureForCustomisation( new List<Enums.FurnitureType>{ Enums.FurnitureType.Normal, Enums.FurnitureType.FloorObject } );
			}

			return GetValidFurnitureForCustomisation(new List<Enums.FurnitureType>{ furnitureType });
		}

		public List<FurnitureStorageInstance> GetValidFurnitureForCustomisation(List<Enums.FurnitureType> furnitureTypes)
		{
			var result = new List<FurnitureStorageInstance>();

			var fullList = _worldManager.GetAllItemsOfType(Enums.ItemType.FurnitureStorage);

			// Sorts the shared list from GetAllItemsOfType in place by DisplayOrder, so the result
			// keeps that order; every comparison looks up both items in FurnitureDB.
			fullList.Sort((ItemInstance a, ItemInstance b) => { return _dataManager.FurnitureDB.GetByID(a.ItemID).DisplayOrder.CompareTo(_dataManager.FurnitureDB.GetByID(b.ItemID).DisplayOrder); });
			
			var debug = 1;
			var level = (int)_inventoryManager.GetPlayerLevel();

			// From level 3 up, one is added before comparing with LevelUnlocked, so a level 3
			// player sees Standard items that unlock at level 4; levels 1 and 2 compare as they
			// are.
			if(level >= 3) level += debug;

			foreach(FurnitureStorageInstance furnitureStorage in fullList)
			{
				var data = _dataManager.FurnitureDB.GetByID(furnitureStorage.ItemID);

				//skip unobtainable
				if(data.ObtainMethod == Enums.FurnitureObtainMethod.None) continue;

				//skip if not in list
				if(!furnitureTypes.Contains(data.FurnitureType)) continue;

				//show if previously obtained or level is high enough / event items 
				if (data.ObtainMethod == Enums.FurnitureObtainMethod.Standard)
				{
					// A Standard item stays listed once unlocked by level or while the player
					// holds at least one, even when their level is below LevelUnlocked.
					if (level >= data.LevelUnlocked || furnitureStorage.Quantity > 0)
					{
						result.Add(furnitureStorage);
					}
				}
				else if(data.ObtainMethod == Enums.FurnitureObtainMethod.ShopRotation || data.ObtainMethod == Enums.FurnitureObtainMethod.Event)
				{
					// ShopRotation and Event items appear only while stored Quantity is above
					// zero, and any other ObtainMethod never appears.
					if(furnitureStorage.Quantity > 0)
					{
						result.Add(furnitureStorage);
					}			
				}
			}

			return result;
		}

		public FurnitureInteraction InteractableFurnitureisFree()
		{		
			// Returns the first free point in hierarchy order, of any interaction type, or null
			// when all are occupied or there are none.
			FurnitureInteraction[] points = _furnitureRoot.GetComponentsInChildren<FurnitureInteraction>();

			foreach(FurnitureInteraction p in points)
			{
				if(!p.Occupied)
					return p;
			}

			return null;
		}

		public List<FurnitureInteraction> UnoccupiedFurnitureInteractionPoints(Enums.FurnitureInteractionType interactionType)
		{
			return UnoccupiedFurnitureInteractionPoints(new List<Enums.FurnitureInteractionType>{interactionType});
		}

		public List<FurnitureInteraction> UnoccupiedFurnitureInteractionPoints(List<Enums.FurnitureInteractionType> interactionTypes)
		{
			// Searches the whole FurnitureRoot hierarchy each call; the returned list holds the
			// free points despite its local name, and is empty when none match.
			FurnitureInteraction[] points = _furnitureRoot.GetComponentsInChildren<FurnitureInteraction>();
			List<FurnitureInteraction> occupiedPoints = new List<FurnitureInteraction>();

			foreach(FurnitureInteraction p in points)
			{
				if (interactionTypes.Contains(p.InteractionType) && !p.Occupied)
				{
					occupiedPoints.Add(p);
				}
			}

			return occupiedPoints;
		}

		public void UnloadFurnitureSprites()
		{
			List<FurnitureInstance> list = _worldManager.GetAllFurnitureInWorld();
			foreach (var instance in list)
			{
				// Instances without a behaviour are skipped here, unlike in the other loops over
				// world furniture.
				if(instance.Behaviour != null)
				{
				var behaviour = (FurnitureBehaviour)instance.Behaviour;
				behaviour.UnloadResource();
				}
			}
		}
	}
}
