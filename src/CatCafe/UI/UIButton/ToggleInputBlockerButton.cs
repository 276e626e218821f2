/*
 * Toggles a full-screen input blocker. When the UI is not blocked, a press creates the All
 * blocking layer with the arguments true and false. When the UI is blocked for any reason, a press
 * removes the All layer instead.
 */
using UnityEngine;
using CatCafe.Managers;
using CatCafe.Enums;
using Zenject;

namespace CatCafe.UI.UIButton
{
    public class ToggleInputBlockerButton : MonoBehaviour 
    {
        private InputBlockerManager _inputBlockerManager;

        [Inject]
        private void Initialise(InputBlockerManager inputBlockerManager)
        {
            _inputBlockerManager = inputBlockerManager;
        }

        public void OpenInputBlocker()
        {
            if (!_inputBlockerManager.UIBlocked)
            {
                _inputBlockerManager.CreateBlockingLayer(BlockerLayer.All, true, false);
                return;
            }

            _inputBlockerManager.RemoveBlockingLayer(BlockerLayer.All);
        }
    }
}
