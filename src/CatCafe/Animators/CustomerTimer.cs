/*
 * Shows a countdown text above a customer until an expiry time. SetInteractionTime replaces any
 * running countdown with a coroutine that reads the current time from TimeManager every frame and
 * writes the remaining time into the text. The countdown asks the base widget to peek for 4
 * seconds when it starts, and again once fewer than 15 seconds remain. Fading only changes the
 * text's alpha, a step each frame. Initialize must run through injection before any other member,
 * because every member works on the child text it finds.
 */
using System;
using System.Collections;
using CatCafe.Behaviours;
using CatCafe.Instances;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using Zenject;

namespace CatCafe.Animators
{
    public class CustomerTimer : BehaviourWidget
    {
        /// <summary>
        /// Child text found by the name "TimerText"; visibility, alpha and the countdown string all
        /// go through this one TextMesh.
        /// </summary>
        private TextMesh _interactionTimerText;

        /// <summary>
        /// Kept so a new expiry can stop the old countdown; without it two routines would write to
        /// the same text.
        /// </summary>
        private Coroutine _timerCoroutine;

        private TimeManager _timeManager;

        
        #region Initialization
        [Inject]
        void Initialize(TimeManager timeManager)
        {
            _timeManager = timeManager;
        
            // Found by name under this transform, so the prefab needs a child called "TimerText".
            _interactionTimerText = transform.SearchForNamedChild<TextMesh>("TimerText");
            
            MeshRenderer textRenderer = _interactionTimerText.GetComponent<MeshRenderer>();
            // The sorting layer is set on the MeshRenderer because a TextMesh draws through it.
            textRenderer.sortingLayerName = "FrontEffects";
        }
        #endregion

        public void SetInteractionTime(DateTime expiryTime)
        {
            // Stopping first means repeated calls replace the countdown rather than stacking.
            if (_timerCoroutine != null) StopCoroutine(_timerCoroutine);
            _timerCoroutine = StartCoroutine(TimerRoutine(expiryTime));
        }

        
        #region Set Display
        #region Set Display Widget
        /// <summary>
        /// The text is visible only when a show is requested and the widget is also active; every
        /// other combination hides it.
        /// </summary>
        protected override void SetDisplayWidget(bool show)
        {
            if (show && _widgetIsActive)
            {
                _interactionTimerText.gameObject.SetActive(true);
            }
            else
            {
                _interactionTimerText.gameObject.SetActive(false);
            }
        }
        #endregion
        
        #region Fade Widget
        protected override void SetWidgetAlpha(float alpha)
        {
            // Color is a struct, so it is copied, changed and assigned back; only alpha changes
            // and RGB is kept.
            Color c = _interactionTimerText.color;
            c.a = alpha;
            _interactionTimerText.color = c;
        }

        protected override IEnumerator FadeWidget(bool fadingIn)
        {
            WantsToShow = fadingIn;
            if (fadingIn) {
                // An inactive widget is activated at alpha 0, so the fade starts from transparent
                // rather than from a stale alpha.
                if (!_widgetIsActive) {
                    SetWidgetActive(true);
                    SetWidgetAlpha(0f);
                }
                while (_interactionTimerText.color.a < 1f) {
                    // Alpha rises by deltaTime times the speed each frame, so the fade takes about
                    // the same time at any frame rate; the last step is not clamped and can pass
                    // 1.
                    float newAlpha = _interactionTimerText.color.a + Time.deltaTime * WIDGET_FADE_IN_SPEED;
                    SetWidgetAlpha(newAlpha);
                    yield return 0;
                }
            }
            else
            {
                while (_interactionTimerText.color.a > 0f)
                {
                    float newAlpha = _interactionTimerText.color.a - Time.deltaTime * WIDGET_FADE_OUT_SPEED;
                    SetWidgetAlpha(newAlpha);
                    yield return 0;
                }
                // Deactivated only after alpha reaches 0 or below, so the fade-out is seen in
                // full.
                SetWidgetActive(false);
            }
        }
        #endregion

        #region Show / Hide Widget Temporarily
        protected override IEnumerator PeekAtWidgetRoutine(float duration)
        {
            // Delay activation until furniture mode is deactivated
            while (_furnitureManager.IsFurnitureModeActive()) yield return 0;
            
            // Fades in if the widget is off or only partly visible; a widget already fully shown
            // is left as is.
            if (!_widgetIsActive || _interactionTimerText.color.a < 1f)
            {
                BeginFadeWidget(true);
            }

            // A longer request extends the remaining cooldown and a shorter one never cuts it:
            // with 2 seconds left, a 4 second peek sets 4, and a 1 second peek keeps 2.
            if (duration > _widgetDisplayCooldown) _widgetDisplayCooldown = duration; 

            while (_widgetDisplayCooldown > 0f)
            {
                _widgetDisplayCooldown -= Time.deltaTime;
                yield return 0;
            }
            // Fades out only when the full, possibly extended, cooldown has run out.
            BeginFadeWidget(false);
        }
        #endregion
        #endregion

        public void SetTimerPostion(Vector2 position)
        {
            // Moves only the text and not this object; the Vector2 becomes a world position with z
            // of 0.
            _interactionTimerText.transform.position = position;
        }
        
        private IEnumerator TimerRoutine(DateTime expiryTime)
        {
            // The opening 4 second peek starts even when the expiry has already passed.
            PeekAtWidget(4f);

            // If the expiry is already past, the loop is skipped and the widget is deactivated at
            // once, without any text being written.
            TimeSpan timeToTake = expiryTime - _timeManager.GetTime();
            int secondsRemainingWhenShowTimer = 15;
            bool showRemainingTime = false;
            while (timeToTake > TimeSpan.Zero)
            {
                // The flag limits this to one extra peek: at 14.9 seconds left it fires once for
                // 15 seconds, which lasts until expiry.
                if (!showRemainingTime &&
                    timeToTake < TimeSpan.FromSeconds(secondsRemainingWhenShowTimer))
                {
                    showRemainingTime = true;
                    PeekAtWidget(secondsRemainingWhenShowTimer);
                }
                
                // Worked out after the loop check, so the last string written can be for a span of
                // zero or below before the loop ends.
                timeToTake = expiryTime - _timeManager.GetTime();
                _interactionTimerText.text = TimeManager.GetFriendlyTimeString(timeToTake, true);
                // Yielding null resumes next frame, so the text is refreshed once per frame.
                yield return null;
            }
            
            SetWidgetActive(false);
        }
    }
}
