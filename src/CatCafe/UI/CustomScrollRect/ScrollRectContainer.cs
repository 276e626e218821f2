using System.Collections.Generic;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UIControllers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.CustomScrollRect
{
    /// <summary>
    /// Bottom panel with a horizontal row of cards. The cards forward their pointer events here: a
    /// sideways drag scrolls the row, an upward drag stretches the pressed card and, pulled far
    /// enough, takes it out of the row (RemoveCard), handing the drag on to what it creates.
    /// </summary>
    public class ScrollRectContainer : UIBehaviour
    {
        private const float AnimationDuration = 0.25f;
        private const float DragDecisionDistance = 10f;
        private const float StretchStartDistance = 20f;
        private const float DragOutDistance = 120f;

        /// <summary>
        /// Space before the first card and between cards.
        /// </summary>
        public float WallCushioning = 10f;

        public ScrollRectCard _currentSelected;

        protected ScrollRectContents Contents;
        protected Transform ContentHolder;
        protected List<RectTransform> _cardRectTransformList = new List<RectTransform>();
        protected bool NavigatingToSection;

        protected WorldManager _worldManager;
        protected HintsManager _hintsManager;
        protected DeviceManager _deviceManager;
        private AudioManager _audioManager;

        private Text _statusText;
        private Vector2 _onScreenPosition;
        private HashSet<RectTransform> _builtCards = new HashSet<RectTransform>();
        private Vector2 _pointerDownPosition;
        private bool _scrolling;
        private bool _pullingCard;

        [Inject]
        private void InitialiseContainer(WorldManager worldManager, HintsManager hintsManager, DeviceManager deviceManager, AudioManager audioManager)
        {
            _worldManager = worldManager;
            _hintsManager = hintsManager;
            _deviceManager = deviceManager;
            _audioManager = audioManager;
        }

        protected void Awake()
        {
            CheckSetup();
            _onScreenPosition = AnchoredPosition;
        }

        protected virtual void CheckSetup()
        {
            Contents = GetComponentInChildren<ScrollRectContents>(true);
            ContentHolder = Contents.transform;
            _statusText = transform.SearchForNamedChild<Text>("StatusText", false);
        }

        /// <summary>
        /// Starts from an empty row scrolled to its start; the subclasses then build the cards.
        /// </summary>
        public virtual void Show(BehaviourBase selectedBehaviour, FurnitureType furnitureType = FurnitureType.Normal)
        {
            foreach (RectTransform card in _cardRectTransformList)
            {
                Destroy(card.gameObject);
            }
            _cardRectTransformList.Clear();
            _currentSelected = null;

            Contents.StopAllCoroutines();
            Contents.ResetInertia();
            Contents.transform.localPosition = new Vector3(0f, Contents.transform.localPosition.y, Contents.transform.localPosition.z);

            if (_statusText != null)
            {
                _statusText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Takes the cards the subclass has put under ContentHolder since the last build into the
        /// row, keeps those still listed, and lays them out.
        /// </summary>
        public virtual void BuildContents(BehaviourBase selectedBehaviour, FurnitureType furnitureType = FurnitureType.Normal)
        {
            for (int i = 0; i < ContentHolder.childCount; i++)
            {
                RectTransform card = ContentHolder.GetChild(i) as RectTransform;
                if (card != null && !_builtCards.Contains(card))
                {
                    _cardRectTransformList.Add(card);
                }
            }
            _builtCards = new HashSet<RectTransform>(_cardRectTransformList);

            UpdateCardsInScrollView(false);
        }

        /// <summary>
        /// Lines up the active cards from the left, each WallCushioning apart, and sets how far the
        /// row can scroll.
        /// </summary>
        public void UpdateCardsInScrollView(bool animate)
        {
            float x = WallCushioning;
            foreach (RectTransform card in _cardRectTransformList)
            {
                if (!card.gameObject.activeSelf)
                {
                    continue;
                }

                Vector2 target = new Vector2(x + card.sizeDelta.x * card.pivot.x, card.anchoredPosition.y);
                if (animate)
                {
                    card.DOAnchorPos(target, AnimationDuration);
                }
                else
                {
                    card.anchoredPosition = target;
                }
                x += card.sizeDelta.x + WallCushioning;
            }

            RectTransform view = ContentHolder.parent as RectTransform;
            Contents.MaxScrollWidth = Mathf.Min(0f, view.rect.width - x);
            if (Contents.isActiveAndEnabled)
            {
                Contents.StartCoroutine(Contents.CheckBounds());
            }
        }

        public void UpdateCardForID(string id)
        {
            foreach (RectTransform card in _cardRectTransformList)
            {
                ScrollRectCard scrollRectCard = card.GetComponent<ScrollRectCard>();
                if (scrollRectCard.ItemInstance.ItemID == id)
                {
                    scrollRectCard.RefreshCardFields();
                }
            }
        }

        protected void SetStatusText(string text)
        {
            _statusText.text = text;
            _statusText.gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            RectTransform.DOKill();
            AnchoredPosition = _onScreenPosition;
            _currentSelected = null;
        }

        /// <summary>
        /// Slides the panel up from below the screen.
        /// </summary>
        public void AnimateScrollViewIn()
        {
            RectTransform.DOKill();
            AnchoredPosition = OffScreenPosition();
            RectTransform.DOAnchorPos(_onScreenPosition, AnimationDuration).SetEase(Ease.OutQuad).OnComplete(FinishedAnimatingIn);
        }

        /// <summary>
        /// Slides the panel down out of the screen, then lets the controller hide it.
        /// </summary>
        public void AnimateScrollViewOut(UIMenuController controller)
        {
            RectTransform.DOKill();
            RectTransform.DOAnchorPos(OffScreenPosition(), AnimationDuration)
                .SetEase(Ease.InQuad).OnComplete(controller.Hide);
        }

        private Vector2 OffScreenPosition()
        {
            return _onScreenPosition - new Vector2(0f, RectTransform.rect.height);
        }

        public virtual void FinishedAnimatingIn()
        {
        }

        /// <summary>
        /// Called after a card has been dragged out of the row.
        /// </summary>
        protected virtual void CardWasDraggedOut()
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _pointerDownPosition = eventData.position;
            _scrolling = false;
            _pullingCard = false;
            Contents.StopAllCoroutines();
            Contents.ResetInertia();
        }

        /// <summary>
        /// The first movement past a small distance decides: mostly upward on a card pulls it,
        /// anything else scrolls.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            Vector2 moved = eventData.position - _pointerDownPosition;
            if (!_scrolling && !_pullingCard)
            {
                if (moved.magnitude < DragDecisionDistance)
                {
                    return;
                }
                _pullingCard = _currentSelected != null && moved.y > Mathf.Abs(moved.x);
                _scrolling = !_pullingCard;
            }

            if (_scrolling)
            {
                Contents.OnDrag(eventData);
                return;
            }

            ScrollRectCard card = _currentSelected;
            if (card == null)
            {
                return;
            }

            card.Stretch(moved.y, StretchStartDistance, DragOutDistance);
            if (moved.y >= DragOutDistance)
            {
                _currentSelected = null;
                _pullingCard = false;
                _audioManager.PlaySFX(card.soundEventDragOut);
                card.RemoveCard(eventData);
                CardWasDraggedOut();
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (_scrolling)
            {
                Contents.OnEndDrag(eventData);
            }
            _scrolling = false;
            _pullingCard = false;
        }
    }
}
