using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Animators
{
    /// <summary>
    /// What an AI and its behaviour drive on the visual side of a character or object, whether it
    /// is a Spine animator or a plain sprite renderer.
    /// </summary>
    public interface IRenderer
    {
        AnimationMode GetCurrentMode();

        void SetMode(AnimationMode mode);

        void SetAnimation(string animation);

        void SetFaceRight(bool right);

        void SetAnimationSpeedModifier(float modifier);

        void SetSortingLayer(string sortingLayer);

        Vector2 GetRendererSize();

        void SetAnimatorOffset(Vector2 offset);

        void SetRendererTint(Color color);

        void ResetRendererTint();
    }
}
