using CatCafe.Enums;
using CatCafe.Instances;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace CatCafe.UI.CustomScrollRect
{
    /// <summary>
    /// Base card in a custom scroll view; forwards drags to the container and squashes while being
    /// pulled out.
    /// </summary>
    public class ScrollRectCard : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        public class Factory : Factory<ScrollRectCard>
        {
            [Inject]
            public void Initialise()
            {
                
            }
            
            public new ScrollRectCard Create(ItemInstance itemInstance)
            {
                var card = base.Create();
                card.ItemInstance = itemInstance;
                return card;
            }
        }
        
        protected ScrollRectContainer _container;
        protected RectTransform myRect;
        protected Vector3 startPosition;

        public ItemInstance ItemInstance { get; protected set; }

        public float maxStretchHeight;

        public AudioEvent soundEventDragOut;

        protected virtual void Start()
        {
            myRect = GetComponent<RectTransform>();
            ResetTransform();
            // Container found from the grandparent upward, so the card must sit at least two
            // levels under it.
            _container = transform.parent.parent.GetComponentInParent<ScrollRectContainer>();
        }


        public void Stretch(float distance, float minDistance, float maxDistance)
        {
            // Stretches only strictly between the bounds; at or beyond them the scale snaps back
            // to 1.
            if (distance > minDistance && distance < maxDistance)
            {
                float totalDistance = maxDistance - minDistance;
                float currentDistance = distance - minDistance;
                float stretchPercent = currentDistance / totalDistance;

                // Full stretch reaches 2/3 width and 4/3 height; at 60% it is 0.8 by 1.2.
                float newScaleX = 1f - (stretchPercent / 3f);
                float newScaleY = 1f + (stretchPercent / 3f);
                transform.localScale = new Vector3(newScaleX, newScaleY, 1f);
            }
            else
            {
                ResetTransform();
            }
        }

        public void ResetTransform()
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }

        public void InsertCard()
        {
            ResetTransform();
            gameObject.SetActive(true);
            _container.UpdateCardsInScrollView(true);
        }

        /// <summary>
        /// Data is unused here; the overload lets subclasses act on the pointer.
        /// </summary>
        public virtual void RemoveCard(PointerEventData data)
        {
            ResetTransform();
            gameObject.SetActive(false);
            _container.UpdateCardsInScrollView(true);
        }

        public virtual void RemoveCard()
        {
            ResetTransform();
            gameObject.SetActive(false);
            _container.UpdateCardsInScrollView(true);
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // do nothing!
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            ResetTransform();
            _container.OnEndDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            _container.OnDrag(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // Position saved so release puts the card back in its slot.
            startPosition = myRect.localPosition;
            _container._currentSelected = this;
            _container.OnPointerDown(eventData);
            _container.OnPointerDown(eventData);
        } 

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            // Clears the selection; this assumes the card is still the one selected.
            _container._currentSelected = null;
            myRect.localPosition = startPosition;
        }

        public virtual void RefreshCardFields()
        {
        }
    }
}
