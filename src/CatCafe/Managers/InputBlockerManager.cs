using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.UI.InputBlocking;
using CatCafe.UIControllers;
using Zenject;

namespace CatCafe.Managers
{
    /// <summary>
    /// Puts input blockers up and takes them down by layer. Each layer keeps a stack, so every
    /// RemoveBlockingLayer takes down the blocker of the latest matching CreateBlockingLayer.
    /// While an All layer is up the UI counts as blocked: CustomButtons then answer only when their
    /// name is on the unblocked list.
    /// </summary>
    public class InputBlockerManager
    {
        private InputBlockerController _inputBlockerController;

        private const string SortingLayer = "HUD";

        private readonly Dictionary<BlockerLayer, List<InputBlocker>> _layers = new Dictionary<BlockerLayer, List<InputBlocker>>();

        /// <summary>
        /// A list rather than a set: the same name may be added by two panels, and each remove
        /// takes out one entry.
        /// </summary>
        private readonly List<string> _unblockedObjectNames = new List<string>();

        [Inject]
        void Initialise(InputBlockerController inputBlockerController)
        {
            _inputBlockerController = inputBlockerController;
        }

        public bool UIBlocked
        {
            get { return GetLayer(BlockerLayer.All).Count > 0; }
        }

        /// <summary>
        /// blocksInput sets whether the panel catches taps behind it; shouldFade shows the dimmed
        /// fade and lets a tap on it call onDismissedOverride; visible false keeps the fade clear.
        /// </summary>
        public void CreateBlockingLayer(BlockerLayer layer, bool blocksInput = true, bool shouldFade = false,
            OnBlockerDismissedHandler onDismissedOverride = null, bool visible = true)
        {
            InputBlocker blocker = _inputBlockerController.CreateInputBlocker(SortingLayer, GetSortOrder(layer),
                blocksInput, shouldFade, shouldFade, onDismissedOverride, visible);
            GetLayer(layer).Add(blocker);
        }

        /// <summary>
        /// The blocker fades out over delay seconds before it is destroyed; the layer counts as
        /// down at once.
        /// </summary>
        public void RemoveBlockingLayer(BlockerLayer layer, float delay = 0.2f)
        {
            List<InputBlocker> blockers = GetLayer(layer);
            if (blockers.Count == 0)
            {
                return;
            }

            InputBlocker blocker = blockers[blockers.Count - 1];
            blockers.RemoveAt(blockers.Count - 1);
            // A blocker can go with its scene before it is removed.
            if (blocker != null)
            {
                blocker.Kill(delay);
            }
        }

        public bool CheckGameObjectInUnblockedList(string objectName)
        {
            return _unblockedObjectNames.Contains(objectName);
        }

        public void AddGameObjectToUnblockedList(string objectName)
        {
            _unblockedObjectNames.Add(objectName);
        }

        public void RemoveObjectFromUnblockedList(string objectName)
        {
            _unblockedObjectNames.Remove(objectName);
        }

        private List<InputBlocker> GetLayer(BlockerLayer layer)
        {
            List<InputBlocker> blockers;
            if (!_layers.TryGetValue(layer, out blockers))
            {
                blockers = new List<InputBlocker>();
                _layers.Add(layer, blockers);
            }
            return blockers;
        }

        /// <summary>
        /// Orders in the HUD sorting layer: world blockers under the HUD panels, HUD-and-world
        /// blockers over them and under the tooltip blocker (805), full blockers over that.
        /// </summary>
        private static int GetSortOrder(BlockerLayer layer)
        {
            switch (layer)
            {
                case BlockerLayer.World:
                    return 0;
                case BlockerLayer.HUDandWorld:
                    return 800;
                default:
                    return 900;
            }
        }
    }
}
