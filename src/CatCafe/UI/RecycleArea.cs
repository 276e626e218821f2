/*
 * A slide-in recycle icon that acts as a drop target. Awake sizes the collider to the rect and
 * hides the icon instantly. Show slides the icon in from a hidden offset and only counts it as
 * shown once the slide finishes. Hide counts it as hidden at once. Pointer enter and exit scale
 * the icon up and back down. IsPointInRecycleArea is true only while the pointer is over the area
 * and the icon is fully shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Runaway.Extensions;
using DG.Tweening;

namespace CatCafe.UI
{

    public class RecycleArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Image _recycleImage;
        private BoxCollider2D _boxCollider;

        /// <summary>
        /// Local position of the icon when it is hidden, to the left of its resting place at zero.
        /// </summary>
        private Vector2 _hiddenOffset = new Vector2(-120f, 0);
        private float _animationSpeed = 0.3f;
        private float _scaleSpeed = 0.1f;
        private float _highlightScale = 1.2f;

        private bool _isPointerOver;
        private bool _isHidden;

        private void Awake()
        {
            _recycleImage = transform.SearchForNamedChild<Image>("RecycleIcon");
            _boxCollider = GetComponent<BoxCollider2D>();
            var rect = (transform as RectTransform).rect;
            // Matches the collider box to the RectTransform's rect so pointer hits line up with
            // the visible area.
            _boxCollider.size = new Vector2(rect.width, rect.height);
            Hide(true);
        }

        public bool IsPointInRecycleArea()
        {
            return _isPointerOver && !_isHidden;
        }

        /// <summary>
        /// _isHidden turns true immediately, even while the slide-out is still playing, so drops
        /// stop counting at once.
        /// </summary>
        public void Hide(bool instant = false)
        {
            if (instant)
            {
              _recycleImage.gameObject.SetActive(false);
            }
            else
            {
                // Kills any running show or scale tween on the icon first, so the two animations
                // cannot run together.
                _recycleImage.transform.DOKill();
                Sequence hideAnimationSq = DOTween.Sequence().SetTarget(_recycleImage.transform);
                hideAnimationSq.Append(_recycleImage.transform.DOLocalMove(_hiddenOffset, _animationSpeed).SetEase(Ease.InOutSine));
                hideAnimationSq.OnComplete(() => { _recycleImage.gameObject.SetActive(false); });
            }

            _isHidden = true;
        }

        public void Show()
        {
            _recycleImage.gameObject.SetActive(true);
            // Always starts from the hidden offset at scale 1, which also cancels any leftover
            // highlight.
            _recycleImage.transform.localPosition = _hiddenOffset;
            _recycleImage.transform.localScale = Vector3.one;

            _recycleImage.transform.DOKill();
            Sequence showAnimationSq = DOTween.Sequence().SetTarget(_recycleImage.transform);
            showAnimationSq.Append(_recycleImage.transform.DOLocalMove(Vector2.zero, _animationSpeed).SetEase(Ease.InOutSine));
            // _isHidden clears only after the 0.3 s slide finishes. A Hide during that time kills
            // this sequence, so this callback does not run.
            showAnimationSq.OnComplete(() => { _isHidden = false; });
        }

        public void Highlight()
        {
            _recycleImage.transform.DOScale(_highlightScale, _scaleSpeed);
        }

        public void RemoveHighlight()
        {
            _recycleImage.transform.DOScale(1, _scaleSpeed);
        }

        /// <summary>
        /// Only scales up when the pointer moves from outside to inside, so repeated enter events
        /// do not restart the tween.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!_isPointerOver)
            {
                Highlight();
            }

            _isPointerOver = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_isPointerOver)
            {
                RemoveHighlight();
            }

            _isPointerOver = false;
        }

    }

}
