using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;

namespace CatCafe.Navigation
{
    /// <summary>
    /// Square cells of CellSize covering GridWorldSize around this transform. A cell is blocked
    /// when its state is not Walkable (the border, or an area marked so), when an obstacle covers
    /// it, or when an agent has reserved it. Obstacles and reservations are kept per owner id, so
    /// removing one owner leaves the others in place.
    /// </summary>
    public class NavigationGrid : MonoBehaviour
    {
        public float CellSize = NavigationManager.PathfinderSize;
        public Vector2 GridWorldSize = new Vector2(24f, 12f);
        public HeuristicMethod HeuristicMethod = HeuristicMethod.Diagonal;

        public NavigationCell[,] NavigationCells { get; private set; }

        private Vector2 _origin;
        private Transform _cellRendererStorage;
        private readonly Dictionary<NavigationCell, List<int>> _obstacleOwners = new Dictionary<NavigationCell, List<int>>();

        /// <summary>
        /// Every cell starts Walkable except the outer ring, which is blocked.
        /// </summary>
        private void Awake()
        {
            int columns = Mathf.Max(1, Mathf.RoundToInt(GridWorldSize.x / CellSize));
            int rows = Mathf.Max(1, Mathf.RoundToInt(GridWorldSize.y / CellSize));
            _origin = (Vector2)transform.position - new Vector2(columns, rows) * (CellSize / 2f);

            NavigationCells = new NavigationCell[columns, rows];
            for (int x = 0; x < columns; x++)
            {
                for (int y = 0; y < rows; y++)
                {
                    NavigationCell cell = new NavigationCell();
                    cell.GridPosition = new GridPosition(x, y);
                    cell.WorldPosition = _origin + new Vector2((x + 0.5f) * CellSize, (y + 0.5f) * CellSize);
                    NavigationCells[x, y] = cell;
                }
            }

            SetGridBorderBlocked();
        }

        /// <summary>
        /// The parent for the grid overlay cells; made on first use, as the installer asks for it
        /// before this object's Awake.
        /// </summary>
        public Transform GetCellRendererStorage()
        {
            if (_cellRendererStorage == null)
            {
                _cellRendererStorage = new GameObject("CellRendererStorage").transform;
                _cellRendererStorage.SetParent(transform, false);
            }

            return _cellRendererStorage;
        }

        #region Cells

        public bool IsBlocked(Vector2 point)
        {
            NavigationCell cell = GetCell(point);
            return cell == null || IsBlocked(cell);
        }

        public bool IsBlocked(NavigationCell cell)
        {
            return cell.NavigationState != NavigationState.Walkable || cell.IsObstacle || cell.HasAnyOwner();
        }

        /// <summary>
        /// The centre of the cell nearest to the point; points off the grid go to its edge.
        /// </summary>
        public Vector2 SnapPointToGrid(Vector2 point)
        {
            return GetClosestCell(point).WorldPosition;
        }

        /// <summary>
        /// With checkEdges every cell the bounds touch counts; without it only the cells whose
        /// centre lies inside the bounds. Cells off the grid are left out.
        /// </summary>
        public NavigationCell[,] GetCellsInBounds(Bounds bounds, bool checkEdges)
        {
            int firstX, lastX, firstY, lastY;
            GetIndexRange(bounds.min.x - _origin.x, bounds.max.x - _origin.x, NavigationCells.GetLength(0), checkEdges, out firstX, out lastX);
            GetIndexRange(bounds.min.y - _origin.y, bounds.max.y - _origin.y, NavigationCells.GetLength(1), checkEdges, out firstY, out lastY);

            NavigationCell[,] cells = new NavigationCell[Mathf.Max(0, lastX - firstX + 1), Mathf.Max(0, lastY - firstY + 1)];
            for (int x = 0; x < cells.GetLength(0); x++)
            {
                for (int y = 0; y < cells.GetLength(1); y++)
                {
                    cells[x, y] = NavigationCells[firstX + x, firstY + y];
                }
            }

            return cells;
        }

        public void SetNavigationStatusForCellsInBounds(Bounds bounds, NavigationState state)
        {
            foreach (NavigationCell cell in GetCellsInBounds(bounds, false))
            {
                cell.NavigationState = state;
            }
        }

        public void SetGridBorderBlocked()
        {
            int columns = NavigationCells.GetLength(0);
            int rows = NavigationCells.GetLength(1);
            for (int x = 0; x < columns; x++)
            {
                NavigationCells[x, 0].NavigationState = NavigationState.Blocked;
                NavigationCells[x, rows - 1].NavigationState = NavigationState.Blocked;
            }

            for (int y = 0; y < rows; y++)
            {
                NavigationCells[0, y].NavigationState = NavigationState.Blocked;
                NavigationCells[columns - 1, y].NavigationState = NavigationState.Blocked;
            }
        }

