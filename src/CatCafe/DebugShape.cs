using UnityEngine;

namespace CatCafe
{
    /// <summary>
    /// Drawing debug shapes for the scene
    /// This object is ran in the editor
    /// </summary>
	[ExecuteInEditMode]
	public abstract class DebugShape : MonoBehaviour
	{
		/// <summary>
		/// Update never reads AutoUpdate, so clearing it does not stop the drawing.
		/// </summary>
		public bool AutoUpdate = true;

		/// <summary>
		/// Update Shape before it is drawn
		/// </summary>
		public abstract void UpdateShape();

		/// <summary>
		/// Draw the shape
		/// </summary>
		public abstract void DrawShape();

		/// <summary>
		/// With ExecuteInEditMode this also runs in the editor, redrawing each frame because
		/// Debug.DrawLine lasts only one frame.
		/// </summary>
		void Update()
		{
			UpdateShape();
			DrawShape();
		}
	}
}
