using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.Navigation
{
    /// <summary>
    /// Aligns the transform to the navigation grid; the sized overload accounts for multi-cell
    /// footprints.
    /// </summary>
    public class SnapToGrid : MonoBehaviour
    {
        private NavigationManager _navigationManager;

        [Inject]
        private void Initialise(NavigationManager navigationManager)
        {
            _navigationManager = navigationManager;
        }
        
        public void Snap()
        {
            transform.position = _navigationManager.SnapPointToGrid(transform.position);
        }

        public void Snap(int sizeX, int sizeY)
        {
            transform.position = _navigationManager.SnapObjectToGrid(transform.position, sizeX, sizeY);
        }
    }
}
