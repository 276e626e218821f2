using CatCafe.Behaviours;
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CatCafe.CameraControl
{
    /// <summary>
    /// Pans the camera by dragging on the background.
    /// </summary>
    public class CameraPanner : InteractableBehaviour
    {
        [HideInInspector]
        private CameraController _cameraController;
        private Vector2 _cameraDragLastPoint;

        public void SetCameraController(CameraController cameraController)
        {
            _cameraController = cameraController;
        }

        public override void OnTapStart(PointerEventData data)
        {
            // Stores the screen position so the first drag delta is measured from the press point.
            _cameraDragLastPoint = data.position;
        }
        
        public override void OnDrag(PointerEventData data)
        {
            // Converts both points to world space; old minus new moves the camera against the
            // finger so the scene follows it. Uses the main camera.
            Vector2 panDelta = Camera.main.ScreenToWorldPoint(_cameraDragLastPoint) - Camera.main.ScreenToWorldPoint(data.position);
            _cameraController.PanByVector(panDelta);
            // The delta is incremental, so the reference point moves each frame.
            _cameraDragLastPoint = data.position;
        }

        public override void OnEndDrag(PointerEventData data)
        {
            _cameraController.Release();
        }

        /// <summary>
        /// Takes over a drag already in progress, such as one started on a card, by making this
        /// object the event's drag target.
        /// </summary>
        public void GrabInProgressDrag(PointerEventData data)
        {
            OnTapStart(data);
            data.pointerDrag = gameObject;
        }
    }
}
