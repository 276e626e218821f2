using CatCafe.Animators;
using CatCafe.Navigation;
using UnityEngine;
using Zenject;

namespace CatCafe.Behaviours
{
    /// <summary>
    /// CellBehaviour.
    /// </summary>
    public class CellBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Cached reference to the CellRenderer.
        /// </summary>
        CellRenderer _cellRenderer;
        
        /// <summary>
        /// Associated NavigationCell data.
        /// </summary>
        public NavigationCell NavigationCell;

        /// <summary>
        /// Awake.
        /// </summary>
        public void Awake()
        {
            // Looked up once here so the setters below do not search the hierarchy each call; they
            // assume a CellRenderer exists among the children.
            _cellRenderer = GetComponentInChildren<CellRenderer>();
        }

        /// <summary>
        /// Set the cells size.
        /// </summary>
        /// <param name="size">Size of the cell.</param>
        /// <param name="padding">Padding of the cell.</param>
        public void SetCellSize(float size, float padding)
        {
            // Forwards to the renderer; calling this before Awake has run would find no cached
            // renderer.
            _cellRenderer.SetCellSize(size, padding);
        }

        /// <summary>
        /// Sets the cells color.
        /// </summary>
        /// <param name="color">Color to set the cell to.</param>
        public void SetCellColor(Color color)
        {
            _cellRenderer.SetCellColor(color);
        }

        #region Factory

        /// <summary>
        /// The Factory.
        /// </summary>
        public class Factory : Factory<CellBehaviour>
        {
            /// <summary>
            /// The initialiser.
            /// </summary>
            [Inject]
            public void Initialise()
            {
                
            }
            
            /// <summary>
            /// Create the specified navCell.
            /// </summary>
            /// <param name="navCell">Nav cell.</param>
            public CellBehaviour Create(NavigationCell navCell)
            {
                // Position is copied from the navigation cell at creation only, so later changes
                // to WorldPosition do not move the behaviour.
                var _cellBehaviour = Create();
                _cellBehaviour.NavigationCell = navCell;
                _cellBehaviour.transform.position = navCell.WorldPosition;
                return _cellBehaviour;
            }
        }
        
        #endregion
    }
}
