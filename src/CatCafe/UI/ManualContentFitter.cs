/*
 * Sizes its own RectTransform to fit given elements or its children, and lays children out in a
 * centred row or a top-down column on demand. All measurements come from RectTransformUtility
 * bounds. The FitChildren methods first set the size, then position the children. Only active
 * children (activeSelf) count toward summed sizes and alignment, while FindWidest/FindTallest
 * include every child.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI
{
    public class ManualContentFitter : MonoBehaviour
    {
        /// <summary>
        /// This hides the inherited transform with the RectTransform fetched in Awake; any method
        /// called before Awake sees null.
        /// </summary>
        private RectTransform transform;

        [Tooltip("Horizontal spacing between elements.")]
        public float HorizontalPadding;
        [Tooltip("Vertical spacing between elements.")]
        public float VerticalPadding;

        private void Awake() {
            transform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// Grows the height only by how far the item reaches past this rect's top or bottom, never
        /// shrinking it.
        /// </summary>
        public void ExpandVertical(RectTransform item) {
            // The single-argument overload gives this rect's bounds together with its children's,
            // in its own space; the second call maps the item into the same space.
            Bounds ownBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform);
            Bounds additionalElementBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform, item);

            // Only expand upwards if necessary
            float topDifference = additionalElementBounds.max.y - ownBounds.max.y;

            // Only expand down if necessary
            float botDifference = ownBounds.min.y - additionalElementBounds.min.y;

            float newHeight = ownBounds.size.y;

            // Example: own bounds -50..50, item -70..30; top difference -20 is ignored, bottom
            // difference 20 gives height 120.
            if (topDifference > 0) {
                newHeight += (topDifference);
            }

            if (botDifference > 0) {
                newHeight += (botDifference);
            }

            // Only sizeDelta.y changes, so which side actually grows depends on this rect's pivot
            // and anchors.
            transform.sizeDelta = new Vector2(transform.sizeDelta.x, newHeight);
        }

        public void FitVertical(IEnumerable<RectTransform> elements) {
            transform.sizeDelta = new Vector2(transform.sizeDelta.x, CalculateTotalHeight(elements));
        }

        public void FitChildrenHorizontal() {
            // Width is the summed active widths with padding; height is the tallest child's span.
            transform.sizeDelta = new Vector2(CalculateChildrenTotalWidth(), FindTallestChildHeight());
            AlignChildrenHorizontally();
        }

        public void FitChildrenVertical() {
            transform.sizeDelta = new Vector2(FindWidestChildWidth(), CalculateChildrenTotalHeight());
            AlignChildrenVertically();
        }

        public void FitSelf() {
            // Preferred sizes come from the layout elements on this object, such as a Text or a
            // LayoutGroup.
            float width = LayoutUtility.GetPreferredWidth(transform);
            float height = LayoutUtility.GetPreferredHeight(transform);
            transform.sizeDelta = new Vector2(width, height);
        }

        public void FitSelfWidth() {
            float width = LayoutUtility.GetPreferredWidth(transform);
            transform.sizeDelta = new Vector2(width, transform.sizeDelta.y);
        }

        public float FindWidestChildWidth() {
            // Casting the transform enumerates direct children only, active or not.
            IEnumerable<RectTransform> elements = transform.Cast<RectTransform>();
            return FindWidestWidth(elements);
        }

        public float FindTallestChildHeight() {
            IEnumerable<RectTransform> elements = transform.Cast<RectTransform>();
            return FindTallestHeight(elements);
        }

        /// <summary>
        /// Each element's bounds are in that element's own space, so this returns the largest span
        /// among them, not their stacked extent. Example: a centred 100-high element gives -50..50
        /// and a 60-high one -30..30, so the result is 100. With no elements, 0 is returned.
        /// </summary>
        public float FindTallestHeight(IEnumerable<RectTransform> elements) {
            float? highestPixel = null;
            float? lowestPixel = null;

            foreach (var element in elements) {
                Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(element);
                if (highestPixel == null || bounds.max.y > highestPixel) {
                    highestPixel = bounds.max.y;
                }

                if (lowestPixel == null || bounds.min.y < lowestPixel) {
                    lowestPixel = bounds.min.y;
                }
            }

            float height = 0;
            if (highestPixel != null && lowestPixel != null) {
                height = highestPixel.Value - lowestPixel.Value;
            }

            return height;
        }

        /// <summary>
        /// Same as FindTallestHeight on the x axis, with the same own-space bounds and the same 0
        /// for no elements.
        /// </summary>
        public float FindWidestWidth(IEnumerable<RectTransform> elements) {
            float? highestPixel = null;
            float? lowestPixel = null;

            foreach (var element in elements) {
                Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(element);
                if (highestPixel == null || bounds.max.x > highestPixel) {
                    highestPixel = bounds.max.x;
                }

                if (lowestPixel == null || bounds.min.x < lowestPixel) {
                    lowestPixel = bounds.min.x;
                }
            }

            float width = 0;
            if (highestPixel != null && lowestPixel != null) {
                width = highestPixel.Value - lowestPixel.Value;
            }

            return width;
        }

        /// <summary>
        /// Example: three active elements 40 high with VerticalPadding 10 give 3×40 + 2×10 = 140.
        /// </summary>
        public float CalculateTotalHeight(IEnumerable<RectTransform> elements) {
            float totalHeight = 0;

            int count = 0;
            foreach (var element in elements) {
                if (element.gameObject.activeSelf) {
                    Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(element);
                    totalHeight += bounds.size.y;
                    count++;
                }
            }
            // With no active elements, count - 1 is -1, so the result is -VerticalPadding.
            totalHeight += VerticalPadding * (count - 1);
            return totalHeight;
        }

        public float CalculateChildrenTotalWidth() {
            float totalWidth = 0;
            int count = 0;
            for (int i = 0; i < transform.childCount; i++) {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child.gameObject.activeSelf) {
                    Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(child);
                    totalWidth += bounds.size.x;
                    count++;
                }
            }
            // Like the active-only sum above, padding here goes only between active children.
            totalWidth += HorizontalPadding * (count - 1);
            return totalWidth;
        }

        public float CalculateChildrenTotalHeight() {
            float totalHeight = 0;
            int count = 0;
            for (int i = 0; i < transform.childCount; i++) {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child.gameObject.activeSelf) {
                    Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(child);
                    totalHeight += bounds.size.y;
                    count++;
                }
            }
            // The same count - 1 rule applies here, so padding goes only between active children.
            totalHeight += VerticalPadding * (count - 1);
            return totalHeight;
        }

        /// <summary>
        /// Lays active children left to right, centred on x = 0, setting each anchoredPosition.x to
        /// the centre of its slot.
        /// </summary>
        private void AlignChildrenHorizontally() {
            float totalWidth = CalculateChildrenTotalWidth();
            // Example: widths 100 and 60, padding 10; total 170, start -85; first centre -35, then
            // the second centre at 25 + 30 = 55.
            float currentX = -totalWidth * 0.5f;
            for (int i = 0; i < transform.childCount; i++) {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child.gameObject.activeSelf) {
                    Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(child);
                    float offset = currentX + bounds.extents.x;
                    currentX += bounds.size.x + HorizontalPadding;
                    child.anchoredPosition = new Vector2(offset, child.anchoredPosition.y);
                }
            }
        }


        /// <summary>
        /// Stacks active children downward from y = 0 without centring; heights 40 and 30 with
        /// padding 5 give y 0 and -45.
        /// </summary>
        public void AlignChildrenVertically() {
            float currentY = 0;
            for (int i = 0; i < transform.childCount; i++) {
                RectTransform child = transform.GetChild(i) as RectTransform;
                if (child.gameObject.activeSelf) {
                    Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(child);
                    child.anchoredPosition = new Vector2(child.anchoredPosition.x, currentY);
                    currentY -= (bounds.size.y + VerticalPadding);
                }
            }
        }
    }
}
