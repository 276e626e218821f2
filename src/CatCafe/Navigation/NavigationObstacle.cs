using CatCafe.Enums;
using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.Navigation
{
    /// <summary>
    /// Marks grid cells as blocked under its instance ID while active.
    /// </summary>
    public class NavigationObstacle : MonoBehaviour
    {
        private NavigationManager _navigationManager;

        private Vector2 _hitboxSize;
        
        private int _gridSizeX;
        private int _gridSizeY;
        
        private const float _gridMargin = 0.1f;

        [Inject]
        private void Initialise(NavigationManager navigationManager)
        {
            _navigationManager = navigationManager;
        }

        public void SetupHitboxInfo(int sizeX, int sizeY)
        {
            float cellSize = _navigationManager.GetCellSize();
            _gridSizeX = sizeX;
            _gridSizeY = sizeY;
            // Cell count times cell size plus a 0.1 margin; 2 x 3 cells of size 1 give a 2.1 x 3.1
            // hitbox. Zero until this is called.
            _hitboxSize = new Vector2(_gridSizeX * cellSize + _gridMargin, _gridSizeY * cellSize + _gridMargin);
        }
        
        public Vector2 GetHitboxSize()
        {
            return _hitboxSize;
        }

        public void SetObstacleActive(bool active)
        {
            // Uses the current position, so deactivate before moving and reactivate after, or
            // stale cells stay blocked.
            SetObstacleActiveForLocation(transform.position, active);
        }
        
        private void SetObstacleActiveForLocation(Vector2 location, bool active)
        {
            Vector2 size = _hitboxSize;
            Bounds bounds = new Bounds(location, size);
            _navigationManager.SetObstacleForBounds(bounds, active, gameObject.GetInstanceID());
        }

        /// <summary>
        /// Placement needs both conditions: all cells inside unlocked expansion bounds, and cells
        /// clear of other obstacles (own ID excluded) for this furniture type.
        /// </summary>
        public bool CanCreateActiveObstacleAtCurrentLocation(FurnitureType furnitureType)
        {
            Bounds bounds = new Bounds((Vector2)transform.position, _hitboxSize);
            bool withinUnlockedBounds = _navigationManager.AreBoundCellsWithinUnlockedExpansionBounds(bounds, false);
            bool hasOkCells = _navigationManager.AreBoundsClearForObstacle(bounds,
                gameObject.GetInstanceID(), furnitureType);
            return withinUnlockedBounds && hasOkCells;
        }
        
        private void OnDrawGizmos()
        {
            Bounds bounds = new Bounds((Vector2)transform.position, _hitboxSize);
            Gizmos.DrawWireCube(bounds.center, bounds.size);
        }
    }
}
