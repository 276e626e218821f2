/*
 * Adds nothing of its own; all behaviour comes from UIMenuController.
 */
using CatCafe.UI;

namespace CatCafe.UIControllers
{
	public class StatusPanelController : UIMenuController
	{
		public StatusPanelController()
		{
		}
	}
}
