/*
 * Builds, shows and orders a grid of cat cards for the cat inventory panel. Zenject calls
 * Initialise with the managers and looks up child objects. Awake and Start then read
 * `_deviceManager`, so they depend on that injection having run. Start sets the grid's column
 * count and builds the cards once. OpenMenu refreshes every card and the owned counter, then
 * slides the panel in; AnimateOut slides it out before telling the controller to hide. SortCats
 * reorders `cardInventory` and re-parents the cards to match, while Update switches each card on
 * or off by its world height every frame.
 */
using CatCafe.UIControllers;
using CatCafe.Data;
using CatCafe.Instances;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.CatInventory
{
    public class CatInventoryContainer : UIBehaviour
    {
        /// <summary>
        /// Local y targets for the slide tweens: AnimateIn moves from OffScreenPosition to
        /// OnScreenPosition, and AnimateOut moves back.
        /// </summary>
        public float OnScreenPosition = 175;
        public float OffScreenPosition = -250;
        public float AnimationSpeed = 5.0f;
        /// <summary>
        /// Cards in display order; SortCats reorders this list, and the grid's sibling order is
        /// rebuilt from it.
        /// </summary>
        public List<CatInventoryCards> cardInventory = new List<CatInventoryCards>();

        private WorldManager _worldManager;
        private CatInventoryCards.Factory _catInventoryCardsFactory;
        private DataManager _dataManager;
        private AudioManager _audioManager;
        private CatManager _catManager;
        private Transform _contentHolder;
        private GameObject _iPhoneXAddition;
        private DeviceManager _deviceManager;
        private Text _catsOwned;

        #region Initialisation

        [Inject]
        public void Initialise(
            WorldManager worldManager,
            CatInventoryCards.Factory catInventoryCardsFactory,
            DataManager dataManager,
            AudioManager audioManager,
            DeviceManager deviceManager,
            CatManager catManager
        )
        {
            _worldManager = worldManager;
            _catInventoryCardsFactory = catInventoryCardsFactory;
            _dataManager = dataManager;
            _audioManager = audioManager;
            _deviceManager = deviceManager;
            _catManager = catManager;
            // The Content transform is where cards are parented, and its GridLayoutGroup sets the
            // column count in Start.
            _contentHolder = transform.SearchForNamedChild("BG/Viewport/Content");

            var amountOfCatsHolderTransform = transform.SearchForNamedChild("BG/AmountOfCatsHolder");
            _catsOwned = amountOfCatsHolderTransform.SearchForNamedChild<Text>("AmountOfCatsTotal");
        }

        private void Awake()
        {
            _iPhoneXAddition = transform.SearchForNamedChild("BG/TopOfIphoneX").gameObject;

            if (!_deviceManager.IsTallScreen) {
                _iPhoneXAddition.SetActive(false);
            }
        }

        #endregion

        #region Lifetime methods

        // Use this for initialization
        private void Start()
        {
            // Tall screens get two columns, all other screens three.
            if (_deviceManager.IsTallScreen) {
                _contentHolder.GetComponent<GridLayoutGroup>().constraintCount = 2;
            } else {
                _contentHolder.GetComponent<GridLayoutGroup>().constraintCount = 3;
            }

            // Cards are built only when the list is empty, so a list filled before Start is not
            // duplicated.
            if (cardInventory.Count == 0) {
                CreateInventoryCards();
            }
        }

        #endregion

        #region Animation

        public IEnumerator AnimateIn()
        {
            _audioManager.PlaySFX(AudioEvent.SlideInLong);
            // Snapping to the off-screen y first makes every slide-in start from the same place,
            // while x is kept.
            transform.localPosition = new Vector2(transform.localPosition.x, OffScreenPosition);
            transform.DOLocalMove(new Vector2(transform.localPosition.x, OnScreenPosition), 0.5f).SetEase(Ease.OutCirc);
            // The wait equals the tween's 0.5 s, so a caller yielding on this coroutine resumes
            // once the slide has finished.
            yield return new WaitForSeconds(0.5f);
        }

        public IEnumerator AnimateOut(CatInventoryController catInventoryController)
        {
            _audioManager.PlaySFX(AudioEvent.SlideOutLong);
            transform.DOLocalMove(new Vector2(transform.localPosition.x, OffScreenPosition), 0.5f).SetEase(Ease.InCirc);
            yield return new WaitForSeconds(0.5f);
            // Hide runs only after the slide-out wait, so the panel is not hidden mid-animation.
            catInventoryController.Hide();
        }

        #endregion

        #region Card Creation

        public void RecreateCards()
        {
            foreach (CatInventoryCards catInventoryCard in cardInventory) {
                Destroy(catInventoryCard.gameObject);
            }
            
            // The list is cleared straight away so CreateInventoryCards appends to an empty list,
            // even though Destroy itself takes effect later in the frame.
            cardInventory.Clear();
            CreateInventoryCards();
        }

        /// <summary>
        /// Walks every cat definition in the order from SortCatsForDisplay and appends the new
        /// cards to `cardInventory`. Disabled cats are skipped, and owned cats get a card bound to
        /// their instance. Unowned cats get a plain card only when their obtain method is Default,
        /// so an unowned cat with any other obtain method gets no card.
        /// </summary>
        public void CreateInventoryCards()
        {
            var instances = _worldManager.GetAllCats();
            var listOfCards = new List<CatInventoryCards>();

            // With no instance list, the method logs an error and returns before any card is made
            // or added.
            if (instances == null) {
                Debug.LogErrorFormat("No items of type {0}", ItemType.Cats);
                return;
            }

            var cats = _catManager.SortCatsForDisplay(_dataManager.CatsDB.Items.ToList());
            foreach (var item in cats) {
                if (item.IsActiveStatus == CatIsActiveStatus.Disabled) {
                    continue;
                }
                
                // The owned IDs are re-projected from `instances` for every definition, so the
                // work grows with cats times instances.
                if (instances.Select(i => i.ItemID).Contains(item.ID)) {
                    listOfCards.Add(_catInventoryCardsFactory.Create(_worldManager.GetCatForItemID(item.ID), item));
                    continue;
                }
                if (item.ObtainMethod == CatObtainMethod.Default) {
                    listOfCards.Add(_catInventoryCardsFactory.Create(item));
                }
            }

            foreach (var catCard in listOfCards) {
                // Passing false keeps the card's local transform, so the layout group positions it
                // instead of its old world position.
                catCard.transform.SetParent(_contentHolder, false);
                cardInventory.Add(catCard);
            }
        }

        /// <summary>
        /// Rebinds each card to its current instance by ID, then writes "owned/total". The total
        /// counts every definition, disabled ones included: 12 owned of 40 definitions shows
        /// "12/40".
        /// </summary>
        public void ResetContainer()
        {
            for (int i = 0; i < cardInventory.Count; i++) {
                cardInventory[i].RefreshCard(cardInventory[i].CatItemData, _worldManager.GetCatForItemID(cardInventory[i].CatItemData.ID));
            }
            _catsOwned.text = _worldManager.GetAllCats().Count + "/" + _dataManager.CatsDB.Items.Count;
        }

        #endregion

        public void OpenMenu()
        {
            IsActive = true;
            // The GameObject must be active before StartCoroutine, because Unity will not start a
            // coroutine on an inactive object.
            gameObject.SetActive(true);
            ResetContainer();
            StartCoroutine(AnimateIn());
        }

        public void CloseMenu()
        {
            IsActive = false;
            // The panel is hidden at once, without the slide-out of AnimateOut.
            gameObject.SetActive(false);
        }

        #region Sorting

        public void SortCats(CatInventorySortType type)
        {
            // List.Sort is not stable, so cards that compare equal can swap places between sorts.
            switch (type) {
                case CatInventorySortType.Number:
                    cardInventory.Sort(SortCatsByNumber);
                    break;
                case CatInventorySortType.Level:
                    cardInventory.Sort(SortCatsByLevel);
                    break;
                case CatInventorySortType.Discovered:
                    cardInventory.Sort(SortCatsByDiscovered);
                    break;
                case CatInventorySortType.Trait:
                    cardInventory.Sort(SortCatsByTrait);
                    break;
            }
            // Detaching and re-adding the children in list order makes their sibling order, which
            // the grid lays out, match the sorted list.
            _contentHolder.DetachChildren();
            foreach (var catCard in cardInventory) {
                catCard.transform.SetParent(_contentHolder);
            }
        }

        #endregion

        #region Lifetime methods

        private void Update()
        {
            foreach (var card in cardInventory) {
                // Cards are on only while their world y is strictly above -8: a card at -7.5 is
                // active and one at -8.0 is switched off.
                if (card.transform.position.y > -8.0f) {
                    card.gameObject.SetActive(true);
                    continue;
                }

                card.gameObject.SetActive(false);
            }
        }

        #endregion

        #region Sorting methods

        /// <summary>
        /// IDs are compared as integers, so "9" comes before "10"; int.Parse throws on an ID that
        /// is not numeric.
        /// </summary>
        private static int SortCatsByNumber(CatInventoryCards cardA, CatInventoryCards cardB)
        {
            return int.Parse(cardA.CatItemData.ID).CompareTo(int.Parse(cardB.CatItemData.ID));
        }

        /// <summary>
        /// Owned cards come before unowned ones, because 0.CompareTo(1) is -1 and puts A first. Two
        /// unowned cards fall back to ID order, and two owned cards sort by ascending Level.
        /// </summary>
        private static int SortCatsByLevel(CatInventoryCards cardA, CatInventoryCards cardB)
        {
            if (cardB.ItemInstance == null && cardA.ItemInstance == null)
                return int.Parse(cardA.CatItemData.ID).CompareTo(int.Parse(cardB.CatItemData.ID));
            if (cardB.ItemInstance == null && cardA.ItemInstance != null)
                return 0.CompareTo(1);
            if (cardA.ItemInstance == null && cardB.ItemInstance != null)
                return 1.CompareTo(0);

            // The cast requires every owned card's instance to be a CatInstance.
            var instanceA = (CatInstance) cardA.ItemInstance;
            var instanceB = (CatInstance) cardB.ItemInstance;
            return instanceA.Level.CompareTo(instanceB.Level);
        }

        /// <summary>
        /// Owned cards come first, and ID order applies within the owned group and within the
        /// unowned group.
        /// </summary>
        private static int SortCatsByDiscovered(CatInventoryCards cardA, CatInventoryCards cardB)
        {
            if (cardB.ItemInstance == null && cardA.ItemInstance == null)
                return int.Parse(cardA.CatItemData.ID).CompareTo(int.Parse(cardB.CatItemData.ID));
            if (cardB.ItemInstance == null && cardA.ItemInstance != null)
                return 0.CompareTo(1);
            if (cardA.ItemInstance == null && cardB.ItemInstance != null)
                return 1.CompareTo(0);

            return int.Parse(cardA.CatItemData.ID).CompareTo(int.Parse(cardB.CatItemData.ID));
        }

        /// <summary>
        /// Owned cards come first and are ordered by their first trait, while unowned cards stay in
        /// ID order.
        /// </summary>
        private static int SortCatsByTrait(CatInventoryCards cardA, CatInventoryCards cardB)
        {
            if (cardB.ItemInstance == null && cardA.ItemInstance == null)
                return int.Parse(cardA.CatItemData.ID).CompareTo(int.Parse(cardB.CatItemData.ID));
            if (cardB.ItemInstance == null && cardA.ItemInstance != null)
                return 0.CompareTo(1);
            if (cardA.ItemInstance == null && cardB.ItemInstance != null)
                return 1.CompareTo(0);

            // Traits[0] requires every owned cat's definition to have at least one trait.
            return cardA.CatItemData.Traits[0].CompareTo(cardB.CatItemData.Traits[0]);
        }

        #endregion
    }
}
