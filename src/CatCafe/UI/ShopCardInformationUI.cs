/*
 * Shows a selected shop card in detail by hiding the original card, spawning a duplicate over it
 * and inflating the duplicate to the information card's position and size. The _animating flag
 * blocks Show and Hide while an inflate or deflate is running, so calls made mid-animation are
 * dropped, not queued. Hide can come from the blocking layer, the back button or the shop opening.
 * It deflates the duplicate, and when that finishes it removes the blocker, destroys the duplicate
 * and shows the original card again.
 */
using CatCafe.Data;
using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.UI
{
    /// <summary>
    /// A UI element that displays info about the currently selected shop item.
    /// </summary>
    public class ShopCardInformationUI : MonoBehaviour
    {
        [Tooltip("The card that displays information about the selected shop card")]
        public ShopCardInformationCard ShopCardInformationCard;

        private ShopCard _staticCard;
        private ShopCard _animatingDuplicateCard;
        private bool _animating;
        private bool _isShown;
        private InputBlockerManager _inputBlockerManager;

        private ShopCard.Factory _shopCardFactory;
        private UIControllers.ShopController _shopController;
        private BackButtonManager _backButtonManager;

        public ShopCard StaticCard { get { return _staticCard; } }
        public ShopCard AnimatingCard { get { return _animatingDuplicateCard; } }

        /// <summary>
        /// Called by Zenject to instantiate this object and inject dependencies
        /// </summary>
        /// <param name="inputBlockerManager">The input blocker manager</param>
        /// <param name="shopCardFactory">The shop card factory</param>
        [Inject]
        private void Initialize(InputBlockerManager inputBlockerManager, ShopCard.Factory shopCardFactory, BackButtonManager backButtonManager, UIControllers.ShopController shopController)
        {
            _inputBlockerManager = inputBlockerManager;
            _shopCardFactory = shopCardFactory;
            // Registers the back handler under the "FurnitureScroller" menu name with priority
            // 200.
            InitialiseBackButton(backButtonManager, "FurnitureScroller", 200);
            _shopController = shopController;
            _shopController.OnShopOpened += Hide;
        }

        protected void InitialiseBackButton(BackButtonManager backButtonManager, string menuName, int priority = 200)
        {
            _backButtonManager = backButtonManager;
            _backButtonManager.AddBackButtonAction(menuName, HandleOnBackButton, priority);
        }

        /// <summary>
        /// Returns true only when the panel was shown and is now being hidden, and false otherwise.
        /// </summary>
        protected bool HandleOnBackButton()
        {
            if (_isShown)
            {
                Hide();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Show the given ShopCard's information in detail.
        /// </summary>
        public void Show(ShopCard card)
        {
            if (!_animating)
            {
                gameObject.SetActive(true);
                _isShown = true;
                _staticCard = card;

                RectTransform staticCardTransform = _staticCard.transform as RectTransform;

                // The original card stays hidden while the duplicate stands in for it, and the
                // blocking layer is given Hide as its callback.
                _staticCard.HideCard();

                _inputBlockerManager.CreateBlockingLayer(Enums.BlockerLayer.HUDandWorld, true, true, Hide, true);

                // The duplicate is built from the item instance when there is one, and from the
                // pack ID otherwise.
                if (card.ShopItemInstance != null)
                {
                    _animatingDuplicateCard = _shopCardFactory.Create(card.ShopItemInstance, false);
                }
                else
                {
                    _animatingDuplicateCard = _shopCardFactory.Create(card.ShopPackID, false);
                }
                _animatingDuplicateCard.transform.SetParent(transform, false);
                // Starting at the card's position and at its lossy scale without the canvas puts
                // the duplicate exactly over the original before it grows.
                _animatingDuplicateCard.transform.position = card.Card.transform.position;
                _animatingDuplicateCard.transform.localScale = staticCardTransform.CanvaslessLossyScale();

                _animating = true;

                // Only this inflate callback clears _animating, so Show and Hide stay blocked
                // until the inflate finishes.
                _animatingDuplicateCard.Inflate(ShopCardInformationCard.transform.position, ShopCardInformationCard.SizeDelta, ShopCardInformationCard.Scale, ShopCardInformationCard.ImageAnchoredPosition, ShopCardInformationCard.ImageSizeDelta, () => { _animating = false; });

                ShopCardInformationCard.ShopPackInstance = card.ShopItemInstance;
                ShopCardInformationCard.ShopPackID = card.ShopPackID;
                ShopCardInformationCard.Show();
            }
        }

        /// <summary>
        /// Hide this element.
        /// </summary>
        public void Hide()
        {
            // Does nothing before any Show or while an animation is running.
            if (_animatingDuplicateCard != null && !_animating)
            {
                _isShown = false;
                _animatingDuplicateCard.Deflate(CardReturnedToNormalPosition);
                ShopCardInformationCard.Hide();
                _animating = true;
            }
        }

        /// <summary>
        /// Runs after the deflate finishes. The static card reference is cleared last, so
        /// StaticCard reads null once the panel is fully closed.
        /// </summary>
        private void CardReturnedToNormalPosition()
        {
            _animating = false;
            _inputBlockerManager.RemoveBlockingLayer(Enums.BlockerLayer.HUDandWorld, .2f);
            Destroy(_animatingDuplicateCard.gameObject);
            _staticCard.ShowCard();
            _staticCard = null;
        }
    }
}
