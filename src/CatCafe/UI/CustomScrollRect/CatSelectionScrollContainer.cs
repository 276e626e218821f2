/*
 * Fills a scroll list with cards for the cats that can serve a customer, ordered by level, and
 * shows the drag hint once the list has animated in. Show hands off to BuildContents, which pulls
 * every cat from the world manager. If there are none, or none free at the customer's desired
 * level, it writes a status message instead; otherwise it creates one card per cat and hides those
 * that are busy with a customer or below that level.
 */
using System.Linq;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.Instances;
using Zenject;
using UnityEngine;

namespace CatCafe.UI.CustomScrollRect
{
    public class CatSelectionScrollContainer : ScrollRectContainer
    {
        CatCard.Factory _catCardFactory;
        CatManager _catManager;
        LocalizationManager _localizationManager;
        
        [Inject]
        void InitialiseManagers(CatCard.Factory catCardFactory, CatManager catManager, LocalizationManager localizationManager)
        {
            _catCardFactory = catCardFactory;
            _catManager = catManager;
            _localizationManager = localizationManager;
        }

        public override void Show(BehaviourBase selectedBehaviour, FurnitureType furnitureType = FurnitureType.Normal)
        {
            base.Show(selectedBehaviour, furnitureType);

            BuildContents(selectedBehaviour, FurnitureType.Normal);
        }

        public override void BuildContents(BehaviourBase selectedBehaviour, FurnitureType furnitureType = FurnitureType.Normal)
        {
            var type = ItemType.Cats;
            var selectionList = _worldManager.GetAllItemsOfType(type);
            // With no cats at all the method returns before base.BuildContents runs, so only the
            // status text is set.
            if (selectionList.Count == 0)
            {
                Debug.LogErrorFormat("No items of type {0}", type);
                SetStatusText(_localizationManager.GetString("NO_CATS_FEEDBACK"));
                return;
            }

            selectionList.Sort((a, b) => (a as CatInstance).Level.CompareTo((b as CatInstance).Level));

            // selectedBehaviour must carry a CustomerInstance, because every DesiredLevel read
            // below goes through this cast.
            var customerInstance = (selectedBehaviour.ItemInstance as CustomerInstance);
            
            var allCats = _catManager.GetAllFreeCats();

            // Only free cats are counted here, but cards below are made for every cat in
            // selectionList. For example, desired level 3 with free cats at levels 1 and 2 shows
            // the message and creates no cards.
            if (allCats.Where(i => i.Level >= customerInstance.DesiredLevel).Count() == 0)
            {
                SetStatusText(string.Format(_localizationManager.GetString("NO_CATS_AT_LEVEL_FEEDBACK"), (selectedBehaviour.ItemInstance as CustomerInstance).DesiredLevel));
            }
            else
            {
                foreach (var instance in selectionList)
                {
                    var itemButton = _catCardFactory.Create(instance);
                    itemButton.transform.SetParent(ContentHolder, false);
                    var catBehaviour = (CatBehaviour)instance.Behaviour;
                    var catInstance = (CatInstance)instance;

                    // Hidden cards are still created and parented. With desired level 3 and cats
                    // at levels 1, 3 and 5, three cards exist and only the level 1 card is
                    // inactive.
                    if (catBehaviour != null && catBehaviour.IsInteractingWithCustomer)
                    {
                        itemButton.gameObject.SetActive(false);
                    }

                    if (catInstance.Level < customerInstance.DesiredLevel)
                    {
                        itemButton.gameObject.SetActive(false);
                    }
                }
            }

            base.BuildContents(selectedBehaviour, furnitureType);
        }
        
        public override void FinishedAnimatingIn()
        {
            if (_worldManager.GetTotalInteractionCount() == 0)
            {
                _hintsManager.DragHint.TryShow();
            }
        }
    }
}
