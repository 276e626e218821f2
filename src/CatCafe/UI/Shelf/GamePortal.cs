/*
 * Shows a detail panel for one shelf item and acts on it when the player presses play. SetGame
 * looks up the item's data record by type and fills in the banner, title, play-button verb and
 * description, formatting a reward quantity into the description text. PlayGame marks the item
 * visited and raises OnShelfItemVisited, which Shelf listens to. For the Email type this is
 * deferred until the email dialogue's callback runs. For other types it also grants any reward,
 * opens any URL and, for social networks, shows a thanks notification. ShowMenu and HideMenu slide
 * the panel vertically between OffScreenPosition and OnScreenPosition using coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UIControllers;
using CatCafe.UI;
using CatCafe.UI.UIButton;
using DG.Tweening;
using System;
using CatCafe.Localization;
using Zenject;
using Runaway.Extensions;
using CatCafe.Data;

namespace CatCafe.UI.Shelf
{
    public class GamePortal : UIBehaviour
    {
        public float OffScreenScale;
        /// <summary>
        /// Local y the panel slides to when hidden, and the y it starts from each time it is shown.
        /// </summary>
        public float OffScreenPosition;
        /// <summary>
        /// Local y the panel settles at after AnimateIn.
        /// </summary>
        public float OnScreenPosition;
        
        public float OnScreenScale = 1;

        private Image _banner;
        private Text _description;
		private Text _titleText;
        private LocalizedText _localizedTitle;
		private Button _playButton;
		private LocalizedText _localizedPlayButtonText;
		private ShelfItemType _shelfItemType;
        private CustomButton _closeButton;
		private AudioManager _audioManager;
		private ResourceManager _resourceManager;
		private InventoryManager _inventoryManager;
        private ItemManager _itemManager;
        private ModalDialogueManager _modalDialogueManager;
        private EmailInputDialogue _emailInputDialogue;
		private ShelfController _shelfController;
		private LocalizationManager _localizationManager;
        private DataManager _dataManager;

        /// <summary>
        /// Title and description keys for the notification shown after a social network item is
        /// played.
        /// </summary>
        private const string SOCIAL_NETWORK_VISITED_TITLE_LOCALIZATION_KEY = "SHOP_THANKS_TITLE";
        private const string SOCIAL_NETWORK_VISTIED_DESCRIPTION_LOCALIZATION_KEY = "EVENT_DIALOG_REWARD_TITLE";

        /// <summary>
        /// Raised only after the item has been marked visited, so listeners already see it as
        /// visited.
        /// </summary>
        public event EventHandler OnShelfItemVisited;

        public ShelfItemType ShelfItemType
        {
            get { return _shelfItemType; }
        }

		[Inject]
		private void Initialize(AudioManager audioManager, ResourceManager resourceManager, InventoryManager inventoryManager, ItemManager itemManager, ModalDialogueManager modalDialogueManager, EmailInputDialogue emailInputDialogue, ShelfController shelfController, LocalizationManager localizationManager, DataManager dataManager)
        {
			_audioManager = audioManager;
			_resourceManager = resourceManager;
			_inventoryManager = inventoryManager;
            _itemManager = itemManager;
            _modalDialogueManager = modalDialogueManager;
            _emailInputDialogue = emailInputDialogue;
			_shelfController = shelfController;
			_localizationManager = localizationManager;
            _dataManager = dataManager;
        }

        private void Awake()
        {
            // Children are found by name or path under this transform, so renaming objects in the
            // prefab breaks these lookups.
            _banner = this.transform.SearchForNamedChild<Image>("Banner");
            _description = this.transform.SearchForNamedChild<Text>("Description/Text");
			_titleText = this.transform.SearchForNamedChild<Text>("GameTitle");
			// The title has both a Text and a LocalizedText, so SetGame can set it by key or clear
			// the raw text directly.
			_localizedTitle = _titleText.GetComponent<LocalizedText>();
			_playButton = this.transform.SearchForNamedChild<Button>("PlayButton/Button");
			_localizedPlayButtonText = this.transform.SearchForNamedChild<LocalizedText>("PlayButton/Button/Text");
			_closeButton = this.transform.SearchForNamedChild<CustomButton>("CloseButton");
			// Uses the injected _shelfController, so Initialize must already have run when Awake
			// executes.
			_closeButton.RegisterEvent(_shelfController.HideGame);
			_playButton.onClick.AddListener(PlayGame);
        }

        public void SetGame(ShelfItemType shelfItemType)
        {
            _shelfItemType = shelfItemType;
            ShelfItemData data = GetShelfItemDataForType(ShelfItemType);

            _banner.sprite = _resourceManager.GetShelfSprite(data.Banner);
            _localizedPlayButtonText.SetKeyAndUpdate(data.VerbLocalizationKey);
			// An empty key clears the title, so the previous item's title is not left showing.
			if (!string.IsNullOrEmpty(data.TitleLocalizationKey))
			{
				_localizedTitle.SetKeyAndUpdate(data.TitleLocalizationKey);
			}
			else
			{
				_titleText.text = string.Empty;
			}

            string descriptionLocalizationKey = data.DescriptionLocalizationKey;
            string description = _localizationManager.GetString(descriptionLocalizationKey);

            // For example, if the description is "Get {0} coins" and the reward's first gift item
            // has Quantity 5, the text becomes "Get 5 coins". Without a reward, the raw localized
            // string is shown.
            if (!string.IsNullOrEmpty(data.Reward))
            {
                // Only the first gift item's Quantity is used, even if the reward yields several.
                var itemInstance = _itemManager.CreateGiftItemInstanceList(data.Reward).FirstOrDefault();
                if (itemInstance != null)
                {
					description = string.Format(description, itemInstance.Quantity);
                }
            }

            _description.text = description;
        }

        private ShelfItemData GetShelfItemDataForType(ShelfItemType shelfItemType)
        {
            // Single throws unless exactly one record matches, so each ShelfItemType must appear
            // exactly once in ShelfItemDataDB.
            var shelfItemData = _dataManager.ShelfItemDataDB.Items.Single(i => i.ShelfItemType == shelfItemType);
            return shelfItemData;
        }

        private void MarkGameVisted(ShelfItemType socialNetwork)
        {
            _inventoryManager.SetShelfItemVisited(socialNetwork);
        }

        public void PlayGame()
        {
            // For email, the panel is hidden first. The visited mark and the event happen only if
            // the dialogue invokes its callback.
            if (_shelfItemType == ShelfItemType.Email)
            {
                _shelfController.HideGame();

                _emailInputDialogue.Show(() =>
                {
                    // The lambda reads _shelfItemType when the callback runs, not when Show is
                    // called.
                    MarkGameVisted(_shelfItemType);

                    if(OnShelfItemVisited != null)
                    {
                        OnShelfItemVisited(this, EventArgs.Empty);
                    }
                });
            }
            else
            {
                // Marking visited before raising the event matters: Shelf's handler reads the
                // visited list to choose a replacement, so the just-played network is excluded.
                MarkGameVisted(_shelfItemType);

                ShelfItemData data = GetShelfItemDataForType(_shelfItemType);

                if (!string.IsNullOrEmpty(data.Reward))
                {
                    _itemManager.GiveItem(data.Reward);
                }

                _shelfController.HideGame();

                if (!string.IsNullOrEmpty(data.URL))
                {
                    // Opens the link outside the game after the panel has started hiding.
                    Application.OpenURL(data.URL);
                }

                if (OnShelfItemVisited != null)
                {
                    OnShelfItemVisited(this, EventArgs.Empty);
                }

                if (data.IsSocialNetwork)
                {
                    string visitedSocialNetworkTitleText = _localizationManager.GetString(SOCIAL_NETWORK_VISITED_TITLE_LOCALIZATION_KEY);
                    string visitedSocialNetworkDescriptionText = _localizationManager.GetString(SOCIAL_NETWORK_VISTIED_DESCRIPTION_LOCALIZATION_KEY);
                    _modalDialogueManager.CreateModalDialogueWithTitleAndDescriptionAndDeniability(visitedSocialNetworkTitleText, visitedSocialNetworkDescriptionText, false, ModalDialogueType.Notification, null, string.Empty, 0.2f);
                }
            }
        }

        /// <summary>
        /// Scale is reset, and any running slide is stopped so a pending AnimateOut cannot call
        /// base.HideMenu after the panel is reshown.
        /// </summary>
        public override void ShowMenu()
        {
            base.ShowMenu();
            this.transform.localScale = Vector3.one;
            StopAllCoroutines();

            // Unity cannot start a coroutine on an inactive object, so the slide is skipped in
            // that case.
            if (this.gameObject.activeSelf)
            {
                StartCoroutine("AnimateIn");
            }
        }

        public override void HideMenu()
        {
            StopAllCoroutines();

            if (this.gameObject.activeSelf)
            {
                StartCoroutine("AnimateOut");
            }
        }

        /// <summary>
        /// The tween is not awaited. Instead the coroutine waits the same 0.3 seconds, then runs
        /// the base hide after the slide ends.
        /// </summary>
        public IEnumerator AnimateOut()
        {
            _audioManager.PlaySFX(AudioEvent.SlideOutLong);
            float duration = 0.3f;
            this.transform.DOLocalMove(new Vector2(this.transform.localPosition.x, this.OffScreenPosition), duration);

            yield return new WaitForSeconds(duration);

            base.HideMenu();
        }

        public IEnumerator AnimateIn()
        {
            _audioManager.PlaySFX(AudioEvent.SlideInLong);
            // The x value is read from and written as a local position.
            this.transform.localPosition = new Vector2(this.transform.localPosition.x, this.OffScreenPosition);
            yield return this.transform.DOLocalMove(new Vector2(this.transform.localPosition.x, this.OnScreenPosition), 0.3f);
        }
    }
}
