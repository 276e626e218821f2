/*
 * Drives the snapshot-mode button: a click toggles the mode, the icon sprite swaps when the mode
 * is entered or exited, and the parent container is shown only from player level 3. Injection
 * supplies the three managers and subscribes the handlers. Awake looks up child references. Start
 * hides the badge and applies the current inventory level, so visibility is right before any
 * level-up event arrives.
 */
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using Zenject;

namespace CatCafe.SnapshotSharing
{
    public class SnapshotModeButton : MonoBehaviour
    {
        public Sprite DefaultSprite;
        public Sprite ActiveSprite;

        private SnapshotModeManager _snapshotModeManager;
        private InventoryManager _inventoryManager;
        private WorldManager _worldManager;
        private RectTransform _badge;
        private UnityEngine.UI.Image _snapshotImage;

        [Inject]
        private void Initialize(SnapshotModeManager snapshotModeManager, InventoryManager inventoryManager, WorldManager worldManager)
        {
            _snapshotModeManager = snapshotModeManager;
            _inventoryManager = inventoryManager;
            _worldManager = worldManager;
            _snapshotModeManager.OnSnapshotModeEntered += HandleSnapshotModeEntered;
            _snapshotModeManager.OnSnapshotModeExited += HandleSnapshotModeExited;
            _inventoryManager.OnPlayerLevelUp += HandlePlayerLevelUp;
        }

        private void Awake()
        {
            GetReferences();
        }

        private void GetReferences()
        {
            _badge = transform.SearchForNamedChild<RectTransform>("Badge", false);
            _snapshotImage = transform.SearchForNamedChild<UnityEngine.UI.Image>("SnapshotIcon", false);
        }

        private void Start()
        {
            _badge.gameObject.SetActive(false);
            HandlePlayerLevelUp(_worldManager.GetInventory().Level);
        }

        public void OnClick()
        {
            _snapshotModeManager.ToggleSnapshotMode();
        }

        public void HandleSnapshotModeEntered()
        {
            _snapshotImage.sprite = ActiveSprite;
        }

        public void HandlePlayerLevelUp(float playerLevel)
        {
            // Visibility is set on the parent object, so the whole container hides, not just this
            // button; for example, level 2 leaves it off and level 3 turns it back on.
            var visibilityContainer = transform.parent.gameObject;
            visibilityContainer.SetActive(false);

            if (playerLevel >= 3)
            {
                visibilityContainer.SetActive(true);
            }
        }

        public void HandleSnapshotModeExited()
        {
            _snapshotImage.sprite = DefaultSprite;
        }
    }
}
