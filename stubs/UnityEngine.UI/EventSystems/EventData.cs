// Stand-in for UnityEngine.EventSystems (uGUI): BaseEventData and PointerEventData, filled in by whoever sends the event.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public GameObject pointerEnter { get; set; }

        public GameObject pointerPress { get; set; }

        public GameObject pointerDrag { get; set; }

        public bool dragging { get; set; }

        /// <summary>
        /// The camera of the pressed object's root canvas, which its nested canvases share (none for an overlay canvas);
        /// while the press is sent, the object under the pointer's.
        /// </summary>
        public Camera pressEventCamera
        {
            get
            {
                GameObject pressed = pointerPress ?? pointerEnter;
                Canvas canvas = pressed != null ? pressed.GetComponentInParent<Canvas>() : null;
                return canvas != null ? canvas.rootCanvas.worldCamera : null;
            }
        }
    }
}
