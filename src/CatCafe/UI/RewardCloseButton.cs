/*
 * Closes the delivery reward view through ItemSelectionScrollViewManager; for players below level
 * 3 it first asks MenuManager to deselect every menu button as well.
 */
using CatCafe.Managers;
using Zenject;
using UnityEngine;

namespace CatCafe.UI
{
    public class RewardCloseButton : MonoBehaviour
    {
        ItemSelectionScrollViewManager _itemSelectionScrollViewManager;
        MenuManager _menuManager;
        InventoryManager _inventoryManager;

        [Inject]
        void Initialise(ItemSelectionScrollViewManager itemSelectionScrollViewManager, MenuManager menuManager, InventoryManager inventoryManager)
        {
            _itemSelectionScrollViewManager = itemSelectionScrollViewManager;
            _menuManager = menuManager;
            _inventoryManager = inventoryManager;
        }

        public void CloseDeliveryRewardWindow()
        {
            //If it's before Level 3 shut it down
            if(_inventoryManager.GetPlayerLevel() < 3f)
            {
                _menuManager.DeselectAllButtons(true);
            }
            _itemSelectionScrollViewManager.HideRewards();
        }
    }
}
