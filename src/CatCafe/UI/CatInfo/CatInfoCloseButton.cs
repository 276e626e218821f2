/*
 * Close action for the cat info view. It hides the info panel first and then resets the cat
 * inventory menu, using the two controllers supplied by injection, which must run before
 * CloseCatInfo is used.
 */
using CatCafe.UIControllers;
using UnityEngine;
using Zenject;

namespace CatCafe.UI.CatInfo
{
    public class CatInfoCloseButton : MonoBehaviour 
    {
        private CatInfoController _catInfoController;
        private CatInventoryController _catInventoryController;

        [Inject]
        private void Initialise(CatInfoController catInfoController, CatInventoryController catInventoryController)
        {
            _catInfoController = catInfoController;
            _catInventoryController = catInventoryController;
        }

        public void CloseCatInfo()
        {
            _catInfoController.HideCatInfo();
            _catInventoryController.ResetMenu();
        }
    }
}
