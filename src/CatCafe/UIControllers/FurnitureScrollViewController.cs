/*
 * Shows the furniture scroll view for a chosen item type and behaviour and remembers the item type
 * and furniture type it was opened with. It can also shift the view down and back up, update a
 * single card, or rebuild its contents.
 */
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.UI.CustomScrollRect;
using Zenject;

namespace CatCafe.UIControllers
{
	public class FurnitureScrollViewController : UIMenuController
	{
		/// <summary>
		/// Set on every ShowScrollView call so other code can read what the view lists; the values
		/// persist after hiding.
		/// </summary>
		public ItemType CurrentItemType { get; private set; }
		public FurnitureType CurrentFurnitureType { get; private set; }

		FurnitureScrollContainer _scrollRectContainer;

		public FurnitureScrollViewController()
		{
		}

		[Inject]
		void InitialiseController(FurnitureScrollContainer scrollRectContainer)
		{
			_scrollRectContainer = scrollRectContainer;

			SetUIBehaviour(_scrollRectContainer);
		}

		public void ShowScrollView(ItemType itemType, BehaviourBase selectedBehaviour, FurnitureType furnitureType = FurnitureType.Normal)
		{
			base.ShowMenu();

			CurrentItemType = itemType;
            CurrentFurnitureType = furnitureType;

            _scrollRectContainer.Show(selectedBehaviour, furnitureType);

            // A view that is shifted down is shown in place without the enter animation.
            if (!_scrollRectContainer.IsDownShifted)
            {
                _scrollRectContainer.AnimateScrollViewIn();
            }
		}

		public override void HideMenu()
		{
			if (_scrollRectContainer.IsActive)
			{
				_scrollRectContainer.AnimateScrollViewOut(this);
			}
		}

        public void ShiftDownScrollView(bool isTemp)
        {
            _scrollRectContainer.ShiftDown(isTemp, false);
        }

        public void ShiftUpScrollView()
        {
            _scrollRectContainer.ShiftUp(false);
        }

        public void UpdateCardForID(string id)
        {
            _scrollRectContainer.UpdateCardForID(id);
        }

        public void RebuildContents()
        {
            // Rebuilds using the currently selected tab, so the player stays on the same tab.
            _scrollRectContainer.BuildContents(_scrollRectContainer.GetTabSelected());
        }

        public override void Hide()
        {
            base.HideMenu();
            _scrollRectContainer.Hide();
        }
	}
}
