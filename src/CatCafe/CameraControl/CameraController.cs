/*
 * Moves the main camera toward a target point set by the panning calls, easing it there each frame
 * with SmoothDamp inside a coroutine. It keeps the view inside CameraBounds using the camera's
 * half-size. In stretchy mode a drag may pull the target up to EdgeStretchDistance past the
 * bounds, and Release snaps it back in. Start sizes the camera for the screen and must run before
 * any pans, because the bounds checks use the computed size; locking stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using CatCafe.Managers;

namespace CatCafe.CameraControl
{
    public class CameraController : MonoBehaviour
    {
        public bool LockCamera;
        public bool CameraStretchy;

        public float CameraZLock = -10;
        public float Damping = 0.05f;

        public float DefaultCameraSize = 5f;
        public float TallCameraSize = 5.8f;

        public float EdgeStretchDistance = 2f;
        /// <summary>
        /// In stretchy mode, when set, the vertical part of a drag is dropped.
        /// </summary>
        bool _onlyHorizontal = true;

        private CameraPanner _cameraPanner;
        private CameraBounds _cameraBounds;

        [Inject]
        public void Initialise(CameraBounds cameraBounds, DeviceManager deviceManager)
        {
            _cameraBounds = cameraBounds;
            _deviceManager = deviceManager;
        }

        DeviceManager _deviceManager;

        /// <summary>
        /// Half-extents of the orthographic view in world units: x is the half-width and y the
        /// half-height.
        /// </summary>
        private Vector2 _cameraSize;

        /// <summary>
        /// Stays the zero vector until a pan sets it.
        /// </summary>
        private Vector2 _targetPoint;
        private Vector2 _currentPoint;
        private Vector2 _currentVelocity;

        private void Start()
        {
            if (_deviceManager.IsTallScreen)
            {
                Camera.main.orthographicSize = TallCameraSize;
            }
            else
            {
                Camera.main.orthographicSize = DefaultCameraSize;
            }
            
            float cameraHeight = Camera.main.orthographicSize;
            // Width follows the screen aspect: size 5 on a 1080 by 1920 screen gives a half-width
            // of 5 * 1080 / 1920 = 2.8125.
            float cameraWidth = cameraHeight * Screen.width / Screen.height;
            _cameraSize = new Vector2(cameraWidth, cameraHeight);

            _cameraPanner = GetComponentInChildren<CameraPanner>();
            _cameraPanner.SetCameraController(this);

            SetCameraLocked(LockCamera);
        }

        public Vector2 GetCameraSize()
        {
            return _cameraSize;
        }

        public void SetCameraLocked(bool locked)
        {
            if (locked)
            {
                // Stops every coroutine on this component, which halts the per-frame follow loop.
                StopAllCoroutines();
            }
            else
            {
                StartCoroutine(UpdateCamera());
            }
        }

        public void PanToPoint(Vector2 targetPoint)
        {
            _targetPoint = _cameraBounds.GetClosestInBoundsPoint(targetPoint, _cameraSize);
        }

        public void PanByVector(Vector2 deltaVector)
        {
            if (CameraStretchy)
            {
                // Ignore the y delta value
                if (_onlyHorizontal)
                {
                    deltaVector.y = 0;
                }

                var newTargetPoint = _targetPoint + deltaVector;
                var safeTargetPoint = _cameraBounds.GetClosestInBoundsPoint(newTargetPoint, _cameraSize);

                // How far the requested point lies outside the bounds; zero when it is inside.
                var offsetToEdge = safeTargetPoint - newTargetPoint;
                var distanceToEdge = offsetToEdge.magnitude;

                Debug.DrawLine(safeTargetPoint, newTargetPoint, Color.yellow, 0.3f);

                Vector2 moveEdgeAmount = Vector2.right * EdgeStretchDistance;
                if (newTargetPoint.x < safeTargetPoint.x)
                {
                    moveEdgeAmount *= -1;
                }

                // Beyond the stretch distance, the target is held at the edge plus 2 units
                // outward: safe x 10 and requested x 13 give a gap of 3, so the target becomes x
                // 12. Within the stretch distance the drag applies freely.
                if (distanceToEdge > EdgeStretchDistance)
                {
                    _targetPoint = safeTargetPoint + moveEdgeAmount;
                }
                else
                {
                    _targetPoint = _targetPoint + deltaVector;
                }
            }
            else
            {
                _targetPoint = _cameraBounds.GetClosestInBoundsPoint(_targetPoint + deltaVector, _cameraSize);
            }
        }

        public void Release()
        {
            // Pulls a stretched target back inside the bounds so the follow loop eases the camera
            // back.
            _targetPoint = _cameraBounds.GetClosestInBoundsPoint(_targetPoint, _cameraSize);
        }

        private IEnumerator UpdateCamera()
        {
            while (true)
            {
                _currentPoint = transform.position;

                Vector2 nextPoint;
                if (CameraStretchy)
                {
                    // _currentVelocity carries across frames so the easing stays smooth; stretchy
                    // mode lets the camera follow a target beyond the edge.
                    nextPoint = Vector2.SmoothDamp(_currentPoint, _targetPoint, ref _currentVelocity, Damping, Mathf.Infinity, Time.deltaTime);
                }
                else
                {
                    nextPoint = Vector2.SmoothDamp(_currentPoint, _targetPoint, ref _currentVelocity, Damping, Mathf.Infinity, Time.deltaTime);
                    // Non-stretchy mode clamps every step as well as the target.
                    nextPoint = _cameraBounds.GetClosestInBoundsPoint(nextPoint, _cameraSize);
                }


                Debug.DrawLine(_currentPoint, _targetPoint, Color.blue, 0.3f);
                Debug.DrawLine(_currentPoint, nextPoint, Color.red, 0.3f);

                // z is pinned to CameraZLock regardless of the transform's previous depth.
                transform.position = new Vector3(nextPoint.x, nextPoint.y, CameraZLock);

                yield return null;
            }
        }
    }
}
