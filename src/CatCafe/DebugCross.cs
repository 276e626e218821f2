using UnityEngine;

namespace CatCafe
{
    /// <summary>
    /// Draws a plus sign at the position with Debug.DrawLine, so it only shows in the Scene view or
    /// with Gizmos on.
    /// </summary>
    public class DebugCross : DebugShape
    {
        public Color Color;
        public float Size = 0.1f;

        /// <summary>
        /// Reused buffer so drawing each frame doesn't allocate.
        /// </summary>
        private Vector2[] _endPoints = new Vector2[4];
        
        public override void DrawShape()
        {
            // Arms span Size in total, half on each side of the centre.
            _endPoints[0] = new Vector2(transform.position.x - Size/2f, transform.position.y);
            _endPoints[1] = new Vector2(transform.position.x + Size/2f, transform.position.y);
            _endPoints[2] = new Vector2(transform.position.x, transform.position.y - Size/2f);
            _endPoints[3] = new Vector2(transform.position.x, transform.position.y + Size/2f);
            
            DrawSegment(_endPoints[0], _endPoints[1]);
            DrawSegment(_endPoints[2], _endPoints[3]);
        }

        public override void UpdateShape()
        {
        }
        
        public void DrawSegment(Vector2 start, Vector2 end)
        {
            Debug.DrawLine(start, end, Color);
        }
    }
}
