/*
 * Each ExpansionArea reports its RectTransform rect moved to the area's world position.
 * ExpansionDefinitions gathers every ExpansionArea under it once in Awake and answers lookups by
 * ID, so both lookups only see areas that existed at that moment. Both lookups take the first
 * match in hierarchy order, so a duplicate ID resolves to the earliest area.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.Behaviours
{
    [RequireComponent(typeof(DebugRectangle))]
    public class ExpansionArea : MonoBehaviour
    {

        public string ID;

        public Rect GetExpansionAreaRect()
        {
            // The rect is local to the pivot. Moving its center to the world position keeps the
            // size unscaled but places it in world space.
            var rect = (transform as RectTransform).rect;
            rect.center = transform.position;
            return rect;
        }

    }

    public class ExpansionDefinitions : MonoBehaviour
    {
        ExpansionArea[] _expansionAreas;
        private void Awake()
        {
            _expansionAreas = GetComponentsInChildren<ExpansionArea>();
        }

        public bool DoesExpansionExistForID(string id)
        {
            ExpansionArea expansionArea =
                (from i in _expansionAreas
                 where i.ID == id
                 select i).FirstOrDefault();
            return expansionArea != null;
        }

        /// <summary>
        /// The ID must match an area, because the result of the lookup is used without a check;
        /// DoesExpansionExistForID answers that question first.
        /// </summary>
        public Rect GetExpansionAreaRectForID(string id)
        {
            ExpansionArea expansionArea =
                (from i in _expansionAreas
                 where i.ID == id
                 select i).FirstOrDefault();
            return expansionArea.GetExpansionAreaRect();
        }
    }

}
