using CatCafe.Enums;
using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.UI
{
    /// <summary>
    /// Opens the store at the section chosen in the inspector, defaulting to Delivery, when the
    /// currency display is tapped.
    /// </summary>
    public class ShopButtonOnCurrency : MonoBehaviour
    {
        //Dependencies
        private MenuManager _menuManager;

        //Public variables to be defined in inpector
        public ShopPackType typeToShortcutTo = ShopPackType.Delivery;
        
        /// <summary>
        /// Zenject dependency injection
        /// </summary>
        [Inject]
        void Initialize(MenuManager menuManager)
        {
            _menuManager = menuManager;
        }
        
        public void OnTap()
        {
            _menuManager.OpenShop(typeToShortcutTo);
        }
    }
}
