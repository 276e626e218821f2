/*
 * Controls the cat info panel. It opens the container for a given cat, plays enter and exit
 * animations as coroutines on the container, and registers a back button action under "CatInfo".
 * Before each animation it stops the container's running coroutines, so an enter and an exit never
 * run together.
 */
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.CatInfo;
using CatCafe.UI.ToolTip;
using Zenject;

namespace CatCafe.UIControllers
{
	public class CatInfoController : UIMenuController
	{
		CatInfoContainer _catInfoContainer;
		TooltipController _tooltipController;
		public CatInfoController()
		{
		}

		[Inject]
		public void Initialise(CatInfoContainer catInfoContainer, TooltipController tooltipController, BackButtonManager backButtonManager)
		{
			_catInfoContainer      = catInfoContainer;
			_tooltipController     = tooltipController;

			SetUIBehaviour(_catInfoContainer);

            InitialiseBackButton(backButtonManager, "CatInfo", 100);
        }

        public void ShowInfoPanel(CatInstance catInstance, string animName)
		{
			base.ShowMenu();
			_catInfoContainer.OpenPanel(catInstance, animName);

			// The animation starts only if OpenPanel left the container active, because Unity
			// cannot start a coroutine on an inactive object.
			if(_catInfoContainer.gameObject.activeSelf)
			{
				_catInfoContainer.StopAllCoroutines();
				_catInfoContainer.StartCoroutine(_catInfoContainer.AnimateIn());
			}
		}

		public override void HideMenu()
		{
			if (_catInfoContainer.gameObject.activeSelf)
			{
				_catInfoContainer.StopAllCoroutines();
                _catInfoContainer.StartCoroutine(_catInfoContainer.AnimateOut(this));
				// Unlike HideCatInfo, this also hides every tooltip.
				_tooltipController.HideAllTooltips();
			}
		}

		public bool HideCatInfo()
		{
			if (_catInfoContainer.gameObject.activeSelf)
			{
				_catInfoContainer.StopAllCoroutines();
                _catInfoContainer.StartCoroutine(_catInfoContainer.AnimateOut(this));
				// Returns whether a close animation was started, so callers can tell whether the
				// panel was open.
				return true;
			}
			return false;
		}

		public void ResetContainer(CatInstance catInstance)
		{
			_catInfoContainer.RefreshPanel(catInstance);
		}

        public override void Hide()
        {
            // Closes through the base class and the container directly, without starting
            // AnimateOut.
            base.HideMenu();
            _catInfoContainer.HideMenu();
        }
	}
}
