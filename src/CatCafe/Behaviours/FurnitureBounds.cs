/*
 * Collects the FurnitureRuleArea components below it and answers point queries by asking each in
 * hierarchy order. The first area containing the point decides the result. Because it runs in edit
 * mode, OnValidate gathers the areas again and pushes the DrawBounds toggle to each of them.
 */
using CatCafe.Enums;
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Behaviours
{
    [ExecuteInEditMode]
    public class FurnitureBounds : MonoBehaviour
    {
        private FurnitureRuleArea[] _fras;
        public bool DrawBounds;

        public void Awake()
        {
            _fras = GetComponentsInChildren<FurnitureRuleArea>();
        }

        /// <summary>
        /// The areas are gathered again here because OnValidate can run in the editor before Awake
        /// has filled the array.
        /// </summary>
        public void OnValidate()
        {
            _fras = GetComponentsInChildren<FurnitureRuleArea>();
            foreach (var fra in _fras)
            {
                fra.SetDrawBounds(DrawBounds);
            }
        }

        /// <summary>
        /// Where areas overlap, the earliest one in hierarchy order wins. A point outside every
        /// area gets a new empty list.
        /// </summary>
        public List<FurnitureType> GetValidFurnitureTypes(Vector2 point)
        {
            foreach (var fra in _fras)
            {
                if (fra.IsPointInBounds(point))
                {
                    return fra.GetValidFurnitureTypes();
                }
            }

            return new List<FurnitureType>();
        }

        public bool IsPointInBounds(Vector2 point)
        {
            foreach (var fra in _fras)
            {
                if (fra.IsPointInBounds(point))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only areas flagged JeffRow are tested, so a point covered by both a normal area and a
        /// JeffRow area still returns true.
        /// </summary>
        public bool GetIsJeffRow(Vector2 point)
        {
            foreach (var fra in _fras)
            {
                if (fra.JeffRow && fra.IsPointInBounds(point))
                {
                    return fra.JeffRow;
                }
            }

            return false;
        }
    }

}
