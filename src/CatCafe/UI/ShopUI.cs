using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Interfaces;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI
{
	[RequireComponent(typeof(ScrollRect))]
	public class ShopUI : UIBehaviour, IGameTickable
	{
		// Translation keys for the shop pack type headings
		private static readonly Dictionary<ShopPackType, string> ShopPackLabelLocalalisationKeys = new Dictionary<ShopPackType, string>
		{
			{ShopPackType.Customisation, "CUSTOMISATION_PLURAL"},
			{ShopPackType.Delivery, "DELIVERY_PLURAL"},
			{ShopPackType.Fish, "FISH"},
			{ShopPackType.Item, "REWARD_ITEM_DESCRIPTION"},
			{ShopPackType.KittyKash, "HC"},
			{ShopPackType.Other, "MORE"},
			{ShopPackType.StarterPack, "SHOP_PACK_TITLE_SPECIAL_DEAL"},
			{ShopPackType.TieredIAP, "SHOP_PACK_TITLE_SPECIAL_DEAL"},
			{ShopPackType.Tokens, "TOKEN_PLURAL"},
			{ShopPackType.FCM, string.Empty},
		};

		[Tooltip("The Y position of this menu when it is on screen")]
		public float OnScreenPosition;

		[Tooltip("The Y position of this menu when it is off screen")]
		public float OffScreenPosition;

		[Tooltip("Amount of extra space to add at the bottom of the content window")]
		public float BottomPadding = 120;

		[Tooltip("The maximum width that the shop rows can be as a factor of the canvas' width. E.g. 0.9 would mean that the rows could be AT MOST 90% of the width of their parent canvas.")]
		public float RowMaxWidthFactor = 0.9f;

		public RectTransform TilingBackground;

		public EventHandler OnOpening;
		public EventHandler OnClosing;

		private StackedRowsLayout _stackedRowsLayout;
		private ScrollRect _scrollRect;
		private Transform _contentHolder;
		private Text _resetText;
		private List<ShopCard> _shopCards = new List<ShopCard>();

		private List<RectTransform> _backgroundTiles = new List<RectTransform>();

		private AudioManager _audioManager;
		private ItemSelectionScrollViewManager _itemSelectionScrollViewManager;
		private ShopManager _shopManager;
		private ShopCard.Factory _shopCardFactory;
		private TimeManager _timeManager;
		private StartableManager _startableManager;
		private DataManager _dataManager;
		private FCMManager _FCMManager;

		private float _uiScale = 1f;


		[Inject]
		private void Initialize(AudioManager audioManager, ItemSelectionScrollViewManager itemSelectionScrollViewManager, ShopManager shopManager, ShopCard.Factory shopCardFactory, TimeManager timeManager, StartableManager startableManager, DataManager dataManager, FCMManager fcmManager)
		{
			_audioManager = audioManager;
			_itemSelectionScrollViewManager = itemSelectionScrollViewManager;
			_shopManager = shopManager;
			_shopCardFactory = shopCardFactory;
			_timeManager = timeManager;
			_startableManager = startableManager;
			_dataManager = dataManager;
			_FCMManager = fcmManager;
		}

		private void Awake()
		{
			_stackedRowsLayout = GetComponentInChildren<StackedRowsLayout>();
			_scrollRect = GetComponent<ScrollRect>();
			_contentHolder = transform.SearchForNamedChild("Viewport/Content");
			_resetText = transform.SearchForNamedChild<Text>("ResetTextTimer");
		}

		private void Start()
		{
			_startableManager.RegisterForTickUpdates(this);
			// Either of these events rebuilds all the cards and the background.
			_FCMManager.OnFCMEnded += OnFCMEnded;
			_FCMManager.OnFCMStatusChanged += OnFCMStatusChangedHandler;
		}

		public void Build()
		{
			// Captured before any cards are built, so the background tiling depends on whether
			// purchasing was available when Build started, not on any change during the card
			// creation below.
			bool wasPurchasingAvailable = _shopManager.PurchasingAvailable;

			//create cards
			CreateNonIAPCards();
			if (_shopManager.PurchasingAvailable)
			{
				CreateIAPCards();
			}

			Refresh();

			//populate background (currently setup so that it can be called ONLY ONCE)
			if (wasPurchasingAvailable)
			{
				CreateBackground();
			}
		}

		public void Refresh()
		{
			// Remove all cards so that we can add them back in in the correct order (including breaks)
			foreach (ShopCard card in _shopCards)
			{
				// This is so the card doesn't get attached to the old row
				card.transform.SetParent(null, false);
			}

			_stackedRowsLayout.RemoveAll();

			// Oder the cards by section and display order
			OrderCards();

			// populate the card rows with their cards, and even use a break opportunity to separate two packs into different rows
			ShopPackType shopPackTypeForLastCard = ShopPackType.StarterPack;

			foreach (ShopCard card in _shopCards)
			{
				// Work out whether we need to insert a break since breaking the stacked rows seems to create a new row...not delineate the type of pack
				bool shouldBreak = card.PackType != shopPackTypeForLastCard;
				// This is read before Add, so it is the row the previous card went into. It is
				// null when nothing is open, for example on the first card or after a
				// ShopRowForceBreak.
				ShopRow currentRow = (_stackedRowsLayout.CurrentRow as ShopRow);

				// shopPackTypeForLastCard starts as StarterPack, so a leading StarterPack card
				// does not trigger a break, while any other first type does.
				if (shouldBreak)
				{
					// Cater for the fact that the this could have been already broken using a ShopRowForceBreak component, in which case the current row will be null
					if (currentRow != null)
					{
						// Since we are manually forcing a break we want to ensure that this row is marked as a new section (which it wouldn't be since it doesn't naturally follow the previous iteration's pack type)
						currentRow.newSection = true;
					}

					// This doesn't appear to actually break anything, but instead the following call to "Add()" will cause a break to occur
					_stackedRowsLayout.Break();
				}
				else if (currentRow != null)
				{
					currentRow.newSection = false;
				}

				shopPackTypeForLastCard = card.PackType;

				// Now add the card to the row...hell, just add it to the stacked rows since I don't see it referencing the row at all (the row being added via the "RowPrefab" parameter)
				bool startedNewRow = _stackedRowsLayout.Add(card.transform as RectTransform);

				// Get the row again in case the break occurred
				ShopRow row = _stackedRowsLayout.CurrentRow as ShopRow;
				// Throws KeyNotFoundException if a card's pack type has no entry in
				// ShopPackLabelLocalalisationKeys, so every ShopPackType that can reach the shop
				// needs a key here. FCM maps to an empty key.
				string title = ShopPackLabelLocalalisationKeys[shopPackTypeForLastCard];
				row.SetLocalisedTitle(title);

				// We only hide the title if we have added MORE than one card to a row and the new card also started a new row
				if (startedNewRow && _stackedRowsLayout.Count != 1)
				{
					row.IsTitleVisible = false;
				}
				// If we are adding a card to a new section, but the section break didn't naturaly cause a new row to be started, we need to make sure the title is visible
				else if (startedNewRow != shouldBreak)
				{
					row.IsTitleVisible = true;
				}

				// If it's a timed pack we want to insert a reset timer beside its title
				if (card is ShopCardComplex)
				{
					row.IsTitleVisible = true;
					ShopCardComplex timedCard = card as ShopCardComplex;
					if (timedCard.TimedShopPackInstance == null)
					{
						Debug.Log("timedCard.TimedShopPackInstance is null");
					}

					// The expiry is the pack's creation day plus the card's offer duration. Day 3
					// plus a 2-day duration, for example, counts down to day 5.
					DateTime endTime = timedCard.TimedShopPackInstance.DayCreated + card.OfferDuration;
					row.AddTimer(endTime);
				}

				//insert reset timer for server items/customisation 
				if (shopPackTypeForLastCard == ShopPackType.Item || shopPackTypeForLastCard == ShopPackType.Customisation)
				{
					// Steps to the next local midnight by adding one day and then subtracting each
					// time component. For example, 14:37:12.250 on day 3 becomes 00:00:00.000 on
					// day 4.
					DateTime tomorrow = _timeManager.GetLocalisedTime();
					tomorrow = tomorrow.AddDays(1);
					tomorrow = tomorrow.AddHours(-tomorrow.Hour);
					tomorrow = tomorrow.AddMinutes(-tomorrow.Minute);
					tomorrow = tomorrow.AddSeconds(-tomorrow.Second);
					tomorrow = tomorrow.AddMilliseconds(-tomorrow.Millisecond);

					row.AddTimer(tomorrow);
				}
			}

			ScaleRows();
			FitContentWindow();
		}

		public override void ShowMenu()
		{
			_itemSelectionScrollViewManager.HideAllWindows();
			base.ShowMenu();

			// Purchasing is started before Build so that IAP cards can be created when it is ready
			// at this point.
			if (!_shopManager.PurchasingAvailable)
			{
				_shopManager.InitialisePurchasing();
			}

			Build();

			// Reset the scroll position to the top
			_scrollRect.verticalNormalizedPosition = 1f;
			
			if (OnOpening != null)
			{
				OnOpening(this, new EventArgs());
			}

			// Stopping running coroutines keeps an in-progress slide-out from calling
			// base.HideMenu after the screen has been reopened.
			StopAllCoroutines();
			StartCoroutine(AnimateIn());
		}

		public override void HideMenu()
		{
			if (gameObject.activeSelf)
			{
				if (OnClosing != null)
				{
					OnClosing(this, new EventArgs());
				}

				StopAllCoroutines();
				StartCoroutine(AnimateOut());
			}
		}

		///
		/// Private Methods
		/// 
		private void CreateNonIAPCards()
		{
			// Shouldn't be necessary
			DestroyNonIAPCards();

			foreach (ShopItemInstance shopItemInstance in _shopManager.GetNonIAPInstances())
			{
				ShopCard card = _shopCardFactory.Create(shopItemInstance, true);
				_shopCards.Add(card);
			}
		}

		private void DestroyNonIAPCards()
		{
			// We can't iterate over a collection while furing remove our, so we populate a list and iterate over that instead.
			List<ShopCard> cardsToRemove = new List<ShopCard>();

			// Populate the cappable cards
			foreach (ShopCard cardToRemove in _shopCards)
			{
				if (cardToRemove.ShopItemInstance != null)
				{
					cardsToRemove.Add(cardToRemove);
				}
			}

			// Remove the cards
			foreach (ShopCard card in cardsToRemove)
			{
				_shopCards.Remove(card);
				Destroy(card.gameObject);
			}

			// Yes I know I'm "clearing" a collection we're about to destroy, but it's the local reference so garbage collection will know to ignore this collection once it's done
			cardsToRemove.Clear();
		}

		private void DestroyIAPCards()
		{
			// We can't iterate over a collection while furing remove our, so we populate a list and iterate over that instead.
			List<ShopCard> cardsToRemove = new List<ShopCard>();

			// Populate the cappable cards
			foreach (ShopCard cardToRemove in _shopCards)
			{
				if (cardToRemove.ShopPackData != null && cardToRemove.ShopPackData.IsIAP)
				{
					cardsToRemove.Add(cardToRemove);
				}
			}

			// Remove the cards
			foreach (ShopCard card in cardsToRemove)
			{
				_shopCards.Remove(card);
				Destroy(card.gameObject);
			}

			// Yes I know I'm "clearing" a collection we're about to destroy, but it's the local reference so garbage collection will know to ignore this collection once it's done
			cardsToRemove.Clear();
		}

		private void CreateIAPCards()
		{
			DestroyIAPCards();

			IList<string> availablePacks = _shopManager.GetActiveAndAvailableIAPPacks(false);
			foreach (string packID in availablePacks)
			{
				ShopCard card = _shopCardFactory.Create(packID, true);
				_shopCards.Add(card);
			}
		}

		private void OnFCMEnded()
		{
			Build();
		}

		private void OnFCMStatusChangedHandler(FCMState fCMState)
		{
			if (fCMState == FCMState.NonMember)
			{
				Build();
			}
		}

		private void CreateBackground()
		{
			// Index 0 is TilingBackground itself, which is reused and never destroyed. Only the
			// copies made by earlier calls are removed.
			foreach (RectTransform background in _backgroundTiles.Skip(1))
			{
				Destroy(background.gameObject);
			}

			_backgroundTiles = new List<RectTransform>();

			_backgroundTiles.Add(TilingBackground);

			float verticalOffset = TilingBackground.sizeDelta.y;
			float backgroundOffset = verticalOffset;

			// Tiles are stacked downward, one tile height apart, until they cover the content
			// height. With a 400-high tile and 1000-high content, tiles sit at 0, -400 and -800.
			while (backgroundOffset < _scrollRect.content.sizeDelta.y)
			{
				GameObject newBackground = Instantiate(TilingBackground.gameObject, TilingBackground.parent);
				RectTransform newBackgroundTile = newBackground.GetComponent<RectTransform>();
				_backgroundTiles.Add(newBackgroundTile);

				newBackgroundTile.anchoredPosition = new Vector2(newBackgroundTile.anchoredPosition.x, -backgroundOffset);

				backgroundOffset += verticalOffset;
			}
		}

		/// <summary>
		/// Orders card by ShopPackType and then pack display order.
		/// </summary>
		private void OrderCards()
		{
			// OrderBy is stable, so cards with equal section and pack order keep their creation
			// order. Non-IAP cards come before IAP cards.
			_shopCards = _shopCards.OrderBy(GetShopPackTypeDisplayOrderForCard).ThenBy(GetDisplayOrderForCard).ToList();
		}

		/// <summary>
		/// Returns the shop section display order for a ShopCard.
		/// </summary>
		private int GetShopPackTypeDisplayOrderForCard(ShopCard card)
		{
			return GetShopSectionDataForCard(card).DisplayOrder;
		}

		/// <summary>
		/// Returns the pack display order for a ShopCard.
		/// </summary>
		private int GetDisplayOrderForCard(ShopCard card)
		{
			// if we can't find the ID, fallback to the pack data's own order
			int order = GetShopSectionDataForCard(card).GetPackDisplayOrderByID(card.ShopPackID);
			// A negative value means the section has no entry for this pack ID. Cards without
			// ShopPackData keep the negative order and sort first in their section.
			if (order < 0 && card.ShopPackData != null)
			{
				order = card.ShopPackData.Order;
			}

			return order;
		}

		private ShopSectionData GetShopSectionDataForCard(ShopCard card)
		{
			// First throws if ShopSectionDB has no section for the card's pack type, and both sort
			// keys depend on this lookup.
			return _dataManager.ShopSectionDB.Items.First(section => section.ShopPackType == card.PackType);
		}

		private void ScaleRows()
		{
			Canvas canvas = GetComponentInParent<Canvas>();

			RectTransform rowRectTransform = _stackedRowsLayout.transform as RectTransform;
			RectTransform canvasRectTransform = canvas.transform as RectTransform;

			//find out how wide each row is once scaling is taken into account.
			float rowWidth = rowRectTransform.rect.width * rowRectTransform.localScale.x;
			float maxWidth = canvasRectTransform.rect.width * RowMaxWidthFactor;

			// Rows are only ever shrunk, never enlarged. For example, a 1200-wide row on a
			// 1000-wide canvas with factor 0.9 gives a maximum of 900, so the scale becomes 0.75.
			// The new scale multiplies the row's current localScale.
			float factor = rowWidth / maxWidth;
			if (factor > 1)
			{
				_uiScale = maxWidth / rowWidth;
				rowRectTransform.localScale = rowRectTransform.localScale * _uiScale;
			}
		}

		private void FitContentWindow()
		{
			RectTransform rowRectTransform = _stackedRowsLayout.transform as RectTransform;

			// scale the padding and add it
			float rowsHeight = -rowRectTransform.anchoredPosition.y;
			// The padding uses the same scale as the rows so the bottom gap stays in proportion.
			// _uiScale keeps its last value when no shrink was needed.
			float scaledBottomPadding = BottomPadding * _uiScale;
			float newContentHeight = rowsHeight + (rowRectTransform.rect.height * rowRectTransform.localScale.y) + scaledBottomPadding;

			_scrollRect.content.sizeDelta = new Vector2(_scrollRect.content.sizeDelta.x, newContentHeight);
		}

		///
		/// Iterators
		/// 
		private IEnumerator AnimateIn()
		{
			_audioManager.PlaySFX (AudioEvent.SlideInLong);
			// The menu snaps off screen first so the slide always starts from the same place,
			// wherever it was left.
			transform.localPosition = new Vector2(transform.localPosition.x, OffScreenPosition);
			transform.DOLocalMove(new Vector2(transform.localPosition.x, OnScreenPosition), 0.5f).SetEase(Ease.OutCirc);
			yield return new WaitForSeconds (.5f);
		}

		private IEnumerator AnimateOut()
		{
			_audioManager.PlaySFX (AudioEvent.SlideOutLong);

			transform.DOLocalMove(new Vector2(transform.localPosition.x, OffScreenPosition), 0.5f).SetEase(Ease.InCirc);
			yield return new WaitForSeconds(.5f);
			// The base hide runs only after the 0.5 second slide, which matches the tween
			// duration, so the menu stays visible while it moves out.
			base.HideMenu();
		}

		#region IGameTickable implementation

		public void Tick()
		{
			// This runs every game tick. The reset countdown text is only rewritten while the menu
			// is active and its object is enabled.
			if (!IsActive)
				return;

			bool shouldUpdateResetTimer = false;
			if (gameObject.activeSelf)
				shouldUpdateResetTimer = true;

			if (shouldUpdateResetTimer)
			{
				DateTime tomorrow = _timeManager.GetLocalisedTime();
				tomorrow = tomorrow.AddDays(1);
				tomorrow = tomorrow.AddHours(-tomorrow.Hour);
				tomorrow = tomorrow.AddMinutes(-tomorrow.Minute);
				tomorrow = tomorrow.AddSeconds(-tomorrow.Second);
				tomorrow = tomorrow.AddMilliseconds(-tomorrow.Millisecond);

				// The current time is read a second time here, so the difference is taken against
				// a slightly later moment than the one used to find midnight.
				TimeSpan difference = tomorrow - _timeManager.GetLocalisedTime();
				string friendlyTime = TimeManager.GetFriendlyTimeString(difference, true);

				_resetText.text = string.Format("{0}", friendlyTime);
			}
		}

		#endregion
		#region Public API 

		public void ScrollToSection(ShopPackType shopPackType)
		{
			// Delivery leaves the scroll position unchanged. Every other type not listed below
			// scrolls to 0, which is the bottom of a ScrollRect, while 1 is the top.
			if (shopPackType == ShopPackType.Delivery)
			{
				return;
			}

			float verticalNormalizedPosition = 0;
			switch (shopPackType)
			{
				case ShopPackType.Fish:
					verticalNormalizedPosition = 0.00f;
					break;

				case ShopPackType.Tokens:
					verticalNormalizedPosition = 0.00f;
					break;

				case ShopPackType.KittyKash:
					// This is a fixed fraction of the scroll range, so it depends on the current
					// content height and section order.
					verticalNormalizedPosition = 0.18f;
					break;
			}

			_scrollRect.verticalNormalizedPosition = verticalNormalizedPosition;
		}

		#endregion
	}
}
