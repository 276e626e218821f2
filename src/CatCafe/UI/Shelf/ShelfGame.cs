/*
 * Shows one game entry on the hub shelf with an icon and an optional tag, and forwards taps to
 * ShelfController. The nested Factory builds each entry from the ShelfItemData row for its type
 * and sets the icon. It adds a gift tag when the row has a reward. For rows that are not social
 * networks, it replaces that with a sale or new-event text tag when the platform reports an active
 * calendar event for the matching game. Each tag setter shows one tag layout and hides the other.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Zenject;

using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.Data;
using CatCafe.Instances;
using CatCafe.UIControllers;

using System;
using System.Linq;

using Runaway.Extensions;

namespace CatCafe.UI.Shelf {
    /// <summary>
    /// A UI Element that represents game options on the Shelf within the Hub.
    /// This could be Flutter, Starlight, or Splash (but not the Cat Cafe).
    /// </summary>
    public class ShelfGame : MonoBehaviour {
        private const string SALE_LOCALIZATION_KEY = "SHELF_SALE_LABEL";
        private const string EVENT_LOCALIZATION_KEY = "SHELF_NEW_EVENT_LABEL";

        private Image _gameIcon;

        private GameObject _tag;
        private Text _tagText;

        /// <summary>
        /// Set only by the Factory during Create, and read through ShelfItemType.
        /// </summary>
        ShelfItemType _shelfItemType;

        public ShelfItemType ShelfItemType { get { return _shelfItemType; } }

        #region GiftTag

        /// <summary>
        /// Moves the content around to make things fit.
        /// </summary>
        private ManualContentFitter _giftTagContentFitter;
        private Image _giftImage;
        private Text _giftAmount;

        private GameObject _giftTagParent;
        private GameObject _textTagParent;

        #endregion

        private ShelfController _shelfController;
        private ResourceManager _resourceManager;

        [Inject]
        private void Initialize(ResourceManager resourceManager, ShelfController shelfController) {
            _resourceManager = resourceManager;
            _shelfController = shelfController;
        }

        private void Awake() {
            _gameIcon = transform.SearchForNamedChild<Image>("Image");

            _tag = transform.SearchForNamedChild("Tag").gameObject;
            // The tag holds two alternative layouts, TextOnly and CurrencyAndText, and the tag
            // setters switch between them.
            _tagText = _tag.transform.SearchForNamedChild<Text>("TextOnly/Text");

            _giftTagParent = transform.SearchForNamedChild("Tag/CurrencyAndText").gameObject;
            _giftTagContentFitter = transform.SearchForNamedChild<ManualContentFitter>("Tag/CurrencyAndText/Layout");
            _giftImage = _giftTagContentFitter.transform.SearchForNamedChild<Image>("Image");
            _giftAmount = _giftTagContentFitter.transform.SearchForNamedChild<Text>("AmountText");

            _textTagParent = transform.SearchForNamedChild("Tag/TextOnly").gameObject;
        }

        public void SetGameIcon(IconSpriteType newIcon) {
            _gameIcon.sprite = _resourceManager.GetShelfSprite(newIcon);
        }

        public void SetTagGift(ItemInfoInstance giftItemInstace) {
            // The icon arrives asynchronously and is filled in when the resource manager calls
            // back. The quantity text and the layout fit are applied right away.
            _resourceManager.GetSpriteForInfoItemInstanceAsync(giftItemInstace, (sprite) => {
                _giftImage.sprite = sprite;
            });
            _giftAmount.text = giftItemInstace.Quantity.ToString();

            _giftTagContentFitter.FitChildrenHorizontal();

            _giftTagParent.SetActive(true);
            _textTagParent.SetActive(false);

            SetTagActive(true);
        }

        public void SetTagText(string text) {
            _tagText.text = text;

            _giftTagParent.SetActive(false);
            _textTagParent.SetActive(true);

            SetTagActive(true);
        }

        public void SetTagActive(bool active) {
            _tag.SetActive(active);
        }

        /// <summary>
        /// Highlights by scaling: to 1.2 when active and back to 1 when not, each over 0.5 seconds
        /// with an OutBack ease.
        /// </summary>
        public void SetOutlineActive(bool active) {
            Sequence boopSequence = DOTween.Sequence();

            if (active) { 
                boopSequence.Append(transform.DOScale(1.2f, 0.5f).SetEase(Ease.OutBack));
            }
            else {
				boopSequence.Append(transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack));
			}
        }

        #region PlayGame Triggers

        // Triggers.

        public void ShowGame() {

            _shelfController.ShowGame(this);

        }

        #endregion

        /// <summary>
        /// Zenject factory that creates and configures one ShelfGame per shelf type.
        /// </summary>
        public class Factory : Factory<ShelfGame> {

            DataManager _dataManager;
            ItemManager _itemManager;
            PlatformSettingsManager _platformSettingsManager;
            LocalizationManager _localizationManager;
            
            [Inject]
            private void Initialize(DataManager dataManager, ItemManager itemManager, PlatformSettingsManager platformSettingsManager, LocalizationManager localizationManager) {
                _dataManager = dataManager;
                _itemManager = itemManager;
                _platformSettingsManager = platformSettingsManager;
                _localizationManager = localizationManager;
            }

            private ShelfItemData GetShelfItemDataForType(ShelfItemType shelfItemType) {
                // Single throws when the database has no entry for the type, or more than one.
                // Every shelf type passed to Create therefore needs exactly one row.
                ShelfItemData dataForType = _dataManager.ShelfItemDataDB.Items.Single(i => i.ShelfItemType == shelfItemType);

                return dataForType;
            }

            public ShelfGame Create(ShelfItemType shelfItemType) {
                ShelfGame newGame = base.Create();

                ShelfItemData shelfItemData = GetShelfItemDataForType(shelfItemType);

                newGame._shelfItemType = shelfItemType;

                newGame.SetGameIcon(shelfItemData.Icon);
                // Starts with no tag; the steps below turn it on only when there is a gift or an
                // event.
                newGame.SetTagActive(false);

                if (!String.IsNullOrEmpty(shelfItemData.Reward)) {
                    // Only the first gift item from the reward string is shown, and an empty
                    // result leaves the tag hidden.
                    ItemInfoInstance giftInfoInstance = _itemManager.CreateGiftItemInstanceList(shelfItemData.Reward).FirstOrDefault();
                    if (giftInfoInstance != null) {
                        newGame.SetTagGift(giftInfoInstance);
                    }
                }

                if (!shelfItemData.IsSocialNetwork) {
                    // Maps the shelf type to its game; any other type falls back to CatCafe.
                    RunawayGame runawayGame = RunawayGame.CatCafe;
                    switch (shelfItemType) {
                        case ShelfItemType.Flutter:
                            runawayGame = RunawayGame.Flutter;
                            break;
                        case ShelfItemType.Splash:
                            runawayGame = RunawayGame.Splash;
                            break;
                        case ShelfItemType.Starlight:
                            runawayGame = RunawayGame.Starlight;
                            break;
                    }

                    // An active event overrides the gift tag, because SetTagText hides the gift
                    // layout. For example, a Flutter row with a reward and a Bonus event ends up
                    // showing the sale text followed by an exclamation mark. Any other event type
                    // leaves the tag as it was.
                    switch (_platformSettingsManager.GetActiveEventTypeForGame(runawayGame)) {
                        case CalendarEventType.Bonus:
                            string saleString = _localizationManager.GetString(SALE_LOCALIZATION_KEY);
                            newGame.SetTagText(saleString + "!");
                            break;

                        case CalendarEventType.Event:
                            string newEventString = _localizationManager.GetString(EVENT_LOCALIZATION_KEY);
                            newGame.SetTagText(newEventString);
                            break;

                    }
                }

                return newGame;
            }
        }
    }
}
