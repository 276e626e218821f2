// Stand-in for UnityEngine.UI (uGUI) layout: LayoutElement, the vertical and grid layout groups, LayoutUtility (plain sizes, no layout rebuild system).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1f;

        public float preferredWidth { get; set; } = -1f;

        public float preferredHeight { get; set; } = -1f;
    }

    /// <summary>
    /// Places the active child rects from the top left of this rect, in LateUpdate when the children,
    /// their sizes or the settings changed since the last layout (as Unity lays out only when dirty).
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [System.NonSerialized]
        int m_LayoutKey;

        protected abstract void Arrange(List<RectTransform> children, Rect area);

        protected abstract int SettingsKey();

        void OnEnable()
        {
            m_LayoutKey = 0;
        }

        void LateUpdate()
        {
            List<RectTransform> children = new List<RectTransform>();
            foreach (Transform child in transform)
            {
                RectTransform rect = child as RectTransform;
                if (rect != null && child.gameObject.activeInHierarchy)
                {
                    children.Add(rect);
                }
            }
            if (LayoutKey(children) != m_LayoutKey)
            {
                Arrange(children, ((RectTransform)transform).rect);
                m_LayoutKey = LayoutKey(children);
            }
        }

        int LayoutKey(List<RectTransform> children)
        {
            int key = SettingsKey();
            foreach (RectTransform rect in children)
            {
                key = key * 31 + rect.GetInstanceID();
                key = key * 31 + rect.rect.size.GetHashCode();
            }
            return key;
        }

        /// <summary>Puts a child's top-left corner at (left, top) of this rect's local space.</summary>
        protected static void Place(RectTransform child, float left, float top)
        {
            Rect r = child.rect;
            child.localPosition = new Vector3(left - r.xMin, top - r.yMax, child.localPosition.z);
        }
    }

    /// <summary>
    /// Unity's vertical group also applies padding and child alignment and can size the children;
    /// this one only moves them, kept at their sizes, down from the top left.
    /// </summary>
    public class VerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        protected override int SettingsKey()
        {
            return spacing.GetHashCode();
        }

        protected override void Arrange(List<RectTransform> children, Rect area)
        {
            float top = area.yMax;
            foreach (RectTransform child in children)
            {
                Place(child, area.xMin, top);
                top -= child.rect.height + spacing;
            }
        }
    }

    /// <summary>
    /// Unity's grid also has padding, start corner, start axis and child alignment; here cells
    /// always fill rows from the top left.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        int m_ConstraintCount = 2;

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        public Vector2 spacing { get; set; }

        public Constraint constraint { get; set; }

        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = Mathf.Max(1, value); }
        }

        protected override int SettingsKey()
        {
            return cellSize.GetHashCode() * 31 + spacing.GetHashCode() + (int)constraint * 7 + m_ConstraintCount;
        }

        protected override void Arrange(List<RectTransform> children, Rect area)
        {
            int columns;
            if (constraint == Constraint.FixedColumnCount)
            {
                columns = m_ConstraintCount;
            }
            else if (constraint == Constraint.FixedRowCount)
            {
                columns = Mathf.CeilToInt(children.Count / (float)m_ConstraintCount);
            }
            else
            {
                columns = Mathf.FloorToInt((area.width + spacing.x + 0.001f) / (cellSize.x + spacing.x));
            }
            columns = Mathf.Max(1, columns);
            for (int i = 0; i < children.Count; i++)
            {
                RectTransform child = children[i];
                child.anchorMin = child.anchorMax = new Vector2(0f, 1f);
                child.sizeDelta = cellSize;
                Place(child, area.xMin + (i % columns) * (cellSize.x + spacing.x), area.yMax - (i / columns) * (cellSize.y + spacing.y));
            }
        }
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// Unity takes the larger of minimum and preferred size from the object's layout elements
        /// (Image and Text included) by priority, and gives 0 when none sets one; here minHeight is
        /// ignored and the rect's own size is the fallback.
        /// </summary>
        public static float GetPreferredWidth(RectTransform rect)
        {
            return GetPreferredSize(rect, 0);
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            return GetPreferredSize(rect, 1);
        }

        // Plain: an enabled LayoutElement's preferred size if set, else a Text's estimated size, else the rect's own size.
        static float GetPreferredSize(RectTransform rect, int axis)
        {
            LayoutElement element = rect.GetComponent<LayoutElement>();
            if (element != null && element.enabled)
            {
                float size = axis == 0 ? element.preferredWidth : element.preferredHeight;
                if (size >= 0f)
                {
                    return size;
                }
            }
            Text text = rect.GetComponent<Text>();
            if (text != null && text.enabled)
            {
                return axis == 0 ? text.PreferredWidth : text.PreferredHeight;
            }
            return axis == 0 ? rect.rect.width : rect.rect.height;
        }
    }
}
