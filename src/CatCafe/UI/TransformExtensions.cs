using UnityEngine;

namespace CatCafe.UI
{
    public static class TransformExtensions
    {
        /// <summary>
        /// The lossy scale of the transform without its canvas's own scale: the local scales
        /// multiplied from the transform up to, but not including, the nearest object holding a
        /// Canvas (up to the root when there is none).
        /// </summary>
        public static Vector3 CanvaslessLossyScale(this Transform transform)
        {
            Vector3 scale = Vector3.one;
            for (Transform t = transform; t != null && t.GetComponent<Canvas>() == null; t = t.parent)
            {
                scale = Vector3.Scale(scale, t.localScale);
            }
            return scale;
        }
    }
}
