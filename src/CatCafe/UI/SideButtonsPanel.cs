/*
 * Switches the side button column between its normal layout and a snapshot-mode layout in response
 * to SnapshotModeManager events. Entering and exiting the mode swap the views, while snapshot
 * ready and complete hide and reshow the whole panel. Awake finds the buttons by path and applies
 * the normal view. SetCameraActive highlights the chosen size button by dimming the others.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using Zenject;
using Runaway.Extensions;

using CatCafe.Behaviours;
using CatCafe.Managers;

namespace CatCafe.UI {
    public class SideButtonsPanel : MonoBehaviour {
        
        private GameObject _settingsButton;
        private GameObject _toggleSnapshotModeButton;
        private GameObject _igEventButton;

        private GameObject _smallCameraButton;
        private Image _smallCameraImage;
        private GameObject _mediumCameraButton;
        private Image _mediumCameraImage;
        private GameObject _largeCameraButton;
        private Image _largeCameraImage;

        /// <summary>
        /// Found by object name in the scene. The two views switch its sorting layer between
        /// FrontEffects and UIFrontEffects.
        /// </summary>
        private Canvas _rootCanvas;

        //Dependencies

        SnapshotModeManager _snapshotModeManager;
        IGEventManager _igEventManager;

        [Inject]
        private void Initialize(
        SnapshotModeManager snapshotModeManager,
        IGEventManager igEventManager
        ) {

            _snapshotModeManager = snapshotModeManager;
            _igEventManager = igEventManager;

            _snapshotModeManager.OnSnapshotModeEntered += HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited += HandleSnapshotModeExited;

            _snapshotModeManager.OnSnapshotReady += HandleSnapshotReady;
            _snapshotModeManager.OnSnapshotComplete += HandleSnapshotCompleted;
        }

        /// <summary>
        /// The default view reads _igEventManager, so Awake relies on injection having already run.
        /// </summary>
        private void Awake() {
            GetReferences();

            SetDefaultView();
        }

        private void GetReferences(){
            _settingsButton = transform.SearchForNamedChild("SettingsButtonRoot/Button").gameObject;
            _toggleSnapshotModeButton = transform.SearchForNamedChild("SnapshotModeButtonRoot/Button").gameObject;
            _igEventButton = transform.SearchForNamedChild("InGameEventButtonRoot/Button").gameObject;

            _smallCameraButton = transform.SearchForNamedChild("SmallCameraButtonRoot/Button").gameObject;
            _smallCameraImage = transform.SearchForNamedChild<Image>("SmallCameraButtonRoot/Button/Icon");
            _mediumCameraButton = transform.SearchForNamedChild("MediumCameraButtonRoot/Button").gameObject;
            _mediumCameraImage = transform.SearchForNamedChild<Image>("MediumCameraButtonRoot/Button/Icon");
            _largeCameraButton = transform.SearchForNamedChild("LargeCameraButtonRoot/Button").gameObject;
            _largeCameraImage = transform.SearchForNamedChild<Image>("LargeCameraButtonRoot/Button/Icon");

            _rootCanvas = GameObject.Find("SideButtonsCanvas").GetComponent<Canvas>();
        }

        public void HandleSnapshotModeEntered(){
            SetSnapshotView();
        }

        public void HandleSnapshotModeExited(){
            SetDefaultView();
        }

        public void HandleSnapshotReady() {
            // Deactivates the whole panel, including this component's own object, until
            // HandleSnapshotCompleted reactivates it.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Reactivates the panel after a capture. The view that was set before it was hidden is
        /// unchanged.
        /// </summary>
        public void HandleSnapshotCompleted(bool fullCafe) {
            gameObject.SetActive(true);
        }

        public void SetSnapshotView() {
            _settingsButton.SetActive(false);
            // The event button is toggled through its parent root object rather than the button
            // itself.
            _igEventButton.transform.parent.gameObject.SetActive(false);
            _rootCanvas.sortingLayerName = "UIFrontEffects";

            _smallCameraButton.SetActive(true);
            _mediumCameraButton.SetActive(true);
            // The snapshot toggle button is not touched here, so it stays available in snapshot
            // mode.
            _largeCameraButton.SetActive(true);
        }

        public void SetDefaultView() {
            _settingsButton.SetActive(true);

            // The event root is switched on only when an event is active; otherwise it keeps
            // whatever state it had.
            if (_igEventManager.EventIsActive) {
                _igEventButton.transform.parent.gameObject.SetActive(true);
            }
            _toggleSnapshotModeButton.SetActive(true);
            _rootCanvas.sortingLayerName = "FrontEffects";

            _smallCameraButton.SetActive(false);
            _mediumCameraButton.SetActive(false);
            _largeCameraButton.SetActive(false);
        }

        /// <summary>
        /// Uses instant fades with zero duration. All three icons drop to 40 percent alpha, then
        /// the chosen size returns to full alpha. A value outside the three cases leaves all three
        /// dimmed.
        /// </summary>
        public void SetCameraActive(Enums.SnapshotCameraSize cameraSize) {
            _smallCameraImage.DOFade(0.4f, 0f);
            _mediumCameraImage.DOFade(0.4f, 0f);
            _largeCameraImage.DOFade(0.4f, 0f);

            switch (cameraSize) {
                case Enums.SnapshotCameraSize.Small:
                    _smallCameraImage.DOFade(1.0f, 0f);
                    break;
                case Enums.SnapshotCameraSize.Medium:
                    _mediumCameraImage.DOFade(1.0f, 0f);
                    break;
                case Enums.SnapshotCameraSize.Large:
                    _largeCameraImage.DOFade(1.0f, 0f);
                    break;
            }
        }
    }
}
