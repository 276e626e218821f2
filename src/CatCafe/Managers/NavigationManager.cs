/*
 * Wraps the NavigationGrid for the rest of the game. Pathfinding, random free points, reservations
 * and obstacles pass straight to the grid, while this class adds the world, waiting-area and
 * furniture bounds and the unlocked-expansion check. RebuildNavigationGrid runs on player
 * level-up: it marks the world and waiting areas walkable, blocks the border, then tags every cell
 * with its valid furniture types. It also owns the visible placement grid, rebuilding
 * CellBehaviour objects for one FurnitureArea, and recolours them when obstacles change.
 * FurnitureManager events decide which area is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CatCafe.Navigation;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Events;
using Zenject;

namespace CatCafe.Managers
{
    public class NavigationManager
    {
        public const int LayerMovableObstacle = 8;
        public const int LayerStationaryObstacle = 9;
        public const float PathfinderSize = 0.5f;
        public const float OccupiedCellRendererAlpha = 0.75f;
        public const float EmptyCellRendererAlpha = 0.5f;

        /// <summary>
        /// The cell objects currently on screen. SetGridVisible destroys and rebuilds them, and
        /// RefreshCellColors recolours them.
        /// </summary>
        private List<CellBehaviour> _cells = new List<CellBehaviour>();
        /// <summary>
        /// The area currently shown, or Undefined while the grid is hidden. SetGridVisible uses it
        /// to skip rebuilding the same area, and HandleFurnitureModeActive acts only when it is
        /// Floor.
        /// </summary>
        private FurnitureArea _currentGridArea;
        
        private DoorBehaviour _doorBehaviour;
        private WaitingAreaBounds _waitingAreaBounds;
        private WorldBounds _worldBounds;
        private FurnitureBounds _furnitureBounds;
        private NavigationGrid _navigationGrid;
        private InventoryManager _inventoryManager;
        private FurnitureManager _furnitureManager;
        private CellBehaviour.Factory _cellFactory;
        private ExpansionManager _expansionManager;


        [Inject]
        private void Initialise(WaitingAreaBounds waitingAreaBounds, WorldBounds worldBounds, FurnitureBounds furnitureBounds, NavigationGrid navigationGrid,
            InventoryManager inventoryManager, FurnitureManager furnitureManager, CellBehaviour.Factory cellFactory, ExpansionManager expansionManager)
        {
            // The door is searched for once, when this is injected. If there is none it stays
            // null, which GetDoorPosition handles.
            _doorBehaviour = GameObject.FindObjectOfType<DoorBehaviour>();
            _waitingAreaBounds = waitingAreaBounds;
            _worldBounds = worldBounds;
            _furnitureBounds = furnitureBounds;
            _navigationGrid = navigationGrid;
            _inventoryManager = inventoryManager;
            _furnitureManager = furnitureManager;
            _cellFactory = cellFactory;
            _expansionManager = expansionManager;
            
            _furnitureManager.OnFurnitureSelected += HandleFurnitureSelected;
            _furnitureManager.OnFurnitureDeselected += HandleFurnitureDeselected;
            _furnitureManager.OnFurniturePickedUp += HandleFurniturePickedUp;

            _inventoryManager.OnPlayerLevelUp += HandlePlayerLevelUp;
            _furnitureManager.OnFurnitureModeSet += HandleFurnitureModeActive;
        }

        private void HandleFurnitureSelected(object sender, FurnitureEventArgs e)
        {
            (e.FurnitureInstance.Behaviour as FurnitureBehaviour).ShowGridForThisFurniture();
        }

        private void HandleFurnitureDeselected(object sender, FurnitureEventArgs e)
        {
            // Deselecting furniture goes back to the floor grid.
            SetGridVisible(true, FurnitureArea.Floor);
        }

        private void HandleFurniturePickedUp(object sender, FurnitureEventArgs e)
        {
            (e.FurnitureInstance.Behaviour as FurnitureBehaviour).ShowGridForThisFurniture();
        }

        private void HandlePlayerLevelUp(float newLevel)
        {
            RebuildNavigationGrid();
        }

        /// <summary>
        /// Acts only while the floor grid is current. While the grid is hidden, _currentGridArea is
        /// Undefined, so turning furniture mode on does nothing here.
        /// </summary>
        private void HandleFurnitureModeActive(bool active)
        {
            if (_currentGridArea == FurnitureArea.Floor)
            {
                SetGridVisible(active, FurnitureArea.Floor);
            }
        }

        /// <summary>
        /// Walkable areas are set first, so the blocked border set afterwards wins where they
        /// overlap. Furniture tagging comes last.
        /// </summary>
        public void RebuildNavigationGrid()
        {
            Debug.Log("Rebuilding navigation grid");

            Debug.Log("Setting world bounds to walkable");
            _navigationGrid.SetNavigationStatusForCellsInBounds(_worldBounds.Bounds, NavigationState.Walkable);

            Debug.Log("Setting waiting bounds to walkable");
            _navigationGrid.SetNavigationStatusForCellsInBounds(_waitingAreaBounds.Bounds, NavigationState.Walkable);

            Debug.Log("Setting grid border to impassable");
            _navigationGrid.SetGridBorderBlocked();
            
            SetupFurnitureStatus();
        }

        /// <summary>
        /// Each cell gets its valid furniture types and IsJeffRow from FurnitureBounds, based on
        /// the cell's world position.
        /// </summary>
        public void SetupFurnitureStatus()
        {
            NavigationCell[,] cells = _navigationGrid.NavigationCells;
            for (int i = 0; i < cells.GetLength(0); i++)
            {
                for (int j = 0; j < cells.GetLength(1); j++)
                {
                    NavigationCell cell = cells[i, j];
                    cell.ValidFurniture = _furnitureBounds.GetValidFurnitureTypes(cell.WorldPosition);
                    cell.IsJeffRow = _furnitureBounds.GetIsJeffRow(cell.WorldPosition);
                }
            }
        }
        
        public NavigationPath FindDirectPathToPoint(Vector2 endPoint)
        {
            return _navigationGrid.FindDirectPath(endPoint);
        }
        
        public NavigationPath FindPathToPoint(Vector2 startPoint, Vector2 endPoint)
        {
            return _navigationGrid.FindPath(startPoint, endPoint);
        }
        
        public NavigationPath FindPathToPoint(Vector2 startPoint, Vector2 endPoint, bool nextBest)
        {
            return _navigationGrid.FindPath(startPoint, endPoint, nextBest);
        }

        /// <summary>
        /// Finds the nearest open point to startPoint, then asks the grid for a direct path to it.
        /// </summary>
        public NavigationPath PathToClosestFreePoint(Vector2 startPoint)
        {
            Vector2 freePoint = _navigationGrid.GetClosestOpenPoint(startPoint);
            return _navigationGrid.FindDirectPath(freePoint);
        }

        public Vector2 GetDoorPosition()
        {
            if (_doorBehaviour == null)
            {
                Debug.LogWarning("No door found in world!");
                // Returns Vector2.zero when there is no door, which callers cannot tell apart from
                // a door at the origin.
                return default;
            }

            return _doorBehaviour.transform.position;
        }

        public Vector2 FindRandomFreePointInBounds(Bounds bounds)
        {
            return _navigationGrid.GetRandomFreePointInBounds(bounds);
        }

        public Vector2 FindRandomPointInWorldArea()
        {
            return _navigationGrid.GetRandomFreePointInBounds(_worldBounds.Bounds);
        }

        public Vector2 FindRandomPointInWaitingArea()
        {
            return _navigationGrid.GetRandomFreePointInBounds(_waitingAreaBounds.Bounds);
        }
        
        public bool DoesFreePointInBoundsExist(Bounds bounds)
        {
            return _navigationGrid.DoesFreePointInBoundsExist(bounds);
        }
        
        public bool DoesFreePointInWaitingAreaBoundsExist()
        {
            return _navigationGrid.DoesFreePointInBoundsExist(_waitingAreaBounds.Bounds);
        }

        public bool IsPointFree(Vector2 point)
        {
            return !_navigationGrid.IsBlocked(point);
        }
        
        public void SetCellsReservedInBounds(Bounds bounds, bool reserved, int owner)
        {
            _navigationGrid.SetCellsReservedInBounds(bounds, reserved, owner);
        }
        
        /// <summary>
        /// These overloads use owner 0.
        /// </summary>
        public void SetCellsReservedInBounds(Bounds bounds, bool reserved)
        {
            SetCellsReservedInBounds(bounds, reserved, 0);
        }

        public void SetObstacleForBounds(Bounds bounds, bool active, int owner)
        {
            _navigationGrid.SetObstacleActive(bounds, active, owner);
            // Recolouring here makes any visible grid show the obstacle change at once.
            RefreshCellColors();
        }
        
        public void SetObstacleForBounds(Bounds bounds, bool active)
        {
            SetObstacleForBounds(bounds, active, 0);
        }

        public bool AreBoundsClearForObstacle(Bounds bounds, int owner, FurnitureType furnitureType)
        {
            return _navigationGrid.AreBoundsClearForObstacle(bounds, owner, furnitureType);
        }

        /// <summary>
        /// True only if the bounds centre lies in the furniture bounds and every grid cell under
        /// the bounds is in an unlocked expansion area. checkEdges is passed on to decide which
        /// cells count.
        /// </summary>
        public bool AreBoundCellsWithinUnlockedExpansionBounds(Bounds bounds, bool checkEdges = true)
        {
            if (!_furnitureBounds.IsPointInBounds(bounds.center))
            {
                return false;
            }
                            
            NavigationCell[,] gridCells = _navigationGrid.GetCellsInBounds(bounds, checkEdges);
            for (int x = 0; x < gridCells.GetLength(0); x++)
            {
                for (int y = 0; y < gridCells.GetLength(1); y++)
                {
                    NavigationCell gridCell = gridCells[x, y];
                    Vector2 cellPosition = gridCell.WorldPosition;

                    if (!_expansionManager.UnlockedAreaContains(cellPosition))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        
        public Vector2 SnapPointToGrid(Vector2 targetPoint)
        {
            return _navigationGrid.SnapPointToGrid(targetPoint);
        }

        /// <summary>
        /// Shifts an object of sizeX by sizeY cells so its cell grid lines up. It finds the pivot
        /// at the centre of the object's first cell, snaps that, and applies the same delta to
        /// targetPosition. Example: with cell size 1 and a 2x1 object at (3.2,4.1), the pivot is
        /// (3.7,4.1). If that snaps to (4,4), the delta is (0.3,-0.1) and the result is (3.5,4.0).
        /// </summary>
        public Vector2 SnapObjectToGrid(Vector2 targetPosition, int sizeX, int sizeY)
        {
            float cellSize = _navigationGrid.CellSize;
            float width = sizeX * cellSize;
            float height = sizeY * cellSize;
            
            Vector2 pivot = targetPosition + new Vector2((width/2) - (cellSize/2), (height/2) - (cellSize/2));
			
            Vector2 snappedPivot = SnapPointToGrid(pivot);
			
            Vector2 deltaSnap = snappedPivot - pivot;

            return targetPosition + deltaSnap;
        }

        
        public void SetGridVisible(bool visible)
        {
            SetGridVisible(visible, FurnitureArea.All);
        }
        
        /// <summary>
        /// Hiding always clears the cell objects. Showing the area already shown returns early
        /// without a rebuild, and showing a different area destroys the old objects and builds new
        /// ones.
        /// </summary>
        public void SetGridVisible(bool visible, FurnitureArea area)
        {
            if (!visible)
            {
                _currentGridArea = FurnitureArea.Undefined;
            }
            else
            {
                if (_currentGridArea == area)
                {
                    return;
                }
                _currentGridArea = area;
            }
            
            foreach (CellBehaviour cell in _cells)
            {
                GameObject.Destroy(cell.gameObject);
            }
            _cells.Clear();

            if (visible)
            {
                for (int x = 0; x < _navigationGrid.NavigationCells.GetLength(0); x++)
                {
                    for (int y = 0; y < _navigationGrid.NavigationCells.GetLength(1); y++)
                    {
                        NavigationCell cell = _navigationGrid.NavigationCells[x, y];
                        
                        // IsJeffRow cells are left out of the floor view only.
                        if (cell.IsJeffRow && area == FurnitureArea.Floor)
                        {
                            continue;
                        }
                        if (_expansionManager.UnlockedAreaContains(cell.WorldPosition))
                        {
                            // Cells with no valid furniture are never shown, not even for All.
                            if (cell.ValidFurniture.Count == 0)
                            {
                                continue;
                            }
                            if (area != FurnitureArea.All)
                            {
                                // The Wall view shows cells that accept wall furniture, and the
                                // Floor view shows cells that do not. All shows every unlocked
                                // cell that has any valid type.
                                if (area == FurnitureArea.Wall && !cell.ValidFurniture.Contains(FurnitureType.Wall))
                                {
                                    continue;
                                }

                                if (area == FurnitureArea.Floor && cell.ValidFurniture.Contains(FurnitureType.Wall))
                                {
                                    continue;
                                }
                            }
                            
                            CellBehaviour cellObject = _cellFactory.Create(cell);
                            
                            
                            cellObject.SetCellSize(_navigationGrid.CellSize, 0.125f);
                            // Same colour rule as RefreshCellColors: the occupied colour if the
                            // cell is blocked, otherwise the empty colour.
                            if (_navigationGrid.IsBlocked(cell))
                            {
                                cellObject.SetCellColor(new Color(0.8f, 0.1f, 0.2f, OccupiedCellRendererAlpha));
                            }
                            else
                            {
                                cellObject.SetCellColor(new Color(0.8f, 0.8f, 0.8f, EmptyCellRendererAlpha));
                            }
                            
                            _cells.Add(cellObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only recolours the existing cell objects. Changes to which cells are unlocked or valid
        /// need a SetGridVisible rebuild.
        /// </summary>
        public void RefreshCellColors()
        {
            foreach (CellBehaviour cell in _cells)
            {
                if (_navigationGrid.IsBlocked(cell.NavigationCell))
                {
                    cell.SetCellColor(new Color(0.8f, 0.1f, 0.2f, OccupiedCellRendererAlpha));
                }
                else
                {
                    cell.SetCellColor(new Color(0.8f, 0.8f, 0.8f, EmptyCellRendererAlpha));
                }
            }
        }

        public float GetCellSize()
        {
            return _navigationGrid.CellSize;
        }
    }
}
