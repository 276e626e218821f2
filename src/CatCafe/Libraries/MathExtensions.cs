using UnityEngine;

namespace CatCafe.Libraries
{
    public static class MathExtensions
    {
        /// <summary>
        /// Springs from start to end as t runs from 0 to 1: it overshoots end, swings back under
        /// it and settles, reaching end exactly at t = 1 (t is clamped to 0..1).
        /// </summary>
        public static float Spring(float start, float end, float t)
        {
            t = Mathf.Clamp01(t);
            float damping = (1f - t) * (1f - t);
            float progress = 1f - damping * (float)System.Math.Cos(3.0 * System.Math.PI * t);
            return start + (end - start) * progress;
        }
    }
}
