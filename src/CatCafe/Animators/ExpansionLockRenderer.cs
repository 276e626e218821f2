/*
 * Shows a lock marker made of a child canvas and a text label, and lets callers change the label
 * or toggle it. It also fills the IRenderer interface: the remaining members return fixed values
 * or do nothing. Awake resolves both components, so SetLabel and SetVisible rely on it having run
 * first.
 */
using CatCafe.Enums;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.Animators
{
public class ExpansionLockRenderer : MonoBehaviour, CatCafe.Animators.IRenderer
{
	private Canvas _canvas;
	private Text _text;

        private void Awake()
        {
                // The text lookup starts from this canvas's transform, so LevelText is found only
                // when it sits beneath the child named Canvas.
                _canvas = transform.SearchForNamedChild<Canvas>("Canvas");
                _text = _canvas.transform.SearchForNamedChild<Text>("LevelText");
        }

        public void SetLabel(string text)
        {
                _text.text = text;
        }

        public void SetVisible(bool visible)
        {
                // Switching the whole canvas object hides the label together with anything else on
                // that canvas.
                _canvas.gameObject.SetActive(visible);
        }

        #region Unused.
        public AnimationMode GetCurrentMode()
        {
                return AnimationMode.Idle;
        }

        public Vector2 GetRendererSize()
        {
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
        #endregion
}
}
