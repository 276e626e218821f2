using UnityEngine;
using UnityEngine.EventSystems;

namespace CatCafe.Behaviours
{
    /// <summary>
    /// A Collider2D is required for the physics raycaster to deliver pointer events to this object.
    /// </summary>
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(EventTrigger))]
    public class InteractableBehaviour : MonoBehaviour
    {
        private EventTrigger _eventTrigger;
        protected virtual void Start()
        {
            // The EventTrigger entries are added at runtime, so handlers wired in the Inspector
            // still fire as well.
            _eventTrigger = GetComponent<EventTrigger>();

            // One entry per pointer phase, each forwarding to a virtual hook that subclasses
            // override.
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            // The cast holds because EventTrigger passes PointerEventData for pointer and drag
            // events.
            entry.callback.AddListener((data) => {OnPointerDownDelegate((PointerEventData)data);});
            _eventTrigger.triggers.Add(entry);
            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerUp;
            entry2.callback.AddListener((data) => {OnPointerUpDelegate((PointerEventData)data);});
            _eventTrigger.triggers.Add(entry2);
            EventTrigger.Entry entry3 = new EventTrigger.Entry();
            entry3.eventID = EventTriggerType.Drag;
            entry3.callback.AddListener((data) => {OnPointerDragDelegate((PointerEventData)data);});
            _eventTrigger.triggers.Add(entry3);
            EventTrigger.Entry entry4 = new EventTrigger.Entry();
            // Without a BeginDrag or Drag handler the EventSystem would not make this object the
            // drag target, so both are registered.
            entry4.eventID = EventTriggerType.BeginDrag;
            entry4.callback.AddListener((data) => { OnPointerBeginDragDelegate((PointerEventData)data); });
            _eventTrigger.triggers.Add(entry4);
            EventTrigger.Entry entry5 = new EventTrigger.Entry();
            entry5.eventID = EventTriggerType.EndDrag;
            entry5.callback.AddListener((data) => { OnPointerEndDragDelegate((PointerEventData)data); });
            _eventTrigger.triggers.Add(entry5);
        }
        private void OnPointerDownDelegate(PointerEventData data)
        {
            OnTapStart(data);
        }
        private void OnPointerUpDelegate(PointerEventData data)
        {
            OnTapEnd(data);
        }
        private void OnPointerDragDelegate(PointerEventData data)
        {
            OnDrag(data);
        }
        private void OnPointerBeginDragDelegate(PointerEventData data)
        {
            OnBeginDrag(data);
        }
        private void OnPointerEndDragDelegate(PointerEventData data)
        {
            OnEndDrag(data);
        }

        /// <summary>
        /// Hooks do nothing by default; subclasses override only the phases they need.
        /// </summary>
        public virtual void OnTapStart(PointerEventData data)
        {
        }

        public virtual void OnTapEnd(PointerEventData data)
        {
        }

        public virtual void OnDrag(PointerEventData data)
        {
        }

        public virtual void OnBeginDrag(PointerEventData data)
        {
        }
        
        public virtual void OnEndDrag(PointerEventData data)
        {
        }
    }
}
