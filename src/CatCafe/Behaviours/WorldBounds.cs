using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Behaviours
{
    /// <summary>
    /// A world-space rectangle given by this object's RectTransform (position, size and pivot), so
    /// the ExpansionManager can resize it and Bounds follows at once. Only x and y count.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class WorldBounds : MonoBehaviour
    {
        public Bounds Bounds
        {
            get
            {
                Vector3[] corners = new Vector3[4];
                ((RectTransform)transform).GetWorldCorners(corners);

                Vector2 min = corners[0];
                Vector2 max = corners[0];
                foreach (Vector3 corner in corners)
                {
                    min = new Vector2(Mathf.Min(min.x, corner.x), Mathf.Min(min.y, corner.y));
                    max = new Vector2(Mathf.Max(max.x, corner.x), Mathf.Max(max.y, corner.y));
                }

                return new Bounds((min + max) / 2f, max - min);
            }
        }

        public bool IsPointInBounds(Vector2 point)
        {
            Bounds bounds = Bounds;
            return point.x >= bounds.min.x && point.x <= bounds.max.x && point.y >= bounds.min.y && point.y <= bounds.max.y;
        }

        public Vector2 GetClosestInBoundsPoint(Vector2 point)
        {
            return GetClosestInBoundsPoint(point, Vector2.zero);
        }

        /// <summary>
        /// The nearest point where a box of these half extents around it stays inside, e.g. the
        /// camera's. Along an axis where the bounds are narrower than the box, the centre is
        /// returned.
        /// </summary>
        public Vector2 GetClosestInBoundsPoint(Vector2 point, Vector2 halfExtents)
        {
            Bounds bounds = Bounds;
            return new Vector2(
                ClampInto(point.x, bounds.min.x + halfExtents.x, bounds.max.x - halfExtents.x),
                ClampInto(point.y, bounds.min.y + halfExtents.y, bounds.max.y - halfExtents.y));
        }

        /// <summary>
        /// One point per slot, left to right: the width is cut into count equal slots and each
        /// point sits at its slot's centre on the middle line, moved up to jitter units at random
        /// on each axis but never out of the bounds. Example: width 6 from x = 0 and count 3 gives
        /// x = 1, 3, 5 before the jitter.
        /// </summary>
        public List<Vector2> GetLeftHorizontalDistributedPoints(int count, float jitter)
        {
            Bounds bounds = Bounds;
            float slotWidth = bounds.size.x / count;

            List<Vector2> points = new List<Vector2>();
            for (int i = 0; i < count; i++)
            {
                Vector2 point = new Vector2(bounds.min.x + slotWidth * (i + 0.5f), bounds.center.y);
                point += new Vector2(Random.Range(-jitter, jitter), Random.Range(-jitter, jitter));
                points.Add(GetClosestInBoundsPoint(point));
            }

            return points;
        }

        private static float ClampInto(float value, float min, float max)
        {
            if (min > max)
            {
                return (min + max) / 2f;
            }

            return Mathf.Clamp(value, min, max);
        }
    }
}
