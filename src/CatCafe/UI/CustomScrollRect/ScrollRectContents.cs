using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CatCafe.UI.CustomScrollRect
{
    /// <summary>
    /// The horizontally scrolling content of a ScrollRectContainer, holding its cards. It follows
    /// the pointer to a short way past either end, glides on after release and springs back to lie
    /// between MaxScrollWidth and 0.
    /// </summary>
    public class ScrollRectContents : MonoBehaviour, IDragHandler, IEndDragHandler
    {
        private const float Deceleration = 4f;
        private const float SpringSpeed = 10f;
        /// <summary>How far past either end the content can be dragged, so that cards stay in view.</summary>
        private const float MaxOverscroll = 100f;

        public event Action OnDragEvent;

        /// <summary>
        /// The lowest local x of the content, reached when its right end meets the view's; 0 or
        /// less.
        /// </summary>
        public float MaxScrollWidth;

        private float _velocity;

        public void OnDrag(PointerEventData eventData)
        {
            StopAllCoroutines();
            SetX(Mathf.Clamp(transform.localPosition.x + eventData.delta.x, MaxScrollWidth - MaxOverscroll, MaxOverscroll));
            _velocity = eventData.delta.x / Time.deltaTime;

            if (OnDragEvent != null)
            {
                OnDragEvent();
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            StopAllCoroutines();
            StartCoroutine(Glide());
        }

        public void ResetInertia()
        {
            _velocity = 0f;
        }

        public IEnumerator CheckBounds()
        {
            float target = Mathf.Clamp(transform.localPosition.x, MaxScrollWidth, 0f);
            while (Mathf.Abs(transform.localPosition.x - target) > 0.5f)
            {
                SetX(Mathf.Lerp(transform.localPosition.x, target, SpringSpeed * Time.deltaTime));
                yield return null;
            }
            SetX(target);
        }

        /// <summary>
        /// Coasts until the speed has died down or the content has left its bounds.
        /// </summary>
        private IEnumerator Glide()
        {
            while (Mathf.Abs(_velocity) > 1f && transform.localPosition.x <= 0f && transform.localPosition.x >= MaxScrollWidth)
            {
                SetX(transform.localPosition.x + _velocity * Time.deltaTime);
                _velocity *= Mathf.Max(0f, 1f - Deceleration * Time.deltaTime);
                yield return null;
            }
            _velocity = 0f;
            yield return CheckBounds();
        }

        private void SetX(float x)
        {
            transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
        }
    }
}
