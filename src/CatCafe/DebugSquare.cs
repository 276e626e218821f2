/*
 * Draws a square outline of side Size, centred on the object's x and y position, as four debug
 * lines each time the base class updates.
 */
using UnityEngine;

namespace CatCafe
{
    /// <summary>
    /// Drawing Debug Squares in the scene
    /// </summary>
	public class DebugSquare : DebugShape
	{
		public Color Color;
		public float Size = 1f;

		/// <summary>
		/// Reused on every draw instead of allocating new corner points each frame.
		/// </summary>
		private Vector2[] _corners = new Vector2[4];

		public override void DrawShape()
		{
            // Corners go clockwise from bottom-left, so with Size 2 at the origin they are
            // (-1,-1), (-1,1), (1,1) and (1,-1), and the four segments below close the loop.
            _corners[0] = new Vector2(transform.position.x - Size / 2, transform.position.y - Size / 2);
            _corners[1] = new Vector2(transform.position.x - Size / 2, transform.position.y + Size / 2);
            _corners[2] = new Vector2(transform.position.x + Size / 2, transform.position.y + Size / 2);
            _corners[3] = new Vector2(transform.position.x + Size / 2, transform.position.y - Size / 2);

            DrawLineSegment(_corners[0], _corners[1]);
			DrawLineSegment(_corners[1], _corners[2]);
			DrawLineSegment(_corners[2], _corners[3]);
			DrawLineSegment(_corners[3], _corners[0]);
		}

		public override void UpdateShape()
		{
		}

		private void DrawLineSegment(Vector2 start, Vector2 end)
		{
			Debug.DrawLine(start, end, Color);
		}
	}
}
