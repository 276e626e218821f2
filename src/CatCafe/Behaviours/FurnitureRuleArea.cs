/*
 * A bounds region that turns its four inspector flags into a list of allowed FurnitureType values
 * and tints its DebugRectangle to match. The list is built in Awake and again on every OnValidate.
 * The tint is the sum of the colour of each enabled type, and JeffRow forces it to black.
 */
using CatCafe.Enums;
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Behaviours
{

    [ExecuteInEditMode]
    [RequireComponent(typeof(DebugRectangle))]
    public class FurnitureRuleArea : WorldBounds
    {
        private DebugRectangle _debugRectangle;
        private List<FurnitureType> _validTypes;

        [Header("Valid furniture types")]
        public bool Normal;
        public bool Rug;
        public bool Wall;
        public bool FloorObject;

        [Header("Magical row to help place things next to the wall, but not be visible")]
        public bool JeffRow;

        private void Awake()
        {
            SetupValidFurnitureTypes();
        }

        /// <summary>
        /// Rebuilds the list from scratch each time, always in the order Normal, Rug, Wall,
        /// FloorObject, with no duplicates.
        /// </summary>
        private void SetupValidFurnitureTypes()
        {
            _validTypes = new List<FurnitureType>();
            if (Normal)
            {
                _validTypes.Add(FurnitureType.Normal);
            }

            if (Rug)
            {
                _validTypes.Add(FurnitureType.Rug);
            }

            if (Wall)
            {
                _validTypes.Add(FurnitureType.Wall);
            }

            if (FloorObject)
            {
                _validTypes.Add(FurnitureType.FloorObject);
            }
        }

        /// <summary>
        /// Returns the area's own list, not a copy, so a caller that changes it changes this area's
        /// rules.
        /// </summary>
        public List<FurnitureType> GetValidFurnitureTypes()
        {
            return _validTypes;
        }

        public void OnValidate()
        {
            if (_debugRectangle == null)
            {
                _debugRectangle = GetComponent<DebugRectangle>();
            }

            SetupValidFurnitureTypes();

            // The colours add per channel starting from black. For example, Normal (red) plus Rug
            // (green) gives yellow, and Wall (blue) alone stays blue.
            var rectColor = Color.black;
            if (Normal)
            {
                rectColor += FurnitureTypeHelper.GetColor(FurnitureType.Normal);
            }

            if (Rug)
            {
                rectColor += FurnitureTypeHelper.GetColor(FurnitureType.Rug);
            }

            if (Wall)
            {
                rectColor += FurnitureTypeHelper.GetColor(FurnitureType.Wall);
            }

            if (FloorObject)
            {
                rectColor += FurnitureTypeHelper.GetColor(FurnitureType.FloorObject);
            }

            // A JeffRow area is drawn black whatever its type flags are.
            if (JeffRow)
            {
                rectColor = Color.black;
            }

            // The size comes from the inherited Bounds, so the debug outline follows the region's
            // bounds rather than the RectTransform.
            _debugRectangle.Size = Bounds.size;
            _debugRectangle.Color = rectColor;  
        }

        /// <summary>
        /// Fetches the rectangle lazily, because FurnitureBounds.OnValidate can call this before
        /// this area's own OnValidate has cached it.
        /// </summary>
        public void SetDrawBounds(bool drawBounds)
        {
            if (_debugRectangle == null)
            {
                _debugRectangle = GetComponent<DebugRectangle>();
            }
            _debugRectangle.enabled = drawBounds;
        }

    }


}
