using CatCafe.Enums;
using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.Navigation
{
    /// <summary>
    /// Moves along paths and reserves grid cells at its destination under its instance ID, so other
    /// agents avoid that spot.
    /// </summary>
    public class NavigationAgent : MonoBehaviour
    {
        private NavigationManager _navigationManager;
        private NavigationPath _navigationPath;
        private Vector2 _lastDestination;

        /// <summary>
        /// Footprint in world units used for reservations, centred on the position.
        /// </summary>
        public Vector2 AgentSize = new Vector2(1.5f, 1f);
        
        [Inject]
        private void Initialise(NavigationManager navigationManager)
        {
            _navigationManager = navigationManager;
        }

        /// <summary>
        /// Records the reserved spot as the last destination so the next path call releases it.
        /// </summary>
        public void ReserveCurrentPosition()
        {
            SetLocationReserved(transform.position, true);
            _lastDestination = transform.position;
        }

        public void UnreserveLastDestination()
        {
            SetLocationReserved(_lastDestination, false);
        }

        public void PathToClosestFreeSpace()
        {
            // The old reservation is released before searching, so the agent's own cells count as
            // free.
            UnreserveLastDestination();
            _navigationPath = _navigationManager.PathToClosestFreePoint(transform.position);
            SetDestinationReserved(true);
        }

        public void PathToPoint(Vector2 point)
        {
            PathToPoint(point, false);
        }
        
        public void PathToPoint(Vector2 point, bool nextBest)
        {
            // Releasing first lets the agent path back onto its own previous spot.
            UnreserveLastDestination();
            _navigationPath = _navigationManager.FindPathToPoint(transform.position, point, nextBest);
            if (_navigationPath == null)
            {
                // When no path is found, falls back to a direct path so a destination always
                // exists to reserve.
                _navigationPath = _navigationManager.FindDirectPathToPoint(point);
            }
            SetDestinationReserved(true);
        }
        
        /// <summary>
        /// Throws if no path has been requested yet.
        /// </summary>
        public bool HasNextPoint()
        {
            return _navigationPath.HasNextPoint();
        }

        public Vector2 GetNextPoint()
        {
            return _navigationPath.GetNextPoint();
        }
        
        private void SetDestinationReserved(bool reserved)
        {
            // The final path point becomes the reserved spot and is remembered for later release.
            Vector2 destination = _navigationPath.PeekDestination();
            _lastDestination = destination;
            SetLocationReserved(destination, reserved);
        }
        
        private void SetLocationReserved(Vector2 location, bool reserved)
        {
            Vector2 size = AgentSize;
            Bounds bounds = new Bounds(location, size);
            // Reservations are keyed by instance ID, so releasing clears only this agent's cells.
            _navigationManager.SetCellsReservedInBounds(bounds, reserved, gameObject.GetInstanceID());
        }

        public void DrawPath()
        {
            if (_navigationPath != null)
            {
                _navigationPath.Draw();
            }
        }
    }
}
