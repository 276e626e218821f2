using System.Collections;
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Animators
{
    /// <summary>
    /// The fade and peek routines that widgets override, with defaults that fade the stored
    /// colour's alpha, and the IRenderer members, which a widget does not use.
    /// </summary>
    public partial class BehaviourWidget
    {
        #region Fade Widget

        /// <summary>
        /// Fading in starts from transparent only when the widget was hidden; fading out hides it
        /// once the alpha reaches 0.
        /// </summary>
        protected virtual IEnumerator FadeWidget(bool fadingIn)
        {
            if (fadingIn)
            {
                if (!_widgetIsActive)
                {
                    SetWidgetActive(true);
                    SetWidgetAlpha(0f);
                }

                while (_currentColor.a < 1f)
                {
                    SetWidgetAlpha(_currentColor.a + Time.deltaTime * WIDGET_FADE_IN_SPEED);
                    yield return 0;
                }
            }
            else
            {
                while (_currentColor.a > 0f)
                {
                    SetWidgetAlpha(_currentColor.a - Time.deltaTime * WIDGET_FADE_OUT_SPEED);
                    yield return 0;
                }

                SetWidgetActive(false);
            }
        }

        /// <summary>
        /// Shows the widget for the duration, then fades it out. A longer request extends the
        /// time left; a shorter one never cuts it.
        /// </summary>
        protected virtual IEnumerator PeekAtWidgetRoutine(float duration)
        {
            if (!_widgetIsActive || _currentColor.a < 1f)
            {
                BeginFadeWidget(true);
            }

            if (duration > _widgetDisplayCooldown)
            {
                _widgetDisplayCooldown = duration;
            }

            while (_widgetDisplayCooldown > 0f)
            {
                _widgetDisplayCooldown -= Time.deltaTime;
                yield return 0;
            }

            BeginFadeWidget(false);
        }

        /// <summary>
        /// Overrides that draw the alpha must call this too, as the default fade reads it back.
        /// </summary>
        protected virtual void SetWidgetAlpha(float alpha)
        {
            _currentColor.a = alpha;
        }

        #endregion

        #region Unused IRenderer members

        public AnimationMode GetCurrentMode()
        {
            return AnimationMode.Idle;
        }

        public void SetMode(AnimationMode mode)
        {
        }

        public void SetAnimation(string animation)
        {
        }

        public void SetFaceRight(bool right)
        {
        }

        public void SetAnimationSpeedModifier(float modifier)
        {
        }

        public void SetSortingLayer(string sortingLayer)
        {
        }

        public Vector2 GetRendererSize()
        {
            return Vector2.zero;
        }

        public void SetAnimatorOffset(Vector2 offset)
        {
        }

        #endregion
    }
}
