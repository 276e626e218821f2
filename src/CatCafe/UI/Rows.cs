/*
 * Padding groups four insets into lower-left and upper-right vectors. StackedRowsLayout places
 * items into rows that the injected ShopRow factory creates. Each item goes into the newest row
 * until that row refuses it, and then a new row is made and positioned below all existing ones.
 * After every add, the layout's height is recomputed from the rows' content heights and their
 * section-dependent padding.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI
{
    [System.Serializable]
    public class Padding
    {
        public float Top;
        public float Bottom;
        public float Left;
        public float Right;

        public Vector2 LowerLeftInset {
            get { return new Vector2(Left, Bottom); }
        }

        public Vector2 UpperRightInset {
            get { return new Vector2(Right, Top); }
        }
    }

    public class StackedRowsLayout : MonoBehaviour
    {
        private RectTransform transform;
        /// <summary>
        /// A stack keeps the newest row on top for CurrentRow; enumeration runs newest first, which
        /// does not matter for the sums below.
        /// </summary>
        Stack<StackedRowsLayoutElement> rows = new Stack<StackedRowsLayoutElement>();

        [Tooltip("Prefab that is added each time a new row is required.")]
        public StackedRowsLayoutElement RowPrefab;
        public float VerticalPadding;
        public float VerticalPaddingNewSection;
        [Inject]
        private ShopRow.Factory _shopRowFactory;

        public int RowCount {
            get { return rows.Count; }
        }

        /// <summary>
        /// Counts items added, not rows.
        /// </summary>
        public int Count { get; private set; }

        public StackedRowsLayoutElement CurrentRow {
            get { return rows.Count > 0 ? rows.Peek() : null; }
        }

        private RectTransform CurrentRowTransfrom {
            get { return CurrentRow.transform as RectTransform; }
        }

        public bool Add(RectTransform rectTransform) {
            bool createdNewRow = false;
            // Short-circuits so CurrentRow is only touched when a row exists; a refusal from the
            // current row starts a new one.
            if (rows.Count == 0 || !CurrentRow.TryAdd(rectTransform)) {
                CreateRow();
                createdNewRow = true;

                // The result is ignored; an item too wide even for an empty row is not parented,
                // yet Count still grows.
                CurrentRow.TryAdd(rectTransform);
                
            }

            CalculateHeight();
            Count++;

            return createdNewRow;
        }

        /// <summary>
        /// Forces the next Add onto a fresh row, but only if the current row holds items, so
        /// repeated breaks make no empty rows.
        /// </summary>
        public bool Break() {
            if (rows.Count > 0 && CurrentRow.Count > 0) {
                CreateRow();
                return true;
            }

            return false;
        }

        public void RemoveAll() {
            foreach (StackedRowsLayoutElement row in rows) {
                // Items were parented inside rows, so destroying the rows also destroys the items.
                Destroy(row.gameObject);
            }

            rows.Clear();
            Count = 0;

            transform.sizeDelta = new Vector2(transform.sizeDelta.x, 0);
        }

        private void Awake() {
            transform = GetComponent<RectTransform>();
        }

        private void CalculateHeight() {
            float height = 0;
            foreach (var row in rows) {
                height += row.GetContentHeight();

                // Padding follows every row, including the last, chosen by that row's newSection
                // flag.
                height += row.newSection ? VerticalPaddingNewSection : VerticalPadding;
            }

            transform.sizeDelta = new Vector2(transform.sizeDelta.x, height);
        }

        private void CreateRow() {
            StackedRowsLayoutElement newRow = _shopRowFactory.Create();
            newRow.transform.SetParent(transform, false);
            RectTransform rect = newRow.GetComponent<RectTransform>();

            Vector2 newPos = Vector2.zero;
            if (rows.Count > 0) {
                // The new row sits below the summed content heights and paddings of all existing
                // rows, which matches CalculateHeight. Example: rows 100 and 80 high, both with
                // padding 10, give y = -200.
                float totalOffset = 0;
                foreach (var row in rows) {
                   float newOffset = row.GetContentHeight();
                    if (row.newSection == false) { // If the row made by the previous row wants to be grouped, we have to use normal padding
                        newOffset += VerticalPadding;
                        Debug.Log("Shorter gap between rows");
                    } else {
                        newOffset += VerticalPaddingNewSection;
                    }
                    totalOffset += newOffset;  
                }

                // Rows are positioned once; only the newest row receives items, so earlier rows'
                // heights no longer change.
                newPos.y -= totalOffset;
            }

            rect.anchoredPosition = newPos;

            rows.Push(newRow);
        }
    }
}
