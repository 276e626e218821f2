using System.Collections.Generic;
using CatCafe.Enums;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CatCafe.UI.CustomScrollRect
{
    /// <summary>
    /// Category tab of the furniture scroll view: stands out while selected, and a tap scrolls the
    /// view to the first card of its furniture types.
    /// </summary>
    public class ScrollRectTab : MonoBehaviour, IPointerClickHandler
    {
        private static readonly Vector3 SelectedScale = new Vector3(1.15f, 1.15f, 1f);

        public List<FurnitureType> FurnitureTypes = new List<FurnitureType>();

        private bool _selected;

        public void SetSelected(bool selected)
        {
            _selected = selected;
            transform.localScale = selected ? SelectedScale : Vector3.one;
        }

        public bool GetSelected()
        {
            return _selected;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            GetComponentInParent<FurnitureScrollContainer>().NavigateToCategory(FurnitureTypes);
        }
    }
}
