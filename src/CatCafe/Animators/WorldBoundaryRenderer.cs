using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Animators
{
    /// <summary>
    /// IRenderer with no visuals: every call does nothing, the size is zero and the mode is the
    /// enum default.
    /// </summary>
    public class WorldBoundaryRenderer : MonoBehaviour, IRenderer
    {
        public AnimationMode GetCurrentMode()
        {
            return default(AnimationMode);
        }

        public Vector2 GetRendererSize()
        {
            // Zero size means anything sized from this renderer, such as a shadow, gets only its
            // own padding.
            return Vector2.zero;
        }

        public void PlayAnimationOneShot(string animation)
        {
        }

        public void QueueAnimation(string animation)
        {
        }

        public void ResetRendererTint()
        {
        }

        public void SetAnimation(string animation)
        {
        }

        public void SetAnimationSpeedModifier(float modifier)
        {
        }

        public void SetAnimatorOffset(Vector2 offset)
        {
        }

        public void SetFaceRight(bool right)
        {
        }

        public void SetMode(AnimationMode mode)
        {
        }

        public void SetRendererTint(Color color)
        {
        }

        public void SetResourcePath(string path)
        {
        }

        public void SetSortingLayer(string sortingLayer)
        {
        }
    }
}
