/*
 * Each button carries a camera size set on the component. A click applies that size to the
 * snapshot widget and then marks the same size active on the side buttons panel, keeping the two
 * in step.
 */
using CatCafe.Enums;
using CatCafe.SnapshotSharing;
using UnityEngine;
using Zenject;

namespace CatCafe.UI
{
    public class SnapshotCameraSizeButton : MonoBehaviour
    {
        public SnapshotCameraSize CameraSize;

        private SnapshotWidget _snapshotWidget;
        private SideButtonsPanel _sideButtonsPanel;

        [Inject]
        private void Initialize(SnapshotWidget snapshotWidget, SideButtonsPanel sideButtonsPanel)
        {
            _snapshotWidget = snapshotWidget;
            _sideButtonsPanel = sideButtonsPanel;
        }

        public void ButtonClickedHandler()
        {
            _snapshotWidget.SetToCameraSize(CameraSize);
            _sideButtonsPanel.SetCameraActive(CameraSize);
        }
    }
}
