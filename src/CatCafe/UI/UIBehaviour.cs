/*
 * Base for UI panels. It tracks whether the menu is shown, lets the back button hide it, and
 * provides fades and eased slides on anchored positions. IsActive is written by ShowMenu and
 * HideMenu and read by ToggleMenu and the back-button handler; it is not read back from the
 * GameObject. Slides run as coroutines that share one handle, so starting any slide stops the
 * previous one, even if it was moving a different transform. Subclasses override the empty
 * transition and refresh hooks.
 */
using CatCafe.Managers;
using CatCafe.UIControllers;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CatCafe.UI
{
    public class UIBehaviour : MonoBehaviour
    {
        private BackButtonManager _backButtonManager;

        private Coroutine _moveCoroutine;

        public RectTransform RectTransform { get { return transform as RectTransform; } }

        public Vector2 AnchoredPosition
        {
            get
            {
                return (transform as RectTransform).anchoredPosition;
            }
            set
            {
                (transform as RectTransform).anchoredPosition = value;
            }
        }

        public bool IsActive { get; protected set; }

        #region Init/Hide/Show

        /// <summary>
        /// Registers HandleOnBackButton under menuName with 100 as the third argument. Subclasses
        /// have to call this themselves.
        /// </summary>
        protected void Initialise(BackButtonManager backButtonManager, string menuName)
        {
            _backButtonManager = backButtonManager;
            _backButtonManager.AddBackButtonAction(menuName, HandleOnBackButton, 100);
        }

        /// <summary>
        /// Returns whether the press was used: true after hiding an active menu, false when the
        /// menu is already hidden.
        /// </summary>
        protected virtual bool HandleOnBackButton()
        {
            if (IsActive)
            {
                HideMenu();
                return true;
            }

            return false;
        }

        public virtual void HideMenu()
        {
            IsActive = false;
            gameObject.SetActive(false);
        }

        public virtual void ShowMenu()
        {
            IsActive = true;
            gameObject.SetActive(true);
        }


        public virtual void ToggleMenu()
        {
            if (IsActive)
            {
                HideMenu();
            }
            else
            {
                ShowMenu();
            }
        }
        #endregion

        #region Animation

        /// <summary>
        /// Every active Text and Image under sectionRoot, the root included, is set to alpha 0 and
        /// tweened to alpha 1 over fadeDuration. Each ends fully opaque whatever alpha it started
        /// with.
        /// </summary>
        public virtual void FadeInSection(Transform sectionRoot, float fadeDuration)
        {
            var childTexts = sectionRoot.GetComponentsInChildren<Text>();
            foreach (Text childText in childTexts)
            {
                Color endColor = childText.color;
                endColor.a = 0;
                childText.color = endColor;
                childText.DOFade(1f, fadeDuration);
            }

            var childImages = sectionRoot.GetComponentsInChildren<Image>();
            foreach (Image childImage in childImages)
            {
                Color endColor = childImage.color;
                endColor.a = 0;
                childImage.color = endColor;
                childImage.DOFade(1f, fadeDuration);
            }
        }

        //Animate this uitweeney to a passed target
        public void AnimateMovement(Vector2 endPosition, float travelTime)
        {
            if (_moveCoroutine != null)
                StopCoroutine(_moveCoroutine);
            // The handle is kept so the next AnimateMovement call, from either overload, can stop
            // this slide.
            _moveCoroutine = StartCoroutine(LerpObject(endPosition, travelTime));
        }

        //Lerp smoothly and use ParametricBlend. (it gives smooth speed changes in lerps)
        protected IEnumerator LerpObject(Vector2 endPosition, float travelTime)
        {
            var startPosition = AnchoredPosition;
            var currentTime = 0.0f;
            // Time.deltaTime usually carries currentTime past travelTime on the last frame, so the
            // assignment after the loop snaps exactly to endPosition.
            while (currentTime <= travelTime)
            {
                currentTime += Time.deltaTime;
                float normalizedValue = currentTime / travelTime;

                float smoothed = ParametricBlend(normalizedValue);

                AnchoredPosition = Vector2.Lerp(startPosition, endPosition, smoothed);
                yield return null;
            }

            AnchoredPosition = endPosition;
        }

        //Animate a given subject to a passed target
        public void AnimateMovement(Transform subject, Vector2 endPosition, float travelTime)
        {
            if (_moveCoroutine != null)
                StopCoroutine(_moveCoroutine);
            _moveCoroutine = StartCoroutine(LerpObject(subject, endPosition, travelTime));
        }

        /// <summary>
        /// Same easing as the other LerpObject, but applied to subject's own RectTransform, whose
        /// start position is read once at the beginning.
        /// </summary>
        protected IEnumerator LerpObject(Transform subject, Vector2 endPosition, float travelTime)
        {
            var startPosition = (subject.transform as RectTransform).anchoredPosition;
            var currentTime = 0.0f;
            while (currentTime <= travelTime)
            {
                currentTime += Time.deltaTime;
                float normalizedValue = currentTime / travelTime;

                float smoothed = ParametricBlend(normalizedValue);

                (subject.transform as RectTransform).anchoredPosition = Vector2.Lerp(startPosition, endPosition, smoothed);
                yield return null;
            }

            (subject.transform as RectTransform).anchoredPosition = endPosition;
        }

        //Used for a balanced lerp
        protected float ParametricBlend(float t)
        {
            // Maps 0 to 0, 0.5 to 0.5 and 1 to 1, easing at both ends. For example, t = 0.25 gives
            // 0.0625 / 0.625 = 0.1.
            float sqt = t * t;
            return sqt / (2.0f * (sqt - t) + 1.0f);
        }
        #endregion

        #region Menu Transitions

        /// <summary>
        /// Both transitions finish after one frame until a subclass overrides them.
        /// </summary>
        public virtual IEnumerator AnimateOut(UIMenuController controller)
        {
            yield return null;
        }

        public virtual IEnumerator AnimateIn(UIMenuController controller)
        {
            yield return null;
        }
        #endregion

        public virtual void RefreshPanel()
        {
        }
    }
}
