/*
 * One row of a stacked layout. Items are parented under LayoutChild and re-centred horizontally
 * with HorizontalPadding after each add. TryAdd refuses any item that would push the content width
 * past this row's rect width. Widths of ShopCard items come from their LayoutWidth rather than
 * measured bounds. The row's height is its tallest item.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI
{
    public class StackedRowsLayoutElement : MonoBehaviour
    {
        private RectTransform transform;

        [Tooltip("The element that items are added to.")]
        public RectTransform LayoutChild;
        [Tooltip("Non-layout related elements that are drawn behind the layout and foreground elements")]
        public RectTransform Background;
        [Tooltip("Non-layout related elements that are drawn over top of the layout elements")]
        public RectTransform Foreground;

        public float HorizontalPadding = 10f;

        /// <summary>
        /// Read by StackedRowsLayout to choose the gap after this row: VerticalPaddingNewSection
        /// when true, VerticalPadding when false.
        /// </summary>
        public bool newSection = true;

        public int Count {
            get { return LayoutChild.childCount; }
        }

        
        protected virtual void Awake() {
            transform = GetComponent<RectTransform>();
        }

        public bool TryAdd(RectTransform item) {
            Bounds childBound = GetBoundsForItem(item);

            // Example: row width 300 holding two 100-wide cards with padding 10 has content 210,
            // so a third 100-wide card (310) is refused. The check adds no padding for the new
            // gap.
            if (GetContentWidth() + childBound.size.x > transform.rect.width) {
                return false;
            }

            // Passing false keeps the item's local values, so the alignment below fully decides
            // its x.
            item.SetParent(LayoutChild, false);

            AlignChildrenHorizontally();

            return true;
        }

        public float GetContentWidth() {
            float totalWidth = 0;

            for (int i = 0; i < LayoutChild.childCount; i++) {
                RectTransform child = LayoutChild.GetChild(i) as RectTransform;
                Bounds bounds = GetBoundsForItem(child);
                totalWidth += bounds.size.x;
            }

            // An empty row yields -HorizontalPadding, which lets the first item be up to one
            // padding wider than the row.
            totalWidth += HorizontalPadding * (LayoutChild.childCount - 1);
            return totalWidth;
        }

        public float GetContentHeight() {
            float maxHeight = 0;

            for (int i = 0; i < LayoutChild.childCount; i++) {
                RectTransform child = LayoutChild.GetChild(i) as RectTransform;

                Bounds bounds = GetBoundsForItem(child);
                if (bounds.size.y > maxHeight) {
                    maxHeight = bounds.size.y;
                }
            }

            return maxHeight;
        }

        private void AlignChildrenHorizontally() {
            float totalWidth = GetContentWidth();
            // Starts at the left edge of the centred content and sets each child's x to its slot
            // centre, as in ManualContentFitter.
            float currentX = -totalWidth * 0.5f;
            for (int i = 0; i < LayoutChild.childCount; i++) {
                RectTransform child = LayoutChild.GetChild(i) as RectTransform;

                Bounds bounds = GetBoundsForItem(child);

                float offset = currentX + bounds.extents.x;
                currentX += bounds.size.x + HorizontalPadding;
                child.anchoredPosition = new Vector2(offset, child.anchoredPosition.y);
            }
        }

        /// <summary>
        /// Measured in the item's own space; a ShopCard swaps in its LayoutWidth so layout ignores
        /// its drawn width.
        /// </summary>
        private Bounds GetBoundsForItem(RectTransform item) {
            Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(item);

            ShopCard card = item.GetComponent<ShopCard>();
            if (card != null) {
                bounds.size = new Vector3(card.LayoutWidth, bounds.size.y, bounds.size.z);
            }

            return bounds;
        }
    }
}
