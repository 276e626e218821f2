/*
 * Draws a rectangle outline of the given Size, centred on the transform's world position, using
 * Debug.DrawLine. The lines are only visible in the editor views that show debug lines, and each
 * lasts one frame.
 */
using UnityEngine;


namespace CatCafe
{
    public class DebugRectangle : DebugShape
    {
        public Vector2 Size;
        public Color Color;
        private Vector2[] _corners = new Vector2[4];

        public override void DrawShape()
        {
            // The corners go bottom-left, top-left, top-right, bottom-right, so the four segments
            // close the loop.
            _corners[0] = new Vector2(transform.position.x - (Size.x / 2), transform.position.y - (Size.y / 2));
            _corners[1] = new Vector2(transform.position.x - (Size.x / 2), transform.position.y + (Size.y / 2));
            _corners[2] = new Vector2(transform.position.x + (Size.x / 2), transform.position.y + (Size.y / 2));
            _corners[3] = new Vector2(transform.position.x + (Size.x / 2), transform.position.y - (Size.y / 2));

            DrawLineSegment(_corners[0], _corners[1]);
            DrawLineSegment(_corners[1], _corners[2]);
            DrawLineSegment(_corners[2], _corners[3]);
            DrawLineSegment(_corners[3], _corners[0]);
        }

        /// <summary>
        /// Needs a RectTransform. It copies the local rect size, so parent scaling is not applied
        /// to the outline.
        /// </summary>
        public override void UpdateShape()
        {
            Size = (transform as RectTransform).rect.size;
        }

        private void DrawLineSegment(Vector2 start, Vector2 end)
        {
            Debug.DrawLine(start, end, Color);
        }

    }

}
