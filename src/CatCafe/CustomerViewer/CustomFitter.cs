/*
 * Resizes a viewer layout every frame from the current screen size. The parent panel gets the full
 * screen width and 60% of its height. The grid's cells are set from this rect minus padding. Two
 * objects found by name, "Clashes" and "MiscButtons", are moved just below that panel. Awake
 * caches all references, so those named objects must exist when it runs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.CustomerViewer
{
	public class CustomFitter : MonoBehaviour
	{
		private GridLayoutGroup _gridLayoutGroup;
		private RectTransform _rectTransform;
		private RectTransform _rootPanel;
		private RectTransform _clashTransform;
		private RectTransform _miscTransform;

		public float PaddingLeft;
		public float PaddingRight;
		public float PaddingTop;
		public float PaddingBottom;

		private void Awake()
		{
			this._gridLayoutGroup = this.GetComponent<GridLayoutGroup>();
			this._rectTransform = this.GetComponent<RectTransform>();
			this._rootPanel = this.transform.parent.GetComponent<RectTransform>();
			this._clashTransform = GameObject.Find("Clashes").GetComponent<RectTransform>();
			this._miscTransform = GameObject.Find("MiscButtons").GetComponent<RectTransform>();
		}

        private void Update()
		{
			this._rootPanel.sizeDelta = new Vector2(Screen.width, Screen.height * 0.6f);

			float screenWidth = this._rectTransform.rect.width;
			float screenHeight = this._rectTransform.rect.height;

			// Set the cell size based on the screen size, additional padding, and division
			float cellWidth = screenWidth / 2.0f - PaddingLeft - PaddingRight;
			float cellHeight = screenHeight / 8.0f - PaddingTop - PaddingBottom;
			// Example: a 800 by 640 rect with every padding at 10 gives cells of 800/2 - 20 = 380
			// by 640/8 - 20 = 60.
			this._gridLayoutGroup.cellSize = new Vector2(cellWidth, cellHeight);

			// The 0.62 factor places these a little lower than the panel's 0.6 height, 10 units in
			// from the left.
			this._clashTransform.anchoredPosition = new Vector2(10, -Screen.height * 0.62f);

			this._miscTransform.sizeDelta = new Vector2(this._miscTransform.rect.width, Screen.height * 0.3f);
			this._miscTransform.anchoredPosition = new Vector2(10, -Screen.height * 0.62f);
		}
	}

}
