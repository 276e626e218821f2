/*
 * Works out which expansion areas the player's level unlocks and merges them into one bounding
 * rectangle, used for placement checks and for sizing the world and camera bounds. An area counts
 * as unlocked when its LevelRequired is at most the player's level truncated to int, and only
 * areas that ExpansionDefinitions has a rect for contribute. UpdateBoundsFromUnlockedAreas stores
 * the result in TotalUnlockedArea. Until that first runs, the property is a zero-sized rect and
 * UnlockedAreaContains returns false for every point. Each level-up recomputes the bounds and then
 * raises OnUpdateWorldArea.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenject;

using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.CameraControl;

namespace CatCafe.Managers
{
    public class ExpansionManager
    {
        public delegate void HandleUpdateWorldArea(Rect worldArea);
        /// <summary>
        /// A public field. Initialise adds an empty handler, so the Invoke in HandlePlayerLevelUp
        /// never meets a null delegate.
        /// </summary>
        public HandleUpdateWorldArea OnUpdateWorldArea;

        #region Public Fields

        /// <summary>
        /// Added to the full width of the camera bounds, so 0.8 adds 0.4 on each side.
        /// </summary>
        public readonly float CameraMargin = 0.8f;
        public readonly float NavigationMargin;

        public Rect TotalUnlockedArea { get; private set; }

        #endregion

        #region Private Fields

        private ExpansionDefinitions _expansionDefinitions;
        private DataManager _dataManager;
        private InventoryManager _inventoryManager;

        private WorldBounds _worldBounds;
        private CameraBounds _cameraBounds;

        #endregion

        #region Initialisation

        [Inject]
        void Initialise(
            ExpansionDefinitions expansionDefinitions,
            DataManager dataManager,
            InventoryManager inventoryManager,
            WorldBounds worldBounds,
            CameraBounds cameraBounds)
        {
            _expansionDefinitions = expansionDefinitions;
            _dataManager = dataManager;

            _inventoryManager = inventoryManager;
            _inventoryManager.OnPlayerLevelUp += HandlePlayerLevelUp;

            _worldBounds = worldBounds;
            _cameraBounds = cameraBounds;

            OnUpdateWorldArea += OnUpdateWorldAreaEmpty;
        }

        #endregion

        public void OnUpdateWorldAreaEmpty(Rect worldArea) { }

        public bool UnlockedAreaContains(Vector2 point)
        {
            return TotalUnlockedArea.Contains(point);
        }

        public int GetNumberOfUnlockedExpansions()
        {
            // The cast truncates: level 3.7 becomes 3, so an area that needs level 4 stays locked.
            // This count includes areas that have no definition rect.
            int playerLevel = (int)_inventoryManager.GetPlayerLevel();
            int count = _dataManager.ExpansionAreaDB.Items.Count(i => i.LevelRequired <= playerLevel);

            return count;
        }

        /// <summary>
        /// Returns the lowest LevelRequired above the current level, or -1 when nothing is locked.
        /// For example, required levels {1, 3, 5} at player level 3 give 5.
        /// </summary>
        public int GetNextUnlockLevel()
        {
            int playerLevel = (int)_inventoryManager.GetPlayerLevel();
           

            var lockedExpansions = _dataManager.ExpansionAreaDB.Items.Where(i => i.LevelRequired > playerLevel).ToList();
            if (lockedExpansions.Count == 0)
            {
                return -1;
            }
            var next = lockedExpansions.Min(x => x.LevelRequired);

            return next;
        }

        /// <summary>
        /// Does the same calculation as UpdateBoundsFromUnlockedAreas but returns the rect without
        /// storing it or moving any bounds.
        /// </summary>
        public Rect GetTotalUnlockedArea()
        {
            int playerLevel = (int)_inventoryManager.GetPlayerLevel();

            var unlockedIDs = _dataManager.ExpansionAreaDB.Items.Where(i => i.LevelRequired <= playerLevel).ToList();

            var rects = new List<Rect>();

            foreach(ExpansionAreaData id in unlockedIDs)
            {
                if (_expansionDefinitions.DoesExpansionExistForID(id.ID))
                {
                    rects.Add(_expansionDefinitions.GetExpansionAreaRectForID(id.ID));
                }
            }

            // If no unlocked area has a definition, CombineRects receives an empty list and Min
            // throws InvalidOperationException.
            Rect totalUnlockedSpace = CombineRects(rects);

            return totalUnlockedSpace;
        }

        public void UpdateBoundsFromUnlockedAreas()
        {
            int playerLevel = (int)_inventoryManager.GetPlayerLevel();

            var unlockedIDs = _dataManager.ExpansionAreaDB.Items.Where(i => i.LevelRequired <= playerLevel).ToList();

            var rects = new List<Rect>();

            foreach (ExpansionAreaData id in unlockedIDs)
            {
                if (_expansionDefinitions.DoesExpansionExistForID(id.ID))
                {
                    rects.Add(_expansionDefinitions.GetExpansionAreaRectForID(id.ID));
                }
            }

            Rect totalUnlockedSpace = CombineRects(rects);

            TotalUnlockedArea = totalUnlockedSpace;

            // The world bounds change only in width and horizontal centre; their y position and
            // height stay as they are.
            SetBoundsToRect(_worldBounds, totalUnlockedSpace, NavigationMargin, onlyHorizontal:true);

            // With a single area rect, the camera bounds keep whatever size and position they
            // already have.
            if(rects.Count() > 1)
            {
                SetBoundsToRect(_cameraBounds, totalUnlockedSpace, CameraMargin, onlyHorizontal: true);
            }
        }

        /// <summary>
        /// Returns the bounding box of all the rects, gaps included. For example, (x0,y0,w10,h5)
        /// and (x10,y0,w8,h6) give left 0, right 18, bottom 0, top 6, so the result is (0,0,18,6).
        /// Needs at least one rect.
        /// </summary>
        private Rect CombineRects(List<Rect> rects)
        {
            float left = rects.Min(i => i.xMin);
            float right = rects.Max(i => i.xMax);
            float bottom = rects.Min(i => i.yMin);
            float top = rects.Max(i => i.yMax);

            float width = right - left;
            float height = top - bottom;

            Rect totalRect = new Rect(left, bottom, width, height);

            return totalRect;
        }

        private void SetBoundsToRect(WorldBounds bounds, Rect rect)
        {
            SetBoundsToRect(bounds, rect, 0f);
        }

        private void SetBoundsToRect(WorldBounds bounds, Rect rect, float padding)
        {
            SetBoundsToRect(bounds, rect, padding, false);
        }

        /// <summary>
        /// Padding is added to the whole size and the rect is centred, so width 18 with padding 0.8
        /// becomes 18.8. In horizontal-only mode, only the x centre moves. The bounds object must
        /// carry a RectTransform, or the as cast yields null.
        /// </summary>
        private void SetBoundsToRect(WorldBounds bounds, Rect rect, float padding, bool onlyHorizontal)
        {
            RectTransform boundsTransform = bounds.transform as RectTransform;

            boundsTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.width + padding);

            if (onlyHorizontal)
            {
                boundsTransform.position = new Vector2(rect.center.x, boundsTransform.position.y);
            }
            else
            {
                boundsTransform.position = rect.center;
                boundsTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.height + padding);
            }
        }

        #region Handlers

        /// <summary>
        /// Reads the level again from InventoryManager inside UpdateBoundsFromUnlockedAreas instead
        /// of using newLevel. Listeners are raised only after TotalUnlockedArea is updated.
        /// </summary>
        private void HandlePlayerLevelUp(float newLevel)
        {
            UpdateBoundsFromUnlockedAreas();
            OnUpdateWorldArea.Invoke(TotalUnlockedArea);
        }

        #endregion
    }
}
