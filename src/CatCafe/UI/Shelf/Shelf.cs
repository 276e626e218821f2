/*
 * Fills the shelf at Start with one ShelfGame per active data record, skipping social networks
 * already visited, and keys each one by type in _shelfGames. At most one social network is visible
 * at a time: the others are deactivated and a random unvisited one is activated. When GamePortal
 * reports that an active social network was played, the shelf reshuffles, so the visited one is
 * replaced by another unvisited one, or by none. ShowMenu and HideMenu slide the shelf vertically
 * with eased tweens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CatCafe.Enums;
using DG.Tweening;
using Runaway.Extensions;
using System.Linq;
using CatCafe.Data;
using Zenject;
using CatCafe.Managers;
using System;

namespace CatCafe.UI.Shelf
{
    public class Shelf : UIBehaviour
    {
        public float OffScreenScale;
        public float OnScreenPosition;
        
        public float OnScreenScale = 1;
        /// <summary>
        /// Default local y of -300 for the hidden shelf.
        /// </summary>
        public float OffScreenPosition = -300;

        private Transform _content;
        private ShelfGame.Factory _shelfGameFactory;
        private InventoryManager _inventoryManager;
        private GamePortal _gamePortal;
        private DataManager _dataManager;
        /// <summary>
        /// Built once in Start. Dictionary.Add throws on a duplicate type, so each active type must
        /// be unique in the data.
        /// </summary>
        private Dictionary<ShelfItemType, ShelfGame> _shelfGames = new Dictionary<ShelfItemType, ShelfGame>();

        [Inject]
        private void Initialize(ShelfGame.Factory shelfGameFactory, InventoryManager inventoryManager, GamePortal gamePortal, DataManager dataManager)
        {
            _shelfGameFactory = shelfGameFactory;
            _inventoryManager = inventoryManager;
            _gamePortal = gamePortal;
            _dataManager = dataManager;
        }

		private void Awake()
		{
			_content = this.transform.SearchForNamedChild("Content");
            // Subscribed here and removed in OnDestroy, so the portal does not call into a
            // destroyed shelf.
            _gamePortal.OnShelfItemVisited += _gamePortal_OnBeforeGameVisited;
        }

        private void Start()
        {
            var availableShelfItems = GetAvailableGamesAndUnvisitedSocialNetworks();

            foreach(ShelfItemType shelfItemType in availableShelfItems)
            {
                var shelfGame = _shelfGameFactory.Create(shelfItemType);
                // Passing false keeps the created item's local layout values instead of its world
                // position.
                shelfGame.transform.SetParent(_content, false);
                _shelfGames.Add(shelfItemType, shelfGame);
            }

            ShowRandomAvailableUnvisitedSocialNetwork();
        }

        private void OnDestroy()
        {
            _gamePortal.OnShelfItemVisited -= _gamePortal_OnBeforeGameVisited;
        }

        private void _gamePortal_OnBeforeGameVisited(object sender, EventArgs e)
        {
            var availableSocialNetworks = GetAvailableSocialNetworks();

            // Only social network visits trigger a reshuffle. Visiting an ordinary game leaves the
            // shelf unchanged.
            if(availableSocialNetworks.Contains(_gamePortal.ShelfItemType))
            {
                ShowRandomAvailableUnvisitedSocialNetwork();
            }
        }

        public void DeselectAllGames()
		{
			foreach (var shelfGame in _shelfGames.Values)
			{
				shelfGame.SetOutlineActive(false);
			}
		}

        private void ShowRandomAvailableUnvisitedSocialNetwork()
        {
            var availableSocialNetworks = GetAvailableSocialNetworks();

            // Limited to keys that exist in _shelfGames, because networks visited before Start
            // have no ShelfGame and indexing them would throw.
            var registeredSocialNetworks = from k in _shelfGames.Keys
                                           where availableSocialNetworks.Contains(k)
                                           select k;

            foreach (var socialNetwork in registeredSocialNetworks)
            {
                _shelfGames[socialNetwork].gameObject.SetActive(false);
            }

            var availableUnvisitedSocialNetworks = GetAvailableUnvisitedSocialNetworks();

            if (availableUnvisitedSocialNetworks.Any())
            {
                // For example, with networks A, B and C all registered and only A visited, A, B
                // and C are hidden, then either B or C is shown.
                var newSocialNetwork = availableUnvisitedSocialNetworks.RandomItem();
                _shelfGames[newSocialNetwork].gameObject.SetActive(true);
            }
        }

        private IList<ShelfItemType> GetAvailableUnvisitedSocialNetworks()
        {
            IList<ShelfItemType> visitedSocialNetworks = _inventoryManager.GetVisitedShelfItems();
            // ToList takes a snapshot, so Any and RandomItem work on the same list.
            var availableSocialNetworks = GetAvailableSocialNetworks().Where(s => !visitedSocialNetworks.Contains(s)).ToList();

            return availableSocialNetworks;
        }

        private IEnumerable<ShelfItemType> GetAvailableSocialNetworks()
        {
            // These queries are deferred and re-read the data each time they are enumerated.
            var sockNetworkDataList = (from i in _dataManager.ShelfItemDataDB.Items
                   where i.IsSocialNetwork && i.Active
                   select i.ShelfItemType);

            return sockNetworkDataList;
        }

        private IEnumerable<ShelfItemType> GetAvailableShelfItems()
        {
            var shelfItemDataList = (from i in _dataManager.ShelfItemDataDB.Items
                                     where i.Active
                                     select i.ShelfItemType);

            return shelfItemDataList;
        }

        private IEnumerable<ShelfItemType> GetAvailableGamesAndUnvisitedSocialNetworks()
        {
            IList<ShelfItemType> visitedSocialNetworks = _inventoryManager.GetVisitedShelfItems();
            var shelfGameDataList =  from i in _dataManager.ShelfItemDataDB.Items
                                     where i.Active && (!i.IsSocialNetwork || (i.IsSocialNetwork && !visitedSocialNetworks.Contains(i.ShelfItemType)))
                                     select i.ShelfItemType;

            return shelfGameDataList;
        }

        public override void ShowMenu()
        {
            base.ShowMenu();
            StopAllCoroutines();
            StartCoroutine(AnimateIn());
        }

        public override void HideMenu()
        {
			// Clears every item outline so no selection remains when the shelf reopens.
			DeselectAllGames();
            StopAllCoroutines();

            if (this.gameObject.activeSelf)
            {
                StartCoroutine(AnimateOut());
            }
        }

        public IEnumerator AnimateIn()
        {
            // Resetting to the off-screen y first means each show slides in from the same place,
            // decelerating with OutCirc.
            this.transform.localPosition = new Vector2(this.transform.localPosition.x, OffScreenPosition);
            yield return this.transform.DOLocalMove(new Vector2(this.transform.localPosition.x, OnScreenPosition), 0.5f).SetEase(Ease.OutCirc);
        }

        public IEnumerator AnimateOut()
        {
            float animateOutDuration = 0.5f;
            this.transform.DOLocalMove(new Vector2(this.transform.localPosition.x, OffScreenPosition), animateOutDuration).SetEase(Ease.InCirc);
            
            // Waits out the 0.5-second InCirc slide before the base hide, so the shelf is hidden
            // only once it is off screen.
            yield return new WaitForSeconds(animateOutDuration);

            base.HideMenu();
        }
    }
}
