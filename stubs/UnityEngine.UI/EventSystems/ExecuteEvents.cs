// Stand-in for UnityEngine.EventSystems.ExecuteEvents (uGUI): sends an event to the active handlers on an object or up its parents.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T typed = data as T;
            if (typed == null)
            {
                throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data.GetType(), typeof(T)));
            }
            return typed;
        }

        /// <summary>
        /// Only the pointer enter, exit, down, up and click, drag and select/deselect functors
        /// exist in this stub; Unity's ExecuteEvents also offers others such as scrollHandler,
        /// dropHandler, submitHandler, cancelHandler and updateSelectedHandler.
        /// </summary>
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler
        {
            get { return (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IPointerExitHandler> pointerExitHandler
        {
            get { return (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IBeginDragHandler> beginDragHandler
        {
            get { return (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IDragHandler> dragHandler
        {
            get { return (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<IEndDragHandler> endDragHandler
        {
            get { return (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d)); }
        }

        public static EventFunction<ISelectHandler> selectHandler
        {
            get { return (h, d) => h.OnSelect(d); }
        }

        public static EventFunction<IDeselectHandler> deselectHandler
        {
            get { return (h, d) => h.OnDeselect(d); }
        }

        /// <summary>Sends the event to each active and enabled T on the object; true if there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = ActiveHandlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>The active and enabled T on an active object.</summary>
        static List<T> ActiveHandlers<T>(GameObject target) where T : IEventSystemHandler
        {
            List<T> handlers = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return handlers;
            }
            foreach (T handler in target.GetComponents<T>())
            {
                Behaviour behaviour = handler as Behaviour;
                if (behaviour == null || behaviour.isActiveAndEnabled)
                {
                    handlers.Add(handler);
                }
            }
            return handlers;
        }

        /// <summary>The object, or its nearest parent, that has an active T: where ExecuteHierarchy would send the event.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (ActiveHandlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>Sends the event to the object, or else to its nearest parent with a T; returns the object that took it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