        public void SetCellsReservedInBounds(Bounds bounds, bool reserved, int owner)
        {
            foreach (NavigationCell cell in GetCellsInBounds(bounds, false))
            {
                if (reserved)
                {
                    cell.AddOwner(owner);
                }
                else
                {
                    cell.RemoveOwner(owner);
                }
            }
        }

        public void SetObstacleActive(Bounds bounds, bool active, int owner)
        {
            foreach (NavigationCell cell in GetCellsInBounds(bounds, false))
            {
                List<int> owners;
                if (!_obstacleOwners.TryGetValue(cell, out owners))
                {
                    owners = new List<int>();
                    _obstacleOwners[cell] = owners;
                }

                owners.Remove(owner);
                if (active)
                {
                    owners.Add(owner);
                }

                cell.IsObstacle = owners.Count > 0;
            }
        }

        /// <summary>
        /// True when the bounds cover at least one cell and every covered cell allows this
        /// furniture type and holds no other owner's obstacle. Rugs lie under everything, so for
        /// them other obstacles do not matter.
        /// </summary>
        public bool AreBoundsClearForObstacle(Bounds bounds, int owner, FurnitureType furnitureType)
        {
            NavigationCell[,] cells = GetCellsInBounds(bounds, false);
            if (cells.Length == 0)
            {
                return false;
            }

            foreach (NavigationCell cell in cells)
            {
                if (!cell.ValidFurniture.Contains(furnitureType))
                {
                    return false;
                }

                List<int> owners;
                if (furnitureType != FurnitureType.Rug && _obstacleOwners.TryGetValue(cell, out owners) && owners.Exists(i => i != owner))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Free points

        public bool DoesFreePointInBoundsExist(Bounds bounds)
        {
            foreach (NavigationCell cell in GetCellsInBounds(bounds, false))
            {
                if (!IsBlocked(cell))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The centre of a random free cell inside the bounds, or the bounds' centre when none is
        /// free.
        /// </summary>
        public Vector2 GetRandomFreePointInBounds(Bounds bounds)
        {
            List<NavigationCell> freeCells = new List<NavigationCell>();
            foreach (NavigationCell cell in GetCellsInBounds(bounds, false))
            {
                if (!IsBlocked(cell))
                {
                    freeCells.Add(cell);
                }
            }

            return freeCells.Count > 0 ? freeCells.RandomItem().WorldPosition : (Vector2)bounds.center;
        }

        /// <summary>
        /// The point itself when its cell is free, else the centre of the nearest free cell (the
        /// point again if no cell is free).
        /// </summary>
        public Vector2 GetClosestOpenPoint(Vector2 point)
        {
            if (!IsBlocked(point))
            {
                return point;
            }

            Vector2 closestPoint = point;
            float closestDistance = float.MaxValue;
            foreach (NavigationCell cell in NavigationCells)
            {
                float distance = (cell.WorldPosition - point).sqrMagnitude;
                if (distance < closestDistance && !IsBlocked(cell))
                {
                    closestDistance = distance;
                    closestPoint = cell.WorldPosition;
                }
            }

            return closestPoint;
        }

        #endregion

        #region Paths

        /// <summary>
        /// Straight to the point, ignoring the grid.
        /// </summary>
        public NavigationPath FindDirectPath(Vector2 endPoint)
        {
            return new NavigationPath(new List<Vector2> { endPoint });
        }

        public NavigationPath FindPath(Vector2 startPoint, Vector2 endPoint)
        {
            return FindPath(startPoint, endPoint, false);
        }

        /// <summary>
        /// A* over the free cells, with HeuristicMethod: Manhattan moves in four directions,
        /// Diagonal in eight without cutting blocked corners. The path runs through the centres of
        /// the cells after the start cell and ends exactly on endPoint. When the end cell is
        /// blocked or cannot be reached, the result is null, or with nextBest a path to the
        /// reachable cell nearest the end, from which the last step goes straight to endPoint.
        /// </summary>
        public NavigationPath FindPath(Vector2 startPoint, Vector2 endPoint, bool nextBest)
        {
            NavigationCell start = GetClosestCell(startPoint);
            NavigationCell end = GetClosestCell(endPoint);
            if (IsBlocked(end) && !nextBest)
            {
                return null;
            }

            foreach (NavigationCell cell in NavigationCells)
            {
                cell.ResetCell();
            }

            List<NavigationCell> open = new List<NavigationCell> { start };
            HashSet<NavigationCell> opened = new HashSet<NavigationCell> { start };
            HashSet<NavigationCell> closed = new HashSet<NavigationCell>();
            start.CalcHeuristic(end, HeuristicMethod);
            NavigationCell best = start;

            while (open.Count > 0)
            {
                NavigationCell current = open[0];
                foreach (NavigationCell cell in open)
                {
                    if (cell.Score < current.Score)
                    {
                        current = cell;
                    }
                }

                if (current.Heuristic < best.Heuristic)
                {
                    best = current;
                }

                if (current == end)
                {
                    break;
                }

                open.Remove(current);
                closed.Add(current);
                OpenNeighbours(current, end, open, opened, closed);
            }

            if (best != end && !nextBest)
            {
                return null;
            }

            List<NavigationCell> cells = new List<NavigationCell>();
            for (NavigationCell cell = best; cell != start; cell = cell.Parent)
            {
                cells.Insert(0, cell);
            }

            NavigationPath path = new NavigationPath(cells);
            if (best == end && cells.Count > 0)
            {
                path.StripLastPoint();
            }
            path.AppendPoint(endPoint);

            return path;
        }

        private void OpenNeighbours(NavigationCell current, NavigationCell end, List<NavigationCell> open, HashSet<NavigationCell> opened, HashSet<NavigationCell> closed)
        {
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    bool diagonal = dx != 0 && dy != 0;
                    if ((dx == 0 && dy == 0) || (diagonal && HeuristicMethod == HeuristicMethod.Manhattan))
                    {
                        continue;
                    }

                    NavigationCell neighbour = GetCellAt(current.GridPosition.AddDelta(dx, dy));
                    if (neighbour == null || closed.Contains(neighbour) || IsBlocked(neighbour))
                    {
                        continue;
                    }

                    if (diagonal && (IsBlockedAt(current.GridPosition.AddDelta(dx, 0)) || IsBlockedAt(current.GridPosition.AddDelta(0, dy))))
                    {
                        continue;
                    }

                    float cost = current.Cost + (diagonal ? GridPosition.Sqrt2 : 1f);
                    if (opened.Contains(neighbour))
                    {
                        if (cost >= neighbour.Cost)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        open.Add(neighbour);
                        opened.Add(neighbour);
                    }

                    neighbour.Parent = current;
                    neighbour.Cost = cost;
                    neighbour.CalcHeuristic(end, HeuristicMethod);
                }
            }
        }

        #endregion

        #region Lookup

        private NavigationCell GetCell(Vector2 point)
        {
            return GetCellAt(new GridPosition(Mathf.FloorToInt((point.x - _origin.x) / CellSize), Mathf.FloorToInt((point.y - _origin.y) / CellSize)));
        }

        private NavigationCell GetClosestCell(Vector2 point)
        {
            int x = Mathf.Clamp(Mathf.FloorToInt((point.x - _origin.x) / CellSize), 0, NavigationCells.GetLength(0) - 1);
            int y = Mathf.Clamp(Mathf.FloorToInt((point.y - _origin.y) / CellSize), 0, NavigationCells.GetLength(1) - 1);
            return NavigationCells[x, y];
        }

        private NavigationCell GetCellAt(GridPosition position)
        {
            if (position.X < 0 || position.Y < 0 || position.X >= NavigationCells.GetLength(0) || position.Y >= NavigationCells.GetLength(1))
            {
                return null;
            }

            return NavigationCells[position.X, position.Y];
        }

        private bool IsBlockedAt(GridPosition position)
        {
            NavigationCell cell = GetCellAt(position);
            return cell == null || IsBlocked(cell);
        }

        /// <summary>
        /// Index range along one axis for a span measured from the grid origin, clamped to the
        /// grid; last is below first when nothing is covered.
        /// </summary>
        private void GetIndexRange(float min, float max, int count, bool checkEdges, out int first, out int last)
        {
            if (checkEdges)
            {
                first = Mathf.FloorToInt(min / CellSize);
                last = Mathf.CeilToInt(max / CellSize) - 1;
            }
            else
            {
                first = Mathf.CeilToInt(min / CellSize - 0.5f);
                last = Mathf.FloorToInt(max / CellSize - 0.5f);
            }

            first = Mathf.Max(first, 0);
            last = Mathf.Min(last, count - 1);
        }

        #endregion
    }
}
