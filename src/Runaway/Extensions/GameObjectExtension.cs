using System.Collections.Generic;
using UnityEngine;

namespace Runaway.Extensions
{
    /// <summary>
    /// Finds a child by name, or by a slash-separated path of names, below a transform.
    /// </summary>
    public static class GameObjectExtension
    {
        /// <summary>
        /// Each path segment is looked up below the one found before it: a direct child of that
        /// name first, otherwise the shallowest descendant of that name (siblings in order).
        /// Returns null when a segment is missing; a required lookup also logs a warning.
        /// </summary>
        public static Transform SearchForNamedChild(this Transform parent, string path, bool required = true)
        {
            Transform current = parent;
            foreach (string name in path.Split('/'))
            {
                current = FindShallowest(current, name);
                if (current == null)
                {
                    if (required)
                    {
                        Debug.LogWarningFormat("SearchForNamedChild: no \"{0}\" below {1}", path, parent.name);
                    }
                    return null;
                }
            }
            return current;
        }

        /// <summary>
        /// The component T on the child found by SearchForNamedChild, or null.
        /// </summary>
        public static T SearchForNamedChild<T>(this Transform parent, string path, bool required = true) where T : Component
        {
            Transform child = SearchForNamedChild(parent, path, required);
            return child == null ? null : child.GetComponent<T>();
        }

        private static Transform FindShallowest(Transform root, string name)
        {
            Queue<Transform> queue = new Queue<Transform>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                Transform current = queue.Dequeue();
                for (int i = 0; i < current.childCount; i++)
                {
                    Transform child = current.GetChild(i);
                    if (child.name == name)
                    {
                        return child;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }
    }
}
