/*
 * Adds 50 Hearts to the player's currency each time GiveHearts runs, using the InventoryManager
 * that Zenject passes to Initialise.
 */
using CatCafe.Enums;
using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe
{
    public class DeliveryDevButton : MonoBehaviour
    {
        InventoryManager _inventoryManager;

        [Inject]
        void Initialise(InventoryManager inventoryManager)
        {
            _inventoryManager = inventoryManager;
        }

        public void GiveHearts()
        {
            _inventoryManager.ModifyCurrency(Currency.Hearts, 50L);
        }
    }
}
