/*
 * Button action that asks the injected item selection scroll view manager to hide all of its
 * windows.
 */
using UnityEngine;
using CatCafe.Managers;
using Zenject;

namespace CatCafe.UI.UIButton
{
    public class CloseAllWindowsButton : MonoBehaviour 
    {
        private ItemSelectionScrollViewManager _itemSelectionScrollViewManager;

        [Inject]
        private void Initialise(ItemSelectionScrollViewManager itemSelectionScrollViewManager)
        {
            _itemSelectionScrollViewManager = itemSelectionScrollViewManager;
        }

        public void CloseAllWindows()
        {
            _itemSelectionScrollViewManager.HideAllWindows();
        }
    }
}
