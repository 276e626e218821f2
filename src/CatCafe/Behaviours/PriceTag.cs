/*
 * Dangles a price tag from a moving target on a simulated string. SetTarget places the tag a
 * string length to the left of the anchor and starts a coroutine. Each frame, the coroutine pulls
 * the tag toward its rest point using damped velocity, clamps the result, redraws the string from
 * the tag to the anchor, and tilts the tag by how far it moved vertically. Passing a null target
 * stops the coroutines and leaves the tag where it last was.
 */
using System.Collections.Generic;
using System.Collections;
using CatCafe.Animators;
using UnityEngine;
using UnityEngine.UI;
using Runaway.Extensions;
using Zenject;

namespace CatCafe.Behaviours
{
    public class PriceTag : MonoBehaviour
    {

        private StringRenderer _stringRenderer;
        private PriceTagRenderer _priceTagRenderer;

        private Transform _targetTransform;

        private Vector2 _priceTagOffset;
        private Vector2 _targetAnchorOffset;

        /// <summary>
        /// Past this distance the tag is dragged directly instead of only accelerated.
        /// </summary>
        private float _distanceMax = 1.25f;
        private float _speed = 3.0f;
        private float _damping = 0.7f;

        private float _baseRotation = 25.0f;
        private float _rotationMultiplier = 30.0f;

        const float _stringLength = 0.5f;

        private Vector2 _velocity = Vector2.zero;
        private Vector2 _lastPosition = Vector2.zero;

        public Transform TargetTransform { get; set;}
        public AnimatorBase TargetAnimator { get; set;}

        public void Awake()
        {
            _stringRenderer = transform.SearchForNamedChild<StringRenderer>("TagStringRenderer");
            _priceTagRenderer = transform.SearchForNamedChild<PriceTagRenderer>("PriceTagRenderer");
        }

        public void Start()
        {

        }

        public void SetText(string text)
        {
            _priceTagRenderer.SetLabelText(text);
        }

        public void SetTarget(Transform target, Vector2 offset, float length = _stringLength)
        {
            if (target == null)
            {
                StopAllCoroutines();
                return;
            }

            _targetAnchorOffset = offset;
            // The rest point sits `length` to the left of the anchor offset. With offset (0.2,
            // 0.1) and the default length 0.5, it is (-0.3, 0.1) from the target.
            _priceTagOffset = new Vector2(-length + offset.x, offset.y);
            _targetTransform = target;
            _priceTagRenderer.transform.position = _targetTransform.position + (Vector3) _priceTagOffset;
            _lastPosition = transform.position;
            StartCoroutine(RunTagPhysics());
        }

        IEnumerator RunTagPhysics()
        {
            while (true)
            {
                var targetPosition = (Vector2)_targetTransform.position + _priceTagOffset;
                Vector2 delta = targetPosition - _lastPosition;
                float deltaMag = delta.magnitude;

                // Beyond 1.25 units, part of the gap is closed at once. For deltaMag 2.5, diff is
                // 2.5 - 2.5 / 1.25 = 0.5 units moved directly.
                if (deltaMag > _distanceMax)
                {
                    float diff = deltaMag - deltaMag / _distanceMax;
                     _priceTagRenderer.transform.position = Vector2.MoveTowards(_priceTagRenderer.transform.position, targetPosition, diff);
                    _velocity = _velocity + (delta * Time.deltaTime);
                    _velocity *= _damping;
                }
                else
                {
                    // Inside the range, the pull grows with distance: delta times (1 + deltaMag).
                    // A gap of 1 gives twice the pull of a bare spring.
                    _velocity = _velocity + ((delta + delta * deltaMag) * Time.deltaTime);
                    _velocity *= _damping;
                }

                // The velocity already includes Time.deltaTime, so here it is only scaled by
                // _speed (3).
                var newPosition = (Vector2)_priceTagRenderer.transform.position + _velocity * _speed;
                var newPosition2 = ClampPosition(newPosition);
                _priceTagRenderer.transform.position = newPosition2;
                _stringRenderer.UpdateString(_priceTagRenderer.transform.position, _targetTransform.transform.position + (Vector3) _targetAnchorOffset);

                // The tag tilts 25 degrees at rest, plus 30 degrees per unit of vertical gap. A
                // delta.y of 0.5 gives 40 degrees.
                float r = _baseRotation + (delta.y * _rotationMultiplier);
                _priceTagRenderer.transform.rotation = Quaternion.Euler(0, 0, r);

                // The renderer's position is stored so the next frame's delta measures the gap
                // that remains.
                _lastPosition = _priceTagRenderer.transform.position;
                yield return null;
            }
        }

        /// <summary>
        /// Keeps each axis within ±1000 so the integration cannot drive the tag arbitrarily far
        /// away.
        /// </summary>
        private Vector2 ClampPosition(Vector2 pos)
        {
          if (pos.x > 1000f)
            pos.x = 1000f;
          else if (pos.x < -1000.0)
            pos.x = -1000f;
          if (pos.y > 1000f)
            pos.y = 1000f;
          else if (pos.y < -1000f)
            pos.y = -1000f;
          return pos;
        }

        public class Factory : Factory<PriceTag>
        {
        }

    }

}
