using CatCafe.UI;
using CatCafe.UI.MenuStats;

namespace CatCafe.UIControllers
{
	public class StatusPanelController : UIMenuController
	{
		public StatusPanelController()
		{
		}
	}
}
