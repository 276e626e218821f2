using UnityEngine;

namespace CatCafe.UI
{
	// Attach this to any canvas to make it resize to a given area rectangle
	// relative to the current screen resolution.
	public class CanvasResizer : MonoBehaviour {
		public void ResizeCanvas(Rect area)
		{
			// Area is in screen pixels; dividing by the screen size turns it into the 0..1 anchor
			// space, so a 1080x1920 area at (0,0) on that screen gives anchors (0,0) to (1,1).
			RectTransform transform = this.transform as RectTransform;
			Vector2 min = area.position;
			Vector2 max = area.position + area.size;
			min.x /= Screen.width;
			min.y /= Screen.height;
			max.x /= Screen.width;
			max.y /= Screen.height;
			transform.anchorMin = min;
			transform.anchorMax = max;
		}
	}
}
