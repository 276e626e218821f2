/*
 * Adds nothing to UIMenuController; all of its behaviour comes from the base class.
 */
using CatCafe.UI;
using Zenject;

namespace CatCafe.UIControllers
{
	public class MenuPanelController : UIMenuController
	{
		public MenuPanelController()
		{
		}
	}
}
