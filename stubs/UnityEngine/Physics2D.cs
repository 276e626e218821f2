// Stand-in for UnityEngine's 2D physics: box and circle colliders, overlap queries, and trigger messages between overlapping colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }

        // Axis-aligned box in world space (rotation ignored).
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); }
        }

        internal virtual bool Overlaps(Bounds box)
        {
            Bounds b = bounds;
            return b.min.x <= box.max.x && b.max.x >= box.min.x && b.min.y <= box.max.y && b.max.y >= box.min.y;
        }

        internal virtual bool Overlaps(Vector2 center, float radius)
        {
            return CircleHitsBox(center, radius, bounds);
        }

        internal static bool CircleHitsBox(Vector2 center, float radius, Bounds box)
        {
            float dx = Math.Max(box.min.x - center.x, Math.Max(0f, center.x - box.max.x));
            float dy = Math.Max(box.min.y - center.y, Math.Max(0f, center.y - box.max.y));
            return dx * dx + dy * dy <= radius * radius;
        }

        internal bool Overlaps(Collider2D other)
        {
            CircleCollider2D circle = other as CircleCollider2D;
            return circle != null ? Overlaps((Vector2)circle.bounds.center, circle.WorldRadius) : Overlaps(other.bounds);
        }

        /// <summary>
        /// The contact filter is ignored in this stub, so overlapping enabled colliders are listed
        /// until results is full, while Unity applies the filter's layer mask, depth and trigger
        /// settings.
        /// </summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D other in Physics2D.ActiveColliders())
            {
                if (count < results.Length && other != this && Overlaps(other))
                {
                    results[count++] = other;
                }
            }
            return count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.TransformPoint(offset), new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), 0f));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                return new Bounds(transform.TransformPoint(offset), new Vector3(2f * r, 2f * r, 0f));
            }
        }

        internal override bool Overlaps(Bounds box)
        {
            return CircleHitsBox(bounds.center, WorldRadius, box);
        }

        internal override bool Overlaps(Vector2 center, float radius)
        {
            float reach = WorldRadius + radius;
            return ((Vector2)bounds.center - center).sqrMagnitude <= reach * reach;
        }
    }

    public struct ContactFilter2D
    {
        public ContactFilter2D NoFilter()
        {
            return new ContactFilter2D();
        }
    }

    public static class Physics2D
    {
        private static readonly Dictionary<long, Collider2D[]> _touching = new Dictionary<long, Collider2D[]>();

        // Every enabled collider on an active object; z plays no part.
        internal static List<Collider2D> ActiveColliders()
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.enabled)
                {
                    found.Add(c);
                }
            }
            return found;
        }

        // angle is taken as 0 (the box is axis-aligned).
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle)
        {
            Bounds box = new Bounds(point, size);
            return ActiveColliders().FindAll(c => c.Overlaps(box)).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return ActiveColliders().FindAll(c => c.Overlaps(point, radius)).ToArray();
        }

        // For the frame loop: sends OnTriggerEnter2D / OnTriggerStay2D / OnTriggerExit2D to the
        // MonoBehaviours of both objects of each pair of overlapping colliders. Colliders on one
        // object or on an object and its parent count as one body and do not touch each other.
        internal static void StepTriggers()
        {
            // Here any two overlapping colliders on different bodies get trigger messages, with no
            // isTrigger flag or Rigidbody2D needed, while in Unity one of the pair must be a
            // trigger and at least one must have a Rigidbody2D.
            List<Collider2D> colliders = ActiveColliders();
            HashSet<long> now = new HashSet<long>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (SameBody(a.transform, b.transform) || !a.Overlaps(b))
                    {
                        continue;
                    }
                    long key = Key(a, b);
                    now.Add(key);
                    bool stay = _touching.ContainsKey(key);
                    _touching[key] = new[] { a, b };
                    SendPair(a, b, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
                }
            }
            foreach (KeyValuePair<long, Collider2D[]> pair in new List<KeyValuePair<long, Collider2D[]>>(_touching))
            {
                if (!now.Contains(pair.Key))
                {
                    _touching.Remove(pair.Key);
                    if (pair.Value[0] != null && pair.Value[1] != null)
                    {
                        SendPair(pair.Value[0], pair.Value[1], "OnTriggerExit2D");
                    }
                }
            }
        }

        private static long Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        private static bool SameBody(Transform a, Transform b)
        {
            for (Transform t = a; t != null; t = t.parent)
            {
                if (t == b)
                {
                    return true;
                }
            }
            for (Transform t = b.parent; t != null; t = t.parent)
            {
                if (t == a)
                {
                    return true;
                }
            }
            return false;
        }

        private static void SendPair(Collider2D a, Collider2D b, string message)
        {
            foreach (MonoBehaviour mb in a.GetComponents<MonoBehaviour>())
            {
                // Disabled scripts get no message in this stub, while Unity sends trigger events
                // to disabled MonoBehaviours as well.
                if (a != null && b != null && mb.isActiveAndEnabled)
                {
                    EngineHost.Send(mb, message, b);
                }
            }
            foreach (MonoBehaviour mb in b.GetComponents<MonoBehaviour>())
            {
                if (a != null && b != null && mb.isActiveAndEnabled)
                {
                    EngineHost.Send(mb, message, a);
                }
            }
        }
    }
}
