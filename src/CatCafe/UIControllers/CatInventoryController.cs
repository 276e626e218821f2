/*
 * Controls the cat inventory menu: it opens the container, animates it closed, and also closes the
 * cat info panel when hidden this way.
 */
using CatCafe.UI.CatInfo;
using CatCafe.UI.CatInventory;
using CatCafe.UI.UIButton;
using Zenject;

namespace CatCafe.UIControllers
{
	public class CatInventoryController : UIMenuController
	{
		CatInventoryContainer _catInventoryContainer;
		CatInfoController _catInfoController;

		public CatInventoryController()
		{
		}

		[Inject]
		public void Initialise(CatInventoryContainer catInventroyContainer, CatInfoController catInfoController)
		{
			_catInventoryContainer = catInventroyContainer;

			_catInfoController = catInfoController;

			SetUIBehaviour(_catInventoryContainer);
		}

        public override void ShowMenu()
		{
			base.ShowMenu();
            // Stopping coroutines first cancels any exit animation still running from an earlier
            // HideMenu.
            _catInventoryContainer.StopAllCoroutines();
            _catInventoryContainer.OpenMenu();
		}

        public override void HideMenu()
		{
			if (_catInventoryContainer.IsActive)
			{
				_catInventoryContainer.StopAllCoroutines();
                _catInventoryContainer.StartCoroutine(_catInventoryContainer.AnimateOut(this));
            }

            // Checked separately from the inventory's own state, so the info panel is closed even
            // when the inventory was already inactive.
            if(_catInfoController.IsShowing)
            {
                _catInfoController.HideMenu();
            }
        }

        public void ResetMenu()
        {
            _catInventoryContainer.ResetContainer();
        }

        public override void Hide()
        {
            base.HideMenu();
            // Closes immediately, without AnimateOut.
            _catInventoryContainer.CloseMenu();
        }
	}
}
