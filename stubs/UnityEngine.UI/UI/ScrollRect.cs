// Stand-in for UnityEngine.UI.ScrollRect (uGUI): the content's scroll position within the scroll rect's own rect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }

        /// <summary>1 with the content's top at the view's top, 0 with its bottom at the view's bottom.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                float viewMin, viewSize, contentMin, contentSize;
                VerticalBounds(out viewMin, out viewSize, out contentMin, out contentSize);
                float hidden = contentSize - viewSize;
                if (hidden <= 0f)
                {
                    return viewMin > contentMin ? 1f : 0f;
                }
                return (viewMin - contentMin) / hidden;
            }
            set
            {
                float viewMin, viewSize, contentMin, contentSize;
                VerticalBounds(out viewMin, out viewSize, out contentMin, out contentSize);
                float offset = viewMin - value * (contentSize - viewSize) - contentMin;
                content.position += transform.TransformPoint(new Vector3(0f, offset, 0f)) - transform.TransformPoint(Vector3.zero);
            }
        }

        // The view's and the content's vertical extents, in the view's local space.
        void VerticalBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            Rect view = ((RectTransform)transform).rect;
            viewMin = view.yMin;
            viewSize = view.height;
            Vector3[] corners = new Vector3[4];
            content.GetWorldCorners(corners);
            float bottom = transform.InverseTransformPoint(corners[0]).y;
            float top = transform.InverseTransformPoint(corners[1]).y;
            contentMin = Mathf.Min(bottom, top);
            contentSize = Mathf.Abs(top - bottom);
        }
    }
}
