using CatCafe.Enums;
using System;

using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CatCafe.Navigation
{
    /// <summary>
    /// NavigationCell.
    /// </summary>
    public class NavigationCell
    {
        /// <summary>
        /// Alpha of the cell.
        /// </summary>
        static readonly float _cellAlpha = 0.65f;

        /// <summary>
        /// List of owners for the cell.
        /// </summary>
        List<int> Owners = new List<int>();


        /// <summary>
        /// Valid Furnishing placement on the cell.
        /// </summary>
        public List<FurnitureType> ValidFurniture = new List<FurnitureType>();

        /// <summary>
        /// World position of the cell.
        /// </summary>
        public Vector2 WorldPosition;

        /// <summary>
        /// Grid reference of the cell.
        /// </summary>
        public GridPosition GridPosition;
        
        /// <summary>
        /// The navigation state of the cell.
        /// </summary>
        public NavigationState NavigationState;

        /// <summary>
        /// Flag for whether the cell is blocked by an obstacle.
        /// </summary>
        public bool IsObstacle;

        /// <summary>
        /// Flag for whether the cell should prioritise avoidance navs around this cell.
        /// </summary>
        public bool IsAvoidanceArea;

        /// <summary>
        /// Flag for whether the cell is in the jeff row.
        /// </summary>
        public bool IsJeffRow;

        /// <summary>
        /// The cost of traversing this cell.
        /// </summary>
        public float Cost { get; set; }

        /// <summary>
        /// Calculated number of movements from a target.
        /// </summary>
        public float Heuristic { get; private set; }

        /// <summary>
        /// The final calculated value.
        /// </summary>
        public float Score { get; set; }

        /// <summary>
        /// The previous cell in the chain of cells that led to this one.
        /// </summary>
        public NavigationCell Parent { get; set; }

        /// <summary>
        /// Returns the cell color for the Navigation Mode display state.
        /// </summary>
        public Color NavigationColor
        {
            get
            {
                // Obstacle and avoidance flags take precedence over NavigationState, so an
                // obstacle cell shows magenta whatever its state.
                if (IsObstacle)
                    return new Color(1.0f, 0.0f, 1.0f, _cellAlpha);

                else if (IsAvoidanceArea)
                    return new Color(0.0f, 1.0f, 1.0f, _cellAlpha);

                // Cells with a state not listed below fall through to white.
                switch (NavigationState)
                {
                    case NavigationState.Walkable:
                        return new Color(0.0f, 1.0f, 0.0f, _cellAlpha);
                    case NavigationState.Blocked:
                        return new Color(1.0f, 0.0f, 0.0f, _cellAlpha);
                    case NavigationState.Reserved:
                        return new Color(1.0f, 0.92f, 0.016f, _cellAlpha);
                    case NavigationState.Obstacle:
                        return new Color(1.0f, 0.0f, 1.0f, _cellAlpha);
                    case NavigationState.ObstaclePath:
                        return new Color(0.0f, 0.0f, 1.0f, _cellAlpha);
                    default:
                        return new Color(1.0f, 1.0f, 1.0f, _cellAlpha);
                }
            }
        }

        /// <summary>
        /// Returns the cell color for the Furniture Mode display state.
        /// </summary>
        public Color FurnitureColor
        {
            get
            {
                if (IsObstacle)
                    return new Color(1.0f, 0.0f, 1.0f, _cellAlpha);

                // Starts from black so each allowed furniture type adds its colour; a cell
                // allowing several types shows the summed colour, and one allowing none stays
                // black.
                var color = Color.black;
                if (ValidFurniture.Contains(FurnitureType.Normal))
                    color += FurnitureTypeHelper.GetColor(FurnitureType.Normal);
                if (ValidFurniture.Contains(FurnitureType.Rug))
                    color += FurnitureTypeHelper.GetColor(FurnitureType.Rug);
                if (ValidFurniture.Contains(FurnitureType.Wall))
                    color += FurnitureTypeHelper.GetColor(FurnitureType.Wall);
                if (ValidFurniture.Contains(FurnitureType.FloorObject))
                    color += FurnitureTypeHelper.GetColor(FurnitureType.FloorObject);

                // Alpha is reset after the sums because adding colours also adds their alpha
                // channels.
                color.a = _cellAlpha;

                return color;
            }
        }
        
        /// <summary>
        /// Returns the displayed brightness of the cell for Heuristic cost.
        /// </summary>
        public Color HeuristicColor
        {
            get
            {
                // Reading this getter has a side effect: each read fades the brightness by two
                // units per second, so it should be read once per frame for a steady fade.
                if (_displayBrightness > 0.0f)
                    _displayBrightness -= 2.0f * Time.deltaTime;
                else
                    _displayBrightness = 0.0f;

                // A heuristic of 10 or more shows full white; for example a heuristic of 5 shows
                // 0.5 grey, fading to black in about 2.5 seconds.
                float brightness = Mathf.Clamp01(_displayBrightness / 10.0f);
                return new Color(brightness, brightness, brightness, 1.0f);
            }
        }

        /// <summary>
        /// The displayed brightness of the cell for Heuristic cost.
        /// </summary>
        float _displayBrightness;

        /// <summary>
        /// Calculate the heuristic for the cell.
        /// </summary>
        /// <param name="dest">Destination cell.</param>
        /// <param name="method">Method method of traversal.</param>
        public void CalcHeuristic(NavigationCell dest, HeuristicMethod method)
        {
            switch (method)
            {
                case HeuristicMethod.Manhattan:
                    // Example: from (2,3) to (5,1) the Manhattan value is 3 + 2 = 5.
                    this.Heuristic = Mathf.Abs(this.GridPosition.X - dest.GridPosition.X) +
                                     Mathf.Abs(this.GridPosition.Y - dest.GridPosition.Y);
                    break;
                case HeuristicMethod.Diagonal:
                    this.Heuristic = this.GridPosition.GetDeltaDist(dest.GridPosition);
                    break;
                default:
                    throw new NotImplementedException("Heuristic method not implemented");
            }

            // Score is only as current as Cost at the time of this call, so Cost must be set
            // before the heuristic is calculated.
            this.Score = this.Heuristic + this.Cost;

            // Refreshes the debug fade so the cell lights up in proportion to its heuristic.
            _displayBrightness = this.Heuristic;
        }

		/// <summary>
		/// Resets the cell navigation values.
		/// </summary>
		public void ResetCell()
        {
            // Clears pathfinding values between searches; owners, flags and valid furniture are
            // kept.
            this.Heuristic = 0;
            this.Cost = 0;
            this.Score = 0;
            this.Parent = null;
        }

        /// <summary>
        /// Adds the owner to the cell.
        /// </summary>
        /// <param name="owner">Owner entity id.</param>
        public void AddOwner(int owner)
        {
            // Keeps each owner id at most once, so a single RemoveOwner fully removes it.
            if (!Owners.Contains(owner))
            {
                Owners.Add(owner);
            }
        }

        /// <summary>
        /// Sets the owner and overwrites any other owners.
        /// </summary>
        /// <param name="owner"></param>
        public void SetOwner(int owner)
        {
            Owners.Clear();
            AddOwner(owner);
        }

        /// <summary>
        /// Removes the owner.
        /// </summary>
        /// <param name="owner">Owner entity id.</param>
        public void RemoveOwner(int owner)
        {
            if (Owners.Contains(owner))
            {
                Owners.Remove(owner);
            }
        }

        /// <summary>
        /// Determines whether this cell has the owner passed in.
        /// </summary>
        /// <returns><c>true</c> if this instance has owner the specified owner; otherwise, <c>false</c>.</returns>
        /// <param name="owner">Owner entity id.</param>
        public bool HasOwner(int owner)
        {
            return Owners.Contains(owner);

        }

        /// <summary>
        /// Determines whether this cell has any owner.
        /// </summary>
        /// <returns><c>true</c> if this instance has any owner; otherwise, <c>false</c>.</returns>
        public bool HasAnyOwner()
        {
            return Owners.Count > 0;
        }

        /// <summary>
        /// Clears the cells owners.
        /// </summary>
        public void ClearOwners()
        {
            Owners.Clear();
        }


        /// <summary>
        /// To the string.
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString()
        {
            // Values are formatted with a dollar sign and thousands grouping; a zero value prints
            // as just the dollar sign.
            return string.Format("{0} S={1:$#,##}, H={2:$#,##}, C={3:$#,##}", GridPosition, Score, Heuristic, Cost);
        }
    }
}
