/*
 * Shows the cat selection scroll view for a target behaviour. It animates the view in on show and
 * out on hide when the view is active, and Hide closes it without animation.
 */
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UI.CustomScrollRect;
using Zenject;

namespace CatCafe.UIControllers
{
	public class CatScrollViewController : UIMenuController
	{
		CatSelectionScrollContainer _scrollRectContainer;

		public CatScrollViewController()
		{
		}

		[Inject]
		void InitialiseController(CatSelectionScrollContainer scrollRectContainer, BackButtonManager backButtonManager)
		{
			_scrollRectContainer = scrollRectContainer;

			SetUIBehaviour(_scrollRectContainer);
		}

		public void ShowScrollView(BehaviourBase targetBehaviour)
		{
			base.ShowMenu();
			// The cat list is always opened with FurnitureType.Normal.
			_scrollRectContainer.Show(targetBehaviour, FurnitureType.Normal);
			_scrollRectContainer.AnimateScrollViewIn();
		}

		public override void HideMenu()
		{
			if(_scrollRectContainer.IsActive)
			{
				// Does nothing if the view is already inactive.
				_scrollRectContainer.AnimateScrollViewOut(this);
			}
		}

        public void UpdateCardForID(string id)
        {
            _scrollRectContainer.UpdateCardForID(id);
        }

		public override void Hide()
		{
			base.HideMenu();
			_scrollRectContainer.Hide();
		}
	}
}
