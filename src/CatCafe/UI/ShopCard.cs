/*
 * Shows one shop pack as a card with a title, image, price, quantity, optional discount badge and
 * a normal, special or wide background, and can animate that card out to a larger layout and back.
 * The nested Factory fills a card either from a ShopItemInstance or from a pack ID, and hands
 * TieredIAP and Timed packs to the ShopCardComplex factory. Pack data is read from _shopPackData
 * when it is set and otherwise from the instance, and Refresh picks the instance path or the ID
 * lookup path from the same state. Clear, Refresh and the tweens use the child references that
 * Awake looks up, so Awake has to have run before them. Inflate saves the resting layout into the
 * normal* fields, and Deflate tweens back to those saved values.
 */
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Localization;
using CatCafe.Managers;
using CatCafe.UI.UIButton;
using DG.Tweening;
using Runaway.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI
{
	/// <summary>
	/// Unity component for a shop card that appears on the shop window. This provides a card with an image, 
	/// cost and some simple information.
	/// <para>
	/// Note that the card is visually comprised of two rounded rectangles, a "normal" and a "special" version.
	/// The "special" card should be used where there is some urgency or additional merit to the shop pack. This
	/// will probably be Max Energy packs, first time offers etc.
	/// </para>
	/// </summary>
	public class ShopCard : MonoBehaviour
	{
		/// <summary>
		/// Localisation key shown in place of a number when a non-IAP pack costs zero or less.
		/// </summary>
		private const string SHOP_PRICE_FREE = "SHOP_PRICE_FREE";

		/// <summary>
		/// Produces cards that are already filled and measured. A pack ID whose type needs the
		/// extra contents and timer layout is routed to ShopCardComplex, which is still a ShopCard,
		/// so callers get one return type.
		/// </summary>
		public class Factory : Factory<ShopCard>
		{
			ShopCardComplex.Factory _shopCardComplexFactory;
			DataManager             _dataManager;
			TimeManager             _timeManager;

			[Inject]
			void Initialize(ShopCardComplex.Factory shopCardComplexFactory,
							DataManager             dataManager,
							TimeManager             timeManager)
			{
				_shopCardComplexFactory = shopCardComplexFactory;
				_dataManager            = dataManager;
				_timeManager            = timeManager;
			}

			/// <summary>
			/// Clear runs before the instance is assigned so that Refresh starts from blank text,
			/// sprites and the normal background. Only this overload handles Delivery packs: it
			/// swaps to the wide background and sets a fixed 320 width on the root and 320x240 on
			/// the card.
			/// </summary>
			public ShopCard Create(ShopItemInstance instance, bool hangerVisible = true)
			{
				ShopCard card = base.Create();
				card.Clear();
				card.ShopItemInstance = instance;
				card.Refresh();
				
				if (instance.ShopPackData.PackType == ShopPackType.Delivery)
				{
					card._wideBackground.gameObject.SetActive(true);
					card._normalBackground.gameObject.SetActive(false);

					card.transform.sizeDelta = new Vector2(320f, 0f);
					card._cardTransform.sizeDelta = new Vector2(320f, 240f);
				}

				// Measured after any Delivery resize, so a Delivery card reports the 320 wide
				// size. The bounds include the card's children, so this can differ from sizeDelta.
				card.LayoutWidth = RectTransformUtility.CalculateRelativeRectTransformBounds(card._cardTransform).size.x;

				// Done last because it disables tapping and re-anchors the card after layout has
				// been measured.
				if (!hangerVisible)
				{
					card.HideHangerAndReposition();
				}
				
				return card;
			}

			/// <summary>
			/// Fills _shopPackID and _shopPackData directly, so Refresh takes the ID lookup path
			/// and never the instance path.
			/// </summary>
			public ShopCard Create(string shopPackID, bool hangerVisible = true)
			{
				ShopPackData data = _dataManager.ShopPackDB.GetByID(shopPackID);

				// These two types return a ShopCardComplex, which also spawns an entry per pack
				// content item.
				if (data.PackType == ShopPackType.TieredIAP || data.PackType == ShopPackType.Timed)
				{
					return _shopCardComplexFactory.Create(data, hangerVisible);
				}

				//Create the card and initialise.
				ShopCard card = base.Create();
				card.Clear();
				card._shopPackID = shopPackID;
				card._shopPackData = data;
				card.Refresh();

				card.LayoutWidth = RectTransformUtility.CalculateRelativeRectTransformBounds(card._cardTransform).size.x;

				if (!hangerVisible)
				{
					card.HideHangerAndReposition();
				}

				return card;
			}
		}

		[Tooltip("The scale that this card inflates to when tapped upon")]
		public float HalfScale = 1.5f;
		[Tooltip("The card portion of this object")]
		public GameObject Card;
		[Tooltip("The hanger portion of this object. The hanger is hidden while the card is filling half the screen")]
		public GameObject Hanger;
		[Tooltip("The amount of time it takes for this card to inflate / deflate")]
		public float TweenTime;
		[Header("Audio")]
		public AudioEvent InflateSFX;
		public AudioEvent DeflateSFX;
		[Tooltip("The time it takes for the main image on the card to fade in / out")]
		public float CardImageFadeTime = 1f;
		/// <summary>
		/// Set by the factories from the card's measured bounds.
		/// </summary>
		public float LayoutWidth;
		public Image ItemImage => _image;
		public Sprite PackSprite => _image.sprite;
		public RectTransform ImageAndQuantityTransform => _imageAndQuantity;
		public Vector3 ImagePosition => _image.transform.position;
		/// <summary>
		/// The setter looks the pack up again and stores it through the ShopPackData setter, which
		/// writes _shopPackID a second time from the pack's own ID.
		/// </summary>
		public string ShopPackID
		{
			get
			{
				return _shopPackID;
			}
			set
			{
				_shopPackID = value;
				ShopPackData = _dataManager.ShopPackDB.GetByID(value);
			}
		}

		/// <summary>
		/// Enables or disables the buttons on the normal and special backgrounds together. The wide
		/// background has no button in _tappableRegions.
		/// </summary>
		public bool Tappable
		{
			get
			{
				return _tappable;
			}
			set
			{
				_tappable = value;
				_tappableRegions.ForEach(x => x.enabled = _tappable);
			}
		}

		public ShopItemInstance ShopItemInstance
		{
			get
			{
				return _shopItemInstance;
			}

			set
			{
				_shopItemInstance = value;
			}
		}

		/// <summary>
		/// Explicit pack data takes priority over the instance. The fallback dereferences
		/// _shopItemInstance, so one of the two must be set.
		/// </summary>
		public ShopPackData ShopPackData
		{
			get
			{
				if (_shopPackData != null)
				{
					return _shopPackData;
				}

				return _shopItemInstance.ShopPackData;
			}
			// Reads value.ID, so a null pack cannot be assigned here.
			set
			{
				_shopPackData = value;
				_shopPackID   = value.ID;
			}
		}

		/// <summary>
		/// Uses the same fallback order as ShopPackData.
		/// </summary>
		public ShopPackType PackType
		{
			get
			{
				if (_shopPackData != null)
				{
					return _shopPackData.PackType;
				}
				else
				{
					return _shopItemInstance.ShopPackData.PackType;
				}
			}
		}

		public TimeSpan OfferDuration
		{
			get
			{
				if (_shopPackData != null)
				{
					return _shopPackData.OfferDuration;
				}
				else
				{
					return _shopItemInstance.ShopPackData.OfferDuration;
				}
			}
		}

		public string ImagePath
		{
			get
			{
				if (_shopPackData != null)
				{
					return _shopPackData.ImagePath;
				}
				else
				{
					return _shopItemInstance.ShopPackData.ImagePath;
				}
			}
		}

		public Sprite PackContentSprite
		{
			get
			{
				return _image.sprite;
			}
		}

		/// <summary>
		/// Graphics that fade out during Inflate and back in during Deflate. Awake seeds the list,
		/// subclasses append through AddGraphicsToFade, and null entries are filtered out when the
		/// fades are built.
		/// </summary>
		protected List<Graphic> _graphicsToFadeOut = new List<Graphic>();

		Text _title;
		Image              _image;
		RectTransform      _imageAndQuantity;
		protected Text _price;
		LocalizedText      _localizedPrice;
		Image              _priceCurrencyImage;
		Text _quantity;
		List<CustomButton> _tappableRegions;
		Image _normalBackground;
		Image _wideBackground;
		Image _specialBackground;
		ManualContentFitter _priceStringContentFitter;
		ManualContentFitter _priceTextContentFitter;
		
		protected ShopItemInstance    _shopItemInstance;
		protected ShopPackData        _shopPackData;
		LocalizedText  _localizedTitleText;
		protected string _shopPackID;

		Transform _discountBadge;
		Image _discountBacking;
		Text _discountText;

		protected DataManager       _dataManager;
		ResourceManager   _resourceManager;
		protected ShopManager _shopManager;
		ShopCardInformationUI _shopCardInformationUI;
		AudioManager      _audioManager;
		ItemManager       _itemManager;
		FCMManager        _fcmManager;

		/// <summary>
		/// Hides the inherited Component.transform with a RectTransform. It is only filled in
		/// Awake.
		/// </summary>
		protected RectTransform transform;
		/// <summary>
		/// Each handle is non-null while its coroutine runs. Inflate and Deflate both check the
		/// pair, so a second request made during either animation is dropped rather than queued.
		/// </summary>
		Coroutine _inflating;
		Coroutine _deflating;

		/// <summary>
		/// Resting layout captured at the start of DoInflate. Deflate relies on an earlier Inflate
		/// having filled these fields.
		/// </summary>
		Vector3 normalPosition;
		Vector3 normalScale;
		Vector2 normalSizeDelta;
		Vector2 normalImageAnchoredPosition;
		Vector2 normalImageSizeDelta;

		bool _tappable;
		
		/// <summary>
		/// Zenject method injection of the managers the card uses to read data, load sprites, price
		/// packs, play audio and check FCM status.
		/// </summary>
		[Inject]
		void Initialize(DataManager  dataManager,
						ResourceManager  resourceManager,
						ShopManager shopManager,
						ShopCardInformationUI shopCardInformationUI,
						AudioManager     audioManager,
						ItemManager      itemManager,
						FCMManager       fcmManager)
		{
			_dataManager          = dataManager;
			_resourceManager      = resourceManager;
			_shopManager          = shopManager;
			_shopCardInformationUI = shopCardInformationUI;
			_audioManager         = audioManager;
			_itemManager          = itemManager;
			_fcmManager = fcmManager;
		}

		protected RectTransform _cardTransform;

		/// <summary>
		/// Resolves child components by name. DiscountBadge is the only lookup followed by a null
		/// check, so layouts without a badge still work, and its children are only searched when it
		/// exists.
		/// </summary>
		protected virtual void Awake()
		{
			transform       = GetComponent<RectTransform>();
			_title          = transform.SearchForNamedChild<Text>("Title");
			_localizedTitleText = _title.GetComponent<LocalizedText>();
			_image          = transform.SearchForNamedChild<Image>("Image");
			_imageAndQuantity       = transform.SearchForNamedChild<RectTransform>("ImageAndQuantity");
			_price          = transform.SearchForNamedChild<Text>("PriceText");
			_localizedPrice         = _price.GetComponent<LocalizedText>();
			_priceCurrencyImage     = transform.SearchForNamedChild<Image>("PriceCurrencyImage");
			_quantity       = transform.SearchForNamedChild<Text>("QuantityText");
			_normalBackground       = transform.SearchForNamedChild<Image>("NormalBackground");
			_wideBackground         = transform.SearchForNamedChild<Image>("WideBackground");
			_specialBackground      = transform.SearchForNamedChild<Image>("SpecialBackground");
			_priceStringContentFitter    = transform.SearchForNamedChild<ManualContentFitter>("Price");
			_priceTextContentFitter = transform.SearchForNamedChild<ManualContentFitter>("PriceText");
			_discountBadge          = transform.SearchForNamedChild<Transform>("DiscountBadge", false);

			if (_discountBadge != null)
			{
                _discountBacking        = _discountBadge.SearchForNamedChild<Image>("DiscountBacking", false);
                _discountText           = _discountBadge.SearchForNamedChild<Text>("FCMLabel", false);
            }

			// Only the normal and special backgrounds can receive taps. Tappable toggles exactly
			// this list.
			_tappableRegions = new List<CustomButton>()
			{
				_normalBackground.GetComponent<CustomButton>(),
				_specialBackground.GetComponent<CustomButton>()
			};

			_cardTransform = Card.transform as RectTransform;

			// Backgrounds are faded separately in the tween code, so only the text and currency
			// icon are registered here.
			AddGraphicsToFade(_title, _priceCurrencyImage, _price, _quantity);
		}

		protected void AddGraphicsToFade(params Graphic[] graphics)
		{
			_graphicsToFadeOut.AddRange(graphics);
		}

		/// <summary>
		/// Centres the anchors at (0.5, 0.5) and zeroes the card offset so it sits in the middle of
		/// its parent. It also turns tapping off.
		/// </summary>
		public void HideHangerAndReposition()
		{
			Hanger.gameObject.SetActive(false);
			Tappable = false;
			transform.anchorMin = new Vector2(0.5f, 0.5f);
			transform.anchorMax = new Vector2(0.5f, 0.5f);
			_cardTransform.anchoredPosition   = Vector2.zero;
		}

		/// <summary>
		/// Refreshes on show so that the price and FCM badge reflect the current state rather than
		/// the state at creation.
		/// </summary>
		public void ShowCard()
		{
			Card.SetActive(true);
			Refresh();
		}

		public void HideCard()
		{
			Card.SetActive(false);
		}

		/// <summary>
		/// On completion the whole GameObject ends up inactive before onCompleteCallback runs,
		/// which happens TweenTime seconds later.
		/// </summary>
		public void Inflate(Vector2 endPosition, Vector2 endSizeDelta, Vector3 endScale, Vector2 imageAnchoredPosition, Vector2 imageSizeDelta, Action onCompleteCallback = null)
		{
			if (_inflating == null && _deflating == null)
			{
				_inflating = StartCoroutine(DoInflate(endPosition, endSizeDelta, endScale, imageAnchoredPosition, imageSizeDelta, onCompleteCallback));
			}
		}

		/// <summary>
		/// Reactivates first because Inflate ends by deactivating the object, and Unity cannot
		/// start a coroutine on an inactive GameObject.
		/// </summary>
		public void Deflate(Action onCompleteCallback = null)
		{
			if (_deflating == null && _inflating == null)
			{
				gameObject.SetActive(true);
				_deflating = StartCoroutine(DoDeflate(onCompleteCallback));
			}
		}

		public void OnTap()
		{
			_shopCardInformationUI.Show(this);
		}

		/// <summary>
		/// Refreshes the card based from our pack data.
		/// </summary>
		public virtual void Refresh()
		{
			_title.color = ColourReference.GetColour(ColourEnum.BrownColourText);
			_price.color = ColourReference.GetColour(ColourEnum.BrownColourText);

			if (_shopItemInstance != null && _shopItemInstance.IsConstructedData)
			{
				RefreshFromInstance();
			}
			else
			{
				// Looks the pack up by ShopPackID rather than using _shopPackData, so the card
				// shows the database entry for that ID.
				ShopPackData data = _dataManager.ShopPackDB.GetByID(ShopPackID);
				_localizedTitleText.SetKeyAndUpdate(data.Title);

				SetItemImage(data);
				SetBackground(data.HighlightCard);

				SetPrice(data);
				SetQuantity(data.ContentList);
				if (_fcmManager.IsPlayerFCM() && data.DiscountPrice > 0.1)
				{
					SetFCMBadgeVisible(true);
				}
				else
				{
					SetFCMBadgeVisible(false);
				}
			}
		}

		/// <summary>
		/// Unlike the ID path, the special background here depends on Tier &gt;= 0 rather than
		/// HighlightCard. Price and SKU come from the instance's own GetPrice and GetSku.
		/// </summary>
		protected void RefreshFromInstance()
		{
			_localizedTitleText.SetKeyAndUpdate(_shopItemInstance.ShopPackData.Title);
			SetItemImage(_shopItemInstance);
			SetBackground(_shopItemInstance.ShopPackData.Tier >= 0);

			SetPrice(_shopItemInstance);
			SetQuantity(_shopItemInstance.ShopPackData.ContentList);

			if (_fcmManager.IsPlayerFCM() && _shopItemInstance.ShopPackData.DiscountPrice > 0.1)
			{
				SetFCMBadgeVisible(true);
			}
			else
			{
				SetFCMBadgeVisible(false);
			}
		}

		/// <summary>
		/// Resets visible content and selects the normal background, then refits the price layout
		/// so the empty text collapses. The wide background and the discount badge are left as they
		/// are.
		/// </summary>
		public void Clear()
		{
			_title.text            = string.Empty;
			_image.sprite          = null;
			_quantity.text         = string.Empty;
			SetBackground(false);

			_price.text            = string.Empty;
			_priceCurrencyImage.sprite = null;

			_priceTextContentFitter.FitSelfWidth();
			_priceStringContentFitter.FitChildrenHorizontal();
		}
		
		/// <summary>
		/// No-op on cards whose layout has no DiscountBadge.
		/// </summary>
		void SetFCMBadgeVisible(bool visible)
		{
			if (_discountBadge != null)
			{
				_discountBadge.gameObject.SetActive(visible);
			}
		}

		/// <summary>
		/// A non-empty ImagePath is loaded synchronously from Resources. Otherwise the resource
		/// manager chooses and assigns the sprite for the pack.
		/// </summary>
		void SetItemImage(ShopPackData shopPack)
		{
			if (!string.IsNullOrEmpty(shopPack.ImagePath))
			{
				_image.sprite = Resources.Load<Sprite>(shopPack.ImagePath);
			}
			else
			{
				_resourceManager.GetSpriteForShopPackDataIntoImage(shopPack, _image);
			}
		}

		void SetItemImage(ShopItemInstance shopPack)
		{
			SetItemImage(shopPack.ShopPackData);
		}

		/// <summary>
		/// Exactly one of the normal and special backgrounds ends up active. The wide background is
		/// controlled only by the Delivery branch in the factory.
		/// </summary>
		void SetBackground(bool isSpecial)
		{
			// Set our backgrounds based on whether the card is special.
			_normalBackground.gameObject.SetActive(!isSpecial);
			_specialBackground.gameObject.SetActive(isSpecial);
		}

		/// <summary>
		/// First() runs before the count check, so an empty ContentList throws. A single item with
		/// quantity 1500 shows "1,500" under a comma-grouping culture, while a single item with
		/// quantity 1, or two or more items, shows nothing.
		/// </summary>
		void SetQuantity(IEnumerable<ItemInfoInstance> packContents)
		{
			// We currently only support displaying the quantity if there is one item in the pack.
			ItemInfoInstance firstItem = packContents.First();
			
			if (packContents.Count() == 1 && firstItem.Quantity > 1)
			{
				_quantity.text = firstItem.Quantity.ToString("n0");
			}
			else
			{
				_quantity.text = string.Empty;
			}
		}

		/// <summary>
		/// Set the price of this card based on the pack's price.
		/// </summary>
		void SetPrice(ShopPackData shopPack)
		{
			bool isFCM = _fcmManager.IsPlayerFCM() && shopPack.DiscountPrice > 0;
			float cost = shopPack.GetPrice(isFCM);
			string shopPackSku = shopPack.GetSku(isFCM);
			
			if (shopPack.IsIAP)
			{
				string priceString = _shopManager.GetLocalisedPriceStringForSKU(shopPackSku);
				_price.text             = priceString;
			}
			else if (cost <= 0f)
			{
				// IAP products don't have a price set. Similarly, free packs will have a 0 price set.
				_localizedPrice.SetKeyAndUpdate(SHOP_PRICE_FREE);
			}
			else
			{
				_price.text = cost.ToString("n0");
				// Get a sprite for our currency.
				_resourceManager.GetCurrencySpriteIntoImage(shopPack.PriceCurrency, _priceCurrencyImage);
			}

			// The currency icon appears only in the numeric branch. The other branches leave the
			// sprite alone and just hide it.
			bool hasValidPrice             = !shopPack.IsIAP && cost > 0f;
			_priceCurrencyImage.gameObject.SetActive(hasValidPrice);

			// The text fits its own width first so that the parent then arranges its children
			// using the updated width.
			_priceTextContentFitter.FitSelfWidth();
			_priceStringContentFitter.FitChildrenHorizontal();
		}

		/// <summary>
		/// Set the price of this card based on the pack's price.
		/// </summary>
		void SetPrice(ShopItemInstance shopPack)
		{
			bool isFCM = _fcmManager.IsPlayerFCM() && shopPack.ShopPackData.DiscountPrice > 0;
			float cost = shopPack.GetPrice(isFCM);
			string shopPackSku = shopPack.GetSku(isFCM);

			if (shopPack.ShopPackData.IsIAP)
			{
				string priceString = _shopManager.GetLocalisedPriceStringForSKU(shopPackSku);
				_price.text = priceString;
			}
			else if (cost <= 0f)
			{
				// IAP products don't have a price set. Similarly, free packs will have a 0 price set.
				_localizedPrice.SetKeyAndUpdate(SHOP_PRICE_FREE);
			}
			else
			{
				_price.text = cost.ToString("n0");
				// Get a sprite for our currency.
				_resourceManager.GetCurrencySpriteIntoImage(shopPack.ShopPackData.PriceCurrency, _priceCurrencyImage);
			}

			bool hasValidPrice = !shopPack.ShopPackData.IsIAP && cost > 0f;
			_priceCurrencyImage.gameObject.SetActive(hasValidPrice);

			_priceTextContentFitter.FitSelfWidth();
			_priceStringContentFitter.FitChildrenHorizontal();
		}

		/// <summary>
		/// X eases InCubic while Y eases OutSine, so the card travels along a curve rather than a
		/// straight line. With TweenTime 0.4, the detail graphics are faded out by 0.2 and the move
		/// ends at 0.4, after which the object is deactivated.
		/// </summary>
		IEnumerator DoInflate(Vector2 endPosition, Vector2 endSizeDelta, Vector3 endScale, Vector2 imageAnchoredPosition, Vector2 imageSizeDelta, Action onCompleteCallback = null)
        {
			_audioManager.PlaySFX(InflateSFX);

			Tappable = false;

			float halfAnimationTime = TweenTime * 0.5f;

			// Stash us in our de-inflated position.
			normalPosition            = transform.position;
			normalScale               = transform.localScale;
			normalSizeDelta           = _cardTransform.sizeDelta;
			normalImageAnchoredPosition    = _imageAndQuantity.anchoredPosition;
			normalImageSizeDelta           = _imageAndQuantity.sizeDelta;
			
			/*
				* Tween our stuff and hide our normal & special backgrounds as we go
				*/
			Sequence sequence = DOTween.Sequence();
			sequence.Append(transform.DOMoveX(endPosition.x, TweenTime).SetEase(Ease.InCubic));
			sequence.Join(transform.DOMoveY(endPosition.y, TweenTime).SetEase(Ease.OutSine));
			sequence.Join(_imageAndQuantity.DOAnchorPos(imageAnchoredPosition, TweenTime));
			sequence.Join(_imageAndQuantity.DOSizeDelta(imageSizeDelta, TweenTime));
			sequence.Join(_cardTransform.DOSizeDelta(endSizeDelta, TweenTime));
			sequence.Join(transform.DOScale(endScale, TweenTime).SetEase(Ease.InCubic));

			sequence.Join(_normalBackground.DOFade(0, TweenTime).SetEase(Ease.InExpo));
			sequence.Join(_specialBackground.DOFade(0, TweenTime).SetEase(Ease.InExpo));

			// The wide background field is null-checked before it is faded here.
			if (_wideBackground != null)
			{
				sequence.Join(_wideBackground.DOFade(0, TweenTime).SetEase(Ease.InExpo));
			}

			// The badge is not part of the fade list, so it is hidden at once.
			SetFCMBadgeVisible(false);

			// Fade the other pieces of the card out.
			Sequence fadeIn = DOTween.Sequence();

			foreach (Graphic graphic in _graphicsToFadeOut.Where(i => i != null))
			{
				fadeIn.Join(graphic.DOFade(0, halfAnimationTime));
			}

			// Waits on a timer rather than on the sequence, so the callback and the flag reset
			// happen after TweenTime even if the tween timing differs.
			yield return new WaitForSeconds(TweenTime);
			
			gameObject.SetActive(false);
			if (onCompleteCallback != null) onCompleteCallback();
			_inflating = null;
        }

		/// <summary>
		/// The eases are swapped relative to DoInflate (OutCubic on X, InSine on Y) so the card
		/// retraces a similar curve back to the saved position.
		/// </summary>
		IEnumerator DoDeflate(Action onCompleteCallback = null)
		{
			_audioManager.PlaySFX(DeflateSFX);
			
			float halfAnimationTime = TweenTime * 0.5f;

			Sequence sequence = DOTween.Sequence();
			sequence.Append(transform.DOMoveX(normalPosition.x, TweenTime).SetEase(Ease.OutCubic));
			sequence.Join(transform.DOMoveY(normalPosition.y, TweenTime).SetEase(Ease.InSine));
			sequence.Join(transform.DOScale(normalScale, TweenTime).SetEase(Ease.OutCubic));
			sequence.Join(_cardTransform.DOSizeDelta(normalSizeDelta, TweenTime));
			sequence.Join(_imageAndQuantity.DOSizeDelta(normalImageSizeDelta, TweenTime));
			sequence.Join(_imageAndQuantity.DOAnchorPos(normalImageAnchoredPosition, TweenTime));

			/*
			 * Fade the backings back in.
			 */
			sequence.Join(_normalBackground.DOFade(1, TweenTime).SetEase(Ease.OutExpo));
			sequence.Join(_specialBackground.DOFade(1, TweenTime).SetEase(Ease.OutExpo));

			if (_wideBackground != null)
			{
				sequence.Join(_wideBackground.DOFade(1, TweenTime).SetEase(Ease.OutExpo));
			}

			// The details wait for half the animation and then fade in over the second half. With
			// TweenTime 0.4 they start at 0.2 and are fully visible at 0.4.
			yield return new WaitForSeconds(halfAnimationTime);

			Sequence fadeIn = DOTween.Sequence();

			foreach (Graphic graphic in _graphicsToFadeOut.Where(i => i != null))
			{
				fadeIn.Join(graphic.DOFade(1, halfAnimationTime));
			}

			yield return new WaitForSeconds(halfAnimationTime);

			// The badge returns only after the animation, and only for an FCM player when the pack
			// has a positive DiscountPrice.
			if (_fcmManager.IsPlayerFCM() && ShopPackData != null && ShopPackData.DiscountPrice > 0)
			{
				SetFCMBadgeVisible(true);
			}
			else
			{
				SetFCMBadgeVisible(false);
			}

			// Tapping is turned back on here even if the hanger had been hidden earlier.
			Tappable = true;
			if (onCompleteCallback != null) onCompleteCallback();
			_deflating = null;
		}
	}
}
