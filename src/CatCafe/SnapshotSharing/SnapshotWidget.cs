/*
 * Drives the draggable snapshot frame. It keeps the frame on screen while the player drags it,
 * switches it between preset sizes, and announces a capture through OnSnapshotTaken. Each drag
 * event is clamped in viewport space and the frame eases to the result with a short DOTween move.
 * Choosing Large stores the previous size and fires a capture instead of resizing.
 * HandleSnapshotComplete later restores that stored size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Zenject;
using Runaway.Extensions;

using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Managers;



namespace CatCafe.SnapshotSharing {
    public class SnapshotWidget : BehaviourBase {

        /// <summary>
        /// Set by OnBeginDrag and cleared by OnEndDrag. OnDrag ignores pointer events while it is
        /// false.
        /// </summary>
        private bool _isDragging = false;

        private Camera _mainCamera;

        private Transform _maskTransform;
        private Transform _cornersTransform;
        private Transform _guidanceTransform;

        [Inject] private ExpansionManager _expansionManager;

        public Canvas RootCanvas;
        public Canvas ParentCanvas;
        public RectTransform RootRect;

        public delegate void SnapshotTakenHandler(SnapshotWidget snapshotWidget);
        /// <summary>
        /// Awake adds an empty handler, so SnapshotTaken can invoke this delegate before any other
        /// listener subscribes.
        /// </summary>
        public SnapshotTakenHandler OnSnapshotTaken;
        public SnapshotModeManager _snapshotModeManager;
        public SnapshotCameraSize CurrentSize = SnapshotCameraSize.Medium;
        /// <summary>
        /// Holds the size to return to after a Large capture. It is written only when
        /// SetToCameraSize receives Large, and read back in HandleSnapshotComplete.
        /// </summary>
        public SnapshotCameraSize _previousSize = SnapshotCameraSize.Medium;
        public Vector2 LargeDimensions = new Vector2(720f, 1280f);
        public Vector2 MediumDimensions = new Vector2(181f, 309f);
        public Vector2 SmallDimensions = new Vector2(231f, 165f);

        protected override void Awake() {

            base.Awake();
            
            // Looks up objects by name. The scene needs a SnapshotCanvas with a ResizableCanvas
            // child, and this object needs Mask, Corners and Guidance children.
            GetReferences();

            OnSnapshotTaken += OnSnapshotTakenHandlerEmpty;
        }

        public void SetupWithManager(SnapshotModeManager snapshotModeManager) {
            _snapshotModeManager = snapshotModeManager;

            // Only the ready event is wired here; HandleSnapshotComplete has to be called from
            // elsewhere.
            _snapshotModeManager.OnSnapshotReady += HandleSnapshotReady;
        }

        private void GetReferences() {

            RootRect = GetComponent<RectTransform>();
            RootCanvas = GameObject.Find("SnapshotCanvas").GetComponent<Canvas>();
            ParentCanvas = RootCanvas.transform.SearchForNamedChild<Canvas>("ResizableCanvas");

            _mainCamera = Camera.main;

            _maskTransform = transform.SearchForNamedChild("Mask");
            _cornersTransform = transform.SearchForNamedChild("Corners");
            _guidanceTransform = transform.SearchForNamedChild("Guidance");
        }

        public void OnSnapshotTakenHandlerEmpty(SnapshotWidget snapshotWidget) {}

        public override void OnBeginDrag(PointerEventData data){
            _isDragging = true;
        }

        public override void OnEndDrag(PointerEventData data){
            _isDragging = false;
        }

        public override void OnDrag(PointerEventData data){
            if (_isDragging) {
                // Large frames ignore drags entirely. Other sizes are clamped to the screen and
                // then tweened.
                Vector2 desiredPos = _mainCamera.ScreenToWorldPoint(data.position);
                
                if (CurrentSize == SnapshotCameraSize.Large) {
                    return;
                }

                MoveToNearestValidPosition(desiredPos);
            }
        }

        private void MoveToNearestValidPosition(Vector2 desiredPos) {
            Vector2 newPos = GetNearestValidDragLocation(desiredPos);
            transform.DOMove(newPos, 0.075f);
        }

        /// <summary>
        /// Returns the world position nearest targetPos at which the whole frame stays on screen.
        /// It works in viewport space, where the screen spans 0 to 1 on both axes.
        /// </summary>
        private Vector2 GetNearestValidDragLocation(Vector2 targetPos) {
            Rect cameraRect = RootRect.rect;

            // Half the rect size in screen pixels. For example, a Medium frame of 181 by 309 at
            // scale factor 1 gives 90.5 by 154.5.
            float cameraWidth = cameraRect.width / 2 * ParentCanvas.scaleFactor;
            float cameraHeight = cameraRect.height / 2 * ParentCanvas.scaleFactor;

            // This half size is then read as a screen point measured from the bottom-left corner,
            // which turns it into a viewport fraction. On a 1080 by 1920 screen, 90.5 by 154.5
            // becomes about 0.084 by 0.080.
            Vector2 cameraHalfSize = new Vector2(cameraWidth, cameraHeight);

            // Need to know how much the corners of the snapshot camera poke past the edge of the screen.

            // First of all, if the corners we are checking are outside the camera bounds, we set the target position to the edge of the camera.

            // This is in camera viewspace.
            Vector2 bottomLeftCameraViewportPos = _mainCamera.ScreenToViewportPoint(cameraHalfSize);
            Vector2 targetViewportPos = _mainCamera.WorldToViewportPoint(targetPos);

            // Set the boundary edges of the camera in viewspace.
            float leftBoundary = targetViewportPos.x - bottomLeftCameraViewportPos.x;
            float rightBoundary = targetViewportPos.x + bottomLeftCameraViewportPos.x;
            float downBoundary = targetViewportPos.y - bottomLeftCameraViewportPos.y;
            float upBoundary = targetViewportPos.y + bottomLeftCameraViewportPos.y;

            float clampedXPos = targetViewportPos.x;
            float clampedYPos = targetViewportPos.y;

            // Each axis is held at least half a frame from the edge. For example, a target at x
            // 0.05 with a half width of 0.084 has a left edge of -0.034, so x becomes 0.084. The
            // right check runs after the left one, so it wins when the frame is wider than the
            // screen.
            if (leftBoundary < 0) {
                clampedXPos = bottomLeftCameraViewportPos.x;
            } if (rightBoundary > 1) {
                clampedXPos = 1 - bottomLeftCameraViewportPos.x;
            } if (downBoundary < 0) {
                clampedYPos = bottomLeftCameraViewportPos.y;
            } if (upBoundary > 1) {
                clampedYPos = 1 - bottomLeftCameraViewportPos.y;
            }

            // Convert back to world.
            Vector2 newPos = _mainCamera.ViewportToWorldPoint(new Vector2(clampedXPos, clampedYPos));

            return newPos;
        }

        /// <summary>
        /// Small and Medium resize the rect and the mask scale, then pull the frame back on screen.
        /// Large triggers a capture without touching the layout.
        /// </summary>
        public void SetToCameraSize(SnapshotCameraSize cameraSize) {

            if (cameraSize == SnapshotCameraSize.Large) {
                _previousSize = CurrentSize;
            }

            CurrentSize = cameraSize;

            Vector2 desiredSize = RootRect.sizeDelta;
            Vector2 desiredMaskSize = _maskTransform.localScale;

            switch(cameraSize) {
                case SnapshotCameraSize.Small:
                    desiredSize = SmallDimensions;
                    desiredMaskSize = new Vector2(171f, 120f);

                    break;

                case SnapshotCameraSize.Medium:
                    desiredSize = MediumDimensions;
                    desiredMaskSize = new Vector2(309f, 234f);

                    break;

                case SnapshotCameraSize.Large:
                    // Large records the screen size and fires OnSnapshotTaken, then returns early.
                    // The rect, the mask and the position are left as they were.
                    LargeDimensions = new Vector2 (Screen.width, Screen.height);

                    SnapshotTaken();

                    return;
            }

            RootRect.sizeDelta = desiredSize;
            _maskTransform.localScale = desiredMaskSize;

            // Resizing can leave the frame partly off screen, so its current position is run back
            // through the clamp.
            if (CurrentSize != SnapshotCameraSize.Large) {
                MoveToNearestValidPosition(transform.position);
            }
        }

        public void JumpToPoint(Vector2 point) {
            transform.position = point;
        }

        public void SnapshotTaken() {
            OnSnapshotTaken(this);
            Debug.Log("SNAP!");
        }

        /// <summary>
        /// Hides the corners and guidance when the manager raises OnSnapshotReady;
        /// HandleSnapshotComplete shows them again.
        /// </summary>
        public void HandleSnapshotReady() {
            _cornersTransform.gameObject.SetActive(false);
            _guidanceTransform.gameObject.SetActive(false);
        }

        public void HandleSnapshotComplete() {
            _cornersTransform.gameObject.SetActive(true);
            _guidanceTransform.gameObject.SetActive(true);

            // After a Large capture the frame returns to the size stored in _previousSize, which
            // also re-clamps its position.
            if (CurrentSize == SnapshotCameraSize.Large) {
                SetToCameraSize(_previousSize);
            }
        }
    }
}
