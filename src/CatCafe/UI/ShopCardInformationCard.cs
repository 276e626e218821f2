/*
 * Shows the details of one shop pack in a card and lets the player buy it. The pack comes either
 * from `_shopPackID` through the data base or from a `ShopItemInstance`, and `Refresh` fills in
 * the title, description, price, quantity, owned count and buy button from it. A buy tap goes
 * through `UpdatePrompts`, which can show a confirmation or a can't-afford prompt before
 * `SendPurchaseRequest` sends the purchase. `Show` and `Hide` run DOTween sequences inside
 * coroutines, growing the card out of the tapped shop card and shrinking it back into the static
 * card. `Awake` uses injected managers, so injection must have run by then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;

using Runaway.Extensions;

using UnityEngine;
using UnityEngine.UI;

using Zenject;

using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Instances;
using CatCafe.Localization;
using CatCafe.Managers;
using CatCafe.UI.Delivery;
using CatCafe.UI.Effects;
using CatCafe.UI.UIButton;

namespace CatCafe.UI
{
    /// <summary>
    /// Finds its children by the names searched in `Awake`, so the prefab must contain objects with
    /// those names. The card stays an active `GameObject` only between `Show` or `Hide` and the end
    /// of the animate-out.
    /// </summary>
    public class ShopCardInformationCard : MonoBehaviour
    {
        private const float DELIVERY_CONTENTS_EVENT_AND_SC_TEXT_WIDTH = 250f;

        /// <summary>
        /// Localization key for the floating confirmation text that `ShowConfirmationPrompt`
        /// spawns.
        /// </summary>
        private const string TOOLTIP_TAP_CONFIRM = "TOOLTIP_TAP_CONFIRM";
        private const string TOOLTIP_CANNOT_AFFORD = "TOOLTIP_CANNOT_AFFORD";
        /// <summary>
        /// Key put into the localized price text when a pack priced in an in-game currency has a
        /// `Price` of zero or less.
        /// </summary>
        private const string SHOP_PRICE_FREE = "SHOP_PRICE_FREE";

        #region Fields & Properties

        /// <summary>
        /// The animate-out uses the same duration, and its text fades use half of it: 0.33 gives
        /// 0.165 seconds.
        /// </summary>
        [Tooltip("The time it takes for this information card to animate in / out when shown / hidden")]
        public float AnimateInTime = .33f;

        [Tooltip("The y position that this card will animate FROM when opened")]
        public float OffScreenPosition = -1000f;

        /// <summary>
        /// Length of the alpha tween in `DoFadeItemImage`. The coroutine also waits this long after
        /// the delay.
        /// </summary>
        public float ItemImageFadeTime = .25f;

        /// <summary>
        /// Set by both public setters and by `RefreshFromData`. `IsPurchaseAvailable`,
        /// `UpdatePrompts` and `MaybeShowOwnedString` read it to decide the pack type and price.
        /// </summary>
        private ShopPackData _shopPackData;

        private Text _title;
        private LocalizedText _localizedTitle;

        private Text _description;
        private LocalizedText _localizedDescription;

        private Image _image;
        private RectTransform _imageAndQuantity;

        private Text _price;
        private LocalizedText _localizedPrice;
        private Image _currency;

        private Text _quantity;

        private Image _background;

        private GameObject _currentPossession;
        private Text _currentPossessionText;
        private Image _currenPossessionQuantityBackground;
        private Text _currentPossessionQuantityText;
        private ManualContentFitter _currentPossessionContentFitter;

        private Button _buyButton;
        private Image _buyButtonImage;
        private Text _buyButtonText;

        private Image _currencyImage;
        private Text _priceText;

        private RectTransform _floatyTextSpawn;

        /// <summary>
        /// Used by the data path of `Refresh`, `RefreshQuantityOwned` and `SendPurchaseRequest`
        /// whenever no constructed instance takes priority.
        /// </summary>
        private string _shopPackID;
        /// <summary>
        /// When this is non-null, the instance's data wins over `_shopPackID` for the title, price,
        /// owned count and purchase.
        /// </summary>
        private ShopItemInstance _shopPackInstance;

        /// <summary>
        /// While this prompt exists, a confirmation has already been shown, so the next buy tap
        /// goes ahead with the purchase.
        /// </summary>
        private FloatyTextBehaviour confirmationPrompt;
        private FloatyTextBehaviour cantAffordPrompt;

        /// <summary>
        /// Hides `Component.transform` with a `RectTransform` field that is assigned in `Awake`.
        /// Code in this class that uses `transform` before `Awake` gets null.
        /// </summary>
        private new RectTransform transform;
        private RectTransform _sizeAndScaleTransform;
        private RectTransform _itemImageMiddle;
        private ParticleSystem _popParticleSystem;
        private CustomButton _closeButton;

        /// <summary>
        /// The five origin fields hold the card's resting layout. `MatchActiveCard` captures them,
        /// `DoAnimateIn` tweens toward them and `MatchOrigin` restores them.
        /// </summary>
        private Vector3 _originPosition;
        private Vector2 _originSizeDelta;
        private Vector3 _originScale;
        private Vector2 _imageOriginAnchoredPosition;
        private Vector2 _imageOriginSizeDelta;

        private DataManager _dataManager;
        private ResourceManager _resourceManager;
        private InventoryManager _inventoryManager;
        private ShopManager _shopManager;
        private ShopCardInformationUI _shopCardInformationUI;
        private FloatyTextBehaviour.Factory _floatyTextFactory;
        private AudioManager _audioManager;
        private ModalDialogueManager _modalDialogueManager;
        private ItemManager _itemManager;
        private FCMManager _fcmManager;
        /// <summary>
        /// Non-null only while an animate-out sequence is running. `Show` checks it to tell whether
        /// a hide was interrupted.
        /// </summary>
        private Sequence _animateOutSequence;
        private DeliveryContentsInfo.Factory _deliveryContentsInfoFactory;
        /// <summary>
        /// The delivery contents widget currently shown. It is destroyed on every refresh and
        /// rebuilt only for Delivery packs.
        /// </summary>
        private DeliveryContentsInfo _deliveryContentsInfo;

        /// <summary>
        /// A null value is ignored, so the previous ID stays. Otherwise the data is looked up and
        /// the card refreshes. If a constructed instance is still set, `Refresh` shows the instance
        /// rather than this ID.
        /// </summary>
        public string ShopPackID
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                _shopPackID = value;
                _shopPackData = _dataManager.ShopPackDB.GetByID(_shopPackID);
                Refresh();
            }
        }

        /// <summary>
        /// Assigning null clears the instance without refreshing, so later refreshes fall back to
        /// `_shopPackID`. A non-null value casts `Data` with `as`, which gives a null
        /// `_shopPackData` if `Data` is not a `ShopPackData`.
        /// </summary>
        public ShopItemInstance ShopPackInstance
        {
            set
            {
                if (value == null)
                {
                    _shopPackInstance = value;
                    return;
                }
                _shopPackInstance = value;
                _shopPackData = _shopPackInstance.Data as ShopPackData;
                Refresh();
            }
        }

        /// <summary>
        /// These getters read the live transforms, so during an animation they return the
        /// in-between values, not the stored origin.
        /// </summary>
        public Vector2 SizeDelta
        {
            get
            {
                return _sizeAndScaleTransform.sizeDelta;
            }
        }

        public Vector3 Scale
        {
            get
            {
                return _sizeAndScaleTransform.localScale;
            }
        }

        public Vector2 ImageAnchoredPosition
        {
            get
            {
                return _imageAndQuantity.anchoredPosition;
            }
        }

        public Vector2 ImageSizeDelta
        {
            get
            {
                return _imageAndQuantity.sizeDelta;
            }
        }

        public RectTransform ImageMiddle
        {
            get
            {
                return _itemImageMiddle;
            }
        }


        #endregion

        /// <summary>
        /// Zenject calls this `[Inject]` method to hand over the dependencies. It only stores them;
        /// all wiring happens in `Awake`.
        /// </summary>
        [Inject]
        private void Initialize(DataManager dataManager, ResourceManager resourceManager, 
            InventoryManager inventoryManager, ShopManager shopManager, ShopCardInformationUI shopCardInformationUI,
            FloatyTextBehaviour.Factory floatyTextFactory, AudioManager audioManager,
            DeliveryContentsInfo.Factory deliveryContentsInfoFactory, ModalDialogueManager modalDialogueManager, ItemManager itemManager, FCMManager fcmManager)
        {
            _dataManager = dataManager;
            _resourceManager = resourceManager;
            _inventoryManager = inventoryManager;
            _shopManager = shopManager;
            _shopCardInformationUI = shopCardInformationUI;
            _floatyTextFactory = floatyTextFactory;
            _audioManager = audioManager;
            _deliveryContentsInfoFactory = deliveryContentsInfoFactory;
            _modalDialogueManager = modalDialogueManager;
            _itemManager = itemManager;
            _fcmManager = fcmManager;
        }

        private void Awake()
        {
            transform = GetComponent<RectTransform>();
            // `SizeAndScale` is the child that gets resized and rescaled during animations, while
            // `transform` itself only moves.
            _sizeAndScaleTransform = transform.SearchForNamedChild<RectTransform>("SizeAndScale", false);

            _title = transform.SearchForNamedChild<Text>("Title");
            _localizedTitle = _title.GetComponent<LocalizedText>();
            _description = transform.SearchForNamedChild<Text>("Description");
            _localizedDescription = _description.GetComponent<LocalizedText>();

            _background = transform.SearchForNamedChild<Image>("Background");

            _price = transform.SearchForNamedChild<Text>("PriceText");
            _localizedPrice = _price.GetComponent<LocalizedText>();
            _quantity = transform.SearchForNamedChild<Text>("QuantityText");
            _currency = transform.SearchForNamedChild<Image>("CurrencyImage");

            // Only the found child's `GameObject` is kept, because `MaybeShowOwnedString` and
            // `Clear` just toggle it on or off.
            _currentPossession = transform.SearchForNamedChild("CurrentPossession").gameObject;
            _currentPossessionText = transform.SearchForNamedChild<Text>("CurrentPossessionText");
            _currenPossessionQuantityBackground = transform.SearchForNamedChild<Image>("CurrentPossessionQuantityBackground");
            _currentPossessionQuantityText = transform.SearchForNamedChild<Text>("CurrentPossessionQuantity");

            _buyButton = transform.SearchForNamedChild<Button>("BuyButton");
            // This is the `Image` on the same BuyButton object as `_buyButton`. It is faded in
            // `HideElements` and in both animations.
            _buyButtonImage = transform.SearchForNamedChild<Image>("BuyButton");
            _buyButtonText = transform.SearchForNamedChild<Text>("BuyText");

            _floatyTextSpawn = transform.SearchForNamedChild<RectTransform>("FloatyTextSpawnPosition");

            _image = transform.SearchForNamedChild<Image>("ItemImage");
            _imageAndQuantity = transform.SearchForNamedChild<RectTransform>("ImageAndQuantity");

            // These look up the same names as `_currency` and `_price`, so they reach the same
            // `CurrencyImage` and `PriceText` components.
            _currencyImage = transform.SearchForNamedChild<Image>("CurrencyImage");
            _priceText = transform.SearchForNamedChild<Text>("PriceText");

            _itemImageMiddle = transform.SearchForNamedChild<RectTransform>("ItemImageMiddle");

            _popParticleSystem = transform.SearchForNamedChild<ParticleSystem>("PopParticleSystem");

            _closeButton = transform.SearchForNamedChild<CustomButton>("SizeAndScale/FauxCloseButton", false);

            // Unsubscribed in `OnDestroy`. The handler rechecks whether the pack can still be
            // bought after any purchase completes.
            _shopManager.OnPurchaseComplete += _shopManager_OnPurchaseComplete;

            // The close button calls the parent UI's `Hide` rather than this card's `Hide`.
            _closeButton.RegisterEvent(_shopCardInformationUI.Hide);
        }

        /// <summary>
        /// Skips the update while the card is inactive in the hierarchy. The next `Refresh` sets
        /// `interactable` again.
        /// </summary>
        private void _shopManager_OnPurchaseComplete(object sender, ShopEventArgs e)
        {
            if(_buyButton != null)
            {
                if(gameObject.activeInHierarchy)
                    _buyButton.interactable = IsPurchaseAvailable();
            }
        }

        /// <summary>
        /// Removes the handler added in `Awake`, so the manager's event no longer calls this
        /// destroyed card.
        /// </summary>
        public void OnDestroy()
        {
            _shopManager.OnPurchaseComplete -= _shopManager_OnPurchaseComplete;
        }

        public void Show()
        {
            // StopAllCoroutines cancels a half-finished animate-out, so its trailing MatchOrigin
            // and SetActive(false) cannot run after this card has reopened. A running animate-out
            // sequence is killed and the origin layout restored before animating in again.
            gameObject.SetActive(true);
            // Turns the item image back on, since `ShowItemImage(false)` may have disabled it
            // earlier.
            ShowItemImage(true);
            StopAllCoroutines();
            if (_animateOutSequence != null)
            {
                _animateOutSequence.Kill();
                _animateOutSequence = null;
                MatchOrigin();
            }
            StartCoroutine(DoAnimateIn());
        }

        /// <summary>
        /// The object is activated first because a coroutine cannot be started on an inactive
        /// `GameObject`. `DoAnimateOut` deactivates it again when it finishes.
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(DoAnimateOut());
        }

        /// <summary>
        /// A constructed instance takes priority. Otherwise the card is rebuilt from `_shopPackID`,
        /// even when an instance without constructed data is set.
        /// </summary>
        public void Refresh()
        {
            if (_shopPackInstance != null && _shopPackInstance.IsConstructedData)
            {
                RefreshFromInstance();
            }
            else
            {
                RefreshFromData();
            }
        }

        /// <summary>
        /// Takes the first content item's ID and keeps its second underscore-separated segment. For
        /// example, "x_y_z" gives "y" and "plain" stays "plain". `First()` throws on an empty
        /// content list. The widget is parented to `SizeAndScale` in local space and placed 80
        /// units below its pivot.
        /// </summary>
        void SetupDeliveryFields(ShopPackData shopPack) 
        {
            ItemInfoInstance item = shopPack.ContentList.First();
            string bundleId = item.ItemID;
            string[] split = bundleId.Split('_');
            if (split.Length > 1) 
            {
                bundleId = split[1];
            }
            _deliveryContentsInfo = _deliveryContentsInfoFactory.Create(bundleId);
            _deliveryContentsInfo.transform.SetParent(_sizeAndScaleTransform, false);
            _deliveryContentsInfo.transform.localPosition = new Vector2(0, -80f);
        }

        /// <summary>
        /// Reloads the pack by `_shopPackID` and overwrites `_shopPackData`, then sets the layout,
        /// price, quantities and buy button in that order.
        /// </summary>
        private void RefreshFromData()
        {
            Debug.Log("Refresh from data");

            ShopPackData shopPack = _dataManager.ShopPackDB.GetByID(_shopPackID);
            _shopPackData = shopPack;
            _localizedTitle.SetKeyAndUpdate(shopPack.Title);
            _localizedDescription.SetKeyAndUpdate(shopPack.Description);

            Debug.Log("shopPack.PackType: " + shopPack.PackType);

            // Destroys the previous widget, so repeated refreshes do not stack several contents
            // panels on the card.
            if (_deliveryContentsInfo != null) 
            {
                Destroy(_deliveryContentsInfo.gameObject);
                _deliveryContentsInfo = null;
            }

            // TieredIAP and None packs get a tall description (height 120 at y -58). Every other
            // type gets a shorter one (height 75 at y -116), leaving room above it.
            if (shopPack.PackType == ShopPackType.TieredIAP || shopPack.PackType == ShopPackType.None) {
                _localizedDescription.gameObject.SetActive(true);

                Vector2 localPosition = _localizedDescription.transform.localPosition;
                localPosition.y = -58f;
                RectTransform rect = _localizedDescription.GetComponent<RectTransform>();
                Vector2 sizeDelta = rect.sizeDelta;
                rect.sizeDelta = new Vector2(sizeDelta.x, 120f);
                _localizedDescription.transform.localPosition = localPosition;
            } else {
                
                Vector2 localPosition = _localizedDescription.transform.localPosition;
                localPosition.y = -116f;
                RectTransform rect = _localizedDescription.GetComponent<RectTransform>();
                Vector2 sizeDelta = rect.sizeDelta;
                rect.sizeDelta = new Vector2(sizeDelta.x, 75f);
                _localizedDescription.transform.localPosition = localPosition;
                
                // disable the description if we have a delivery
                if (shopPack.PackType == ShopPackType.Delivery) {
                    SetupDeliveryFields(shopPack);
                    
                    _localizedDescription.gameObject.SetActive(false);
                } else {
                    _localizedDescription.gameObject.SetActive(true);
                }
            }

            // The discount applies only when `IsPlayerFCM()` is true and `DiscountPrice` is above
            // zero. For example, a `DiscountPrice` of 0 keeps the full `Price`.
            bool playerFCM = _fcmManager.IsPlayerFCM() && shopPack.DiscountPrice > 0;

            if (shopPack.PriceCurrency != Currency.RealCurrency)
            {
                // The free check uses `Price`, not the discounted price. A pack with `Price` 0
                // shows as free even if it has a discount.
                if (shopPack.Price <= 0)
                {
                    _localizedPrice.SetKeyAndUpdate(SHOP_PRICE_FREE);
                    _currency.gameObject.SetActive(false);
                }
                else
                {
                    float price;
                    if (playerFCM)
                    {
                        price = shopPack.DiscountPrice;
                    } else {
                        price = shopPack.Price;
                    }
                    // "n0" rounds to a whole number and adds group separators for the current
                    // culture. For example, 1500 becomes "1,500" in English and 12.6 becomes "13".
                    _price.text = price.ToString("n0");
                    _currency.gameObject.SetActive(true);
                    _resourceManager.GetCurrencySpriteIntoImage(shopPack.PriceCurrency, _currency);
                }
            }
            else
            {
                // Real-currency packs show the store's localized string for the SKU, picked by the
                // discount flag, and hide the currency icon.
                string sku = shopPack.GetSku(playerFCM);
                _price.text = _shopManager.GetLocalisedPriceStringForSKU(sku);
                _currency.gameObject.SetActive(false);
            }

            SetQuantity(shopPack.ContentList);

            RefreshQuantityOwned();

            // Runs after the layout and text are set, so the button reflects the pack that was
            // just loaded.
            _buyButton.interactable = IsPurchaseAvailable();
        }

        /// <summary>
        /// Repeats the price display using `GetPrice` and `GetSku`. Unlike `RefreshFromData`, it
        /// bases the free check on the possibly discounted price.
        /// </summary>
        void UpdateCurrencySprite() {
            ShopPackData shopPackData = _dataManager.ShopPackDB.GetByID(_shopPackID);
            bool playerFCM = _fcmManager.IsPlayerFCM() && shopPackData.DiscountPrice > 0;

            float price = shopPackData.GetPrice(playerFCM);
            string sku = shopPackData.GetSku(playerFCM);

            if (shopPackData.PriceCurrency != Currency.RealCurrency)
            {
                if (price <= 0)
                {
                    _localizedPrice.SetKeyAndUpdate(SHOP_PRICE_FREE);
                    _currency.gameObject.SetActive(false);
                }
                else
                {
                    _price.text = price.ToString("n0");
                    _currency.gameObject.SetActive(true);
                    _resourceManager.GetCurrencySpriteIntoImage(shopPackData.PriceCurrency, _currency);
                }
            }
            else
            {
                _price.text = _shopManager.GetLocalisedPriceStringForSKU(sku);
                _currency.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Reads everything from `_shopPackInstance.ShopPackData`, except that the delivery widget
        /// is built from `ConstructedData`. `_shopPackData`, set by the instance setter, still
        /// drives `IsPurchaseAvailable`.
        /// </summary>
        private void RefreshFromInstance()
        {
            Debug.Log("Refresh from instance");

            _localizedTitle.SetKeyAndUpdate(_shopPackInstance.ShopPackData.Title);
            _localizedDescription.SetKeyAndUpdate(_shopPackInstance.ShopPackData.Description);

            Debug.Log("shopPack.PackType: " + _shopPackInstance.ShopPackData.PackType);

            if (_deliveryContentsInfo != null) 
            {
                Destroy(_deliveryContentsInfo.gameObject);
                _deliveryContentsInfo = null;
            }

            if(_shopPackInstance.ShopPackData.PackType == ShopPackType.TieredIAP
                || _shopPackInstance.ShopPackData.PackType == ShopPackType.None)
            {
                _localizedDescription.gameObject.SetActive(true);

                Vector2 localPosition = _localizedDescription.transform.localPosition;
                localPosition.y = -58f;
                RectTransform rect = _localizedDescription.GetComponent<RectTransform>();
                Vector2 sizeDelta = rect.sizeDelta;
                rect.sizeDelta = new Vector2(sizeDelta.x, 120f);
                _localizedDescription.transform.localPosition = localPosition;
            }
            else
            {
                Vector2 localPosition = _localizedDescription.transform.localPosition;
                localPosition.y = -116f;
                RectTransform rect = _localizedDescription.GetComponent<RectTransform>();
                Vector2 sizeDelta = rect.sizeDelta;
                rect.sizeDelta = new Vector2(sizeDelta.x, 75f);
                _localizedDescription.transform.localPosition = localPosition;

                // disable the description if we have a delivery
                if (_shopPackInstance.ShopPackData.PackType == ShopPackType.Delivery) 
                {
                    SetupDeliveryFields(_shopPackInstance.ConstructedData);

                    _localizedDescription.gameObject.SetActive(false);
                }
                else
                {
                    _localizedDescription.gameObject.SetActive(true);
                }
            }

            if (_shopPackInstance.ShopPackData.PriceCurrency != Currency.RealCurrency)
            {
                if (_shopPackInstance.ShopPackData.Price <= 0)
                {
                    _localizedPrice.SetKeyAndUpdate(SHOP_PRICE_FREE);
                    _currency.gameObject.SetActive(false);
                }
                else
                {
                    // The discount flag is computed separately in each price branch because only
                    // those branches use it.
                    bool playerFCM = _fcmManager.IsPlayerFCM() && _shopPackInstance.ShopPackData.DiscountPrice > 0;
                    float price;
                    if (playerFCM)
                    {
                        price = _shopPackInstance.ShopPackData.DiscountPrice;
                    }
                    else
                    {
                        price = _shopPackInstance.ShopPackData.Price;
                    }
                    _price.text = price.ToString("n0");
                    _currency.gameObject.SetActive(true);
                    _resourceManager.GetCurrencySpriteIntoImage(_shopPackInstance.ShopPackData.PriceCurrency, _currency);
                }
            }
            else
            {
                bool playerFCM = _fcmManager.IsPlayerFCM() && _shopPackInstance.ShopPackData.DiscountPrice > 0;
                _price.text = _shopManager.GetLocalisedPriceStringForSKU(_shopPackInstance.ShopPackData.GetSku(playerFCM));
                _currency.gameObject.SetActive(false);
            }

            SetQuantity(_shopPackInstance.ShopPackData.ContentList);

            RefreshQuantityOwned();

            _buyButton.interactable = IsPurchaseAvailable();
        }

        /// <summary>
        /// Decides whether the buy button is enabled. TieredIAP and None packs are blocked once
        /// their timed instance has `AmountPurchased` above 0. Without an instance, anything else
        /// is allowed. For an instance's Customisation pack whose first item is WorldFloor or
        /// WorldWall furniture, buying is allowed only while none is owned, so owning 1 gives
        /// false. All other cases return true.
        /// </summary>
        bool IsPurchaseAvailable() {
            if (_shopPackData != null) {
                if (_shopPackData.PackType == ShopPackType.TieredIAP 
                        || _shopPackData.PackType == ShopPackType.None) 
                {

                    TimedShopPackInstance instance = _shopManager.GetTimedShopPackInstanceForShopPack(_shopPackData);
                    if (instance.AmountPurchased > 0) {
                        return false;
                    }
                }
            }

            if (_shopPackInstance == null) {
                return true;
            }

			if (_shopPackInstance.ShopPackData.PackType == ShopPackType.Customisation) {
				// Only the first content item decides this rule.
				string itemId = _shopPackInstance.ShopPackData.ContentList[0].ItemID;

				FurnitureItemData furnitureData = _dataManager.FurnitureDB.GetByID(itemId);

				if (furnitureData.FurnitureType == FurnitureType.WorldFloor
					|| furnitureData.FurnitureType == FurnitureType.WorldWall) {

					long amountFurnitureOwned = _inventoryManager.GetFurnitureQuantityForID(itemId);
					return amountFurnitureOwned == 0;

				}
			}

			return true;
        }

        /// <summary>
        /// Resets the text fields to empty, points the currency image at the SC sprite and hides
        /// the owned row.
        /// </summary>
        public void Clear()
        {
            _title.text = string.Empty;
            _description.text = string.Empty;
            _price.text = string.Empty;

            _resourceManager.GetCurrencySpriteIntoImage(Currency.SC, _currency);
            _currentPossession.SetActive(false);
        }

        /// <summary>
        /// A tap either shows a prompt or purchases, depending on `UpdatePrompts`. `Refresh` then
        /// updates the price, owned count and button state in either case.
        /// </summary>
        public void OnBuyButtonTapped()
        {
            _audioManager.PlaySFX(AudioEvent.BasicButtonClick);
            bool shouldMakePurchaseRequest = UpdatePrompts();
            if(shouldMakePurchaseRequest)
            {
                SendPurchaseRequest();
            }
            Refresh();
        }

        public void ShowItemImage(bool visible)
        {
            _image.enabled = visible;
        }

        /// <summary>
        /// A coroutine cannot start on an inactive object, so the call is ignored while the card is
        /// hidden.
        /// </summary>
        public void FadeItemImage(bool visible, float delay)
        {
            if(gameObject.activeInHierarchy)
                StartCoroutine(DoFadeItemImage(visible, delay));
        }

        /// <summary>
        /// Shows how many of the first content item the player owns, preferring the instance's data
        /// over `_shopPackID`.
        /// </summary>
        public void RefreshQuantityOwned()
        {
            long quantityOwned;
            if (_shopPackInstance != null)
            {
                quantityOwned = GetQuantityOwnedForItemID(_shopPackInstance.ShopPackData.ContentList[0].ItemID, 
                    _shopPackInstance.ShopPackData.ContentList[0].ItemType
                );
            }
            else
            {
                ShopPackData shopPack = _dataManager.ShopPackDB.GetByID(_shopPackID);
                quantityOwned = GetQuantityOwnedForItemID(shopPack.ContentList[0].ItemID,
                    shopPack.ContentList[0].ItemType
                );
            }
            _currentPossessionQuantityText.text = quantityOwned.ToString("n0");
        }

        public void Pop()
        {
            _popParticleSystem.Play();
        }

        /// <summary>
        /// After the delay, this enables the image, snaps its alpha to the opposite end and tweens
        /// to the target. `Convert.ToInt32` maps true to 1 and false to 0, so `visible` true fades
        /// from 0 to 1.
        /// </summary>
        private IEnumerator DoFadeItemImage(bool visible, float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowItemImage(true);
            int startValue = Convert.ToInt32(!visible);
            _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, startValue);
            int endValue = Convert.ToInt32(visible);
            _image.DOFade(endValue, ItemImageFadeTime);
            yield return new WaitForSeconds(ItemImageFadeTime);
        }

        /// <summary>
        /// Shows a number only for a single-item pack with a quantity above 1. For example, one
        /// item ×5 shows "5", while one item ×1 or two items show nothing. `First()` throws on an
        /// empty list.
        /// </summary>
        private void SetQuantity(IEnumerable<ItemInfoInstance> packContents)
        {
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
        /// Destroys any existing prompt objects. Once Unity has finished destroying them, the `==
        /// null` checks in the Show methods treat the fields as empty again.
        /// </summary>
        private void RemovePrompts()
        {
            if (confirmationPrompt != null)
            {
                Destroy(confirmationPrompt.gameObject);
            }
            if (cantAffordPrompt != null)
            {
                Destroy(cantAffordPrompt.gameObject);
            }
        }

        /// <summary>
        /// Returns true only when no prompt was newly shown and the pack is affordable. A
        /// real-currency or affordable HC pack shows a confirmation on the first tap and returns
        /// false. On the next tap the prompt already exists, so the prompts are removed and it
        /// returns true. An unaffordable pack opens the more-currency dialogue. Other affordable
        /// currencies buy on the first tap.
        /// </summary>
        private bool UpdatePrompts()
        {
            ShopPackData shopPack;
            // Uses the same source as `Refresh` and `SendPurchaseRequest`, so the checked price
            // matches the pack that gets bought.
            if (_shopPackInstance != null && _shopPackInstance.IsConstructedData)
            {
                shopPack = _shopPackInstance.ConstructedData;
            }
            else
            {
                shopPack = _shopPackData;
            }

            bool promptShown = false;
            bool isPurchasingRealCurrency = shopPack.PriceCurrency == Currency.RealCurrency;
            // The real-currency short circuit keeps `CanAfford`, which throws for real currency,
            // from ever being called with it.
            bool canAfford = isPurchasingRealCurrency || CanAfford(shopPack);

            if (shopPack.PriceCurrency == Currency.RealCurrency)
            {
                promptShown = ShowConfirmationPrompt();
            }
            else if (shopPack.PriceCurrency == Currency.HC)
            {
                if (!canAfford)
                {
                    promptShown = ShowCantAffordPrompt(Currency.HC);
                }
                else
                {
                    promptShown = ShowConfirmationPrompt();
                }
            }
            else if(!canAfford)
            {
                promptShown = ShowCantAffordPrompt(shopPack.PriceCurrency);
            }

            // The prompts are cleared just before `OnBuyButtonTapped` sends the purchase.
            if(!promptShown && canAfford)
            {
                RemovePrompts();
            }

            Debug.LogFormat("!promptShown && canAfford: {0}", !promptShown && canAfford);
            return !promptShown && canAfford;
        }

        /// <summary>
        /// Returns true only when it creates the prompt this call. An existing prompt means the
        /// player has already seen it, so the caller may go ahead. The prompt spawns at
        /// `FloatyTextSpawnPosition`, parented to this card.
        /// </summary>
        private bool ShowConfirmationPrompt()
        {
            bool instantiate = confirmationPrompt == null;
            if(instantiate)
            {
                confirmationPrompt = _floatyTextFactory.Create(TOOLTIP_TAP_CONFIRM,
                    _floatyTextSpawn.position, 2.5f, transform);
            }
            return instantiate;
        }

        /// <summary>
        /// When `cantAffordPrompt` is null, this opens the manager's purchase-more-currency
        /// dialogue for the given currency and returns true, which stops the purchase in
        /// `UpdatePrompts`.
        /// </summary>
        private bool ShowCantAffordPrompt(Currency currency)
        {
            bool instantiate = cantAffordPrompt == null;
            if (instantiate)
            {
                _modalDialogueManager.CreatePurchaseMoreCurrencyPrompt(currency);
            }
            return instantiate;
        }

        /// <summary>
        /// Follows the same branch as `Refresh`: a constructed instance is bought directly, and
        /// anything else is bought by `_shopPackID`.
        /// </summary>
        private void SendPurchaseRequest()
        {
            if (_shopPackInstance != null && _shopPackInstance.IsConstructedData)
            {
                _shopManager.Purchase(_shopPackInstance);
            }
            else
            {
                _shopManager.Purchase(_shopPackID);
            }
        }

        /// <summary>
        /// Real-currency packs are rejected with an exception. Otherwise the discounted or full
        /// price is truncated to a `long` for the inventory check, so 99.9 is checked as 99.
        /// </summary>
        private bool CanAfford(ShopPackData shopPack)
        {

            if (shopPack.PriceCurrency == Currency.RealCurrency)
            {
                throw new InvalidOperationException("Cannot check if IAP is affordable; instead, proceed with purchase and see if it is successful.");
            }
            bool playerFCM = _fcmManager.IsPlayerFCM() && shopPack.DiscountPrice > 0;
            float price = shopPack.GetPrice(playerFCM);
            return _inventoryManager.CanAfford(shopPack.PriceCurrency, (long)price);

        }

        /// <summary>
        /// Furniture and furniture storage are counted through the furniture quantity lookup. Every
        /// other item type uses the general `GetQuantity`.
        /// </summary>
        private long GetQuantityOwnedForItemID(string id, ItemType itemType)
        {
            long quantityOwned = 0;

            switch(itemType)
            {
                case ItemType.Furniture:
                case ItemType.FurnitureStorage:
                quantityOwned = _inventoryManager.GetFurnitureQuantityForID(id);
                break;
                default:
                quantityOwned = _inventoryManager.GetQuantity(id, itemType);
                break;
            }
            return quantityOwned;
        }

        /// <summary>
        /// Shows the owned row only for Customisation and Item packs, preferring the instance's
        /// data. Both animations call this first.
        /// </summary>
        private void MaybeShowOwnedString()
        {
            bool canShow = false;
            if (_shopPackInstance != null)
            {
                canShow = (_shopPackInstance.ShopPackData.PackType == ShopPackType.Customisation ||
                    _shopPackInstance.ShopPackData.PackType == ShopPackType.Item);
            }
            else
            {
                canShow = (_shopPackData.PackType == ShopPackType.Customisation ||
                    _shopPackData.PackType == ShopPackType.Item);
            }
            _currentPossession.SetActive(canShow);
        }

        #region Animation Code

        /// <summary>
        /// Saves the current layout as the origin, then snaps the card onto the animating shop
        /// card. Its size comes from that card's `Card` child, its scale from its root, and its
        /// position from the static card. It also loads that card's sprite. The layout must be at
        /// origin when this runs, which is why `Show` calls `MatchOrigin` after killing an
        /// interrupted hide.
        /// </summary>
        private void MatchActiveCard()
        {
            _originPosition = transform.position;
            _originScale = _sizeAndScaleTransform.localScale;
            _originSizeDelta = _sizeAndScaleTransform.sizeDelta;

            _imageOriginAnchoredPosition = _imageAndQuantity.anchoredPosition;
            _imageOriginSizeDelta = _imageAndQuantity.sizeDelta;

            ShopCard animatingCard = _shopCardInformationUI.AnimatingCard;
            RectTransform animatingCardTransform = animatingCard.transform as RectTransform;
            RectTransform animatingCardSizeAndScale = _shopCardInformationUI.AnimatingCard.Card.transform as RectTransform;

            _sizeAndScaleTransform.sizeDelta = animatingCardSizeAndScale.sizeDelta;
            _sizeAndScaleTransform.localScale = animatingCardTransform.localScale;
            transform.position = _shopCardInformationUI.StaticCard.Card.transform.position;

            _imageAndQuantity.anchoredPosition = animatingCard.ImageAndQuantityTransform.anchoredPosition;
            _imageAndQuantity.sizeDelta = animatingCard.ImageAndQuantityTransform.sizeDelta;

            _resourceManager.GetSpriteForShopPackDataIntoImage(animatingCard.ShopPackData, _image);
        }

        /// <summary>
        /// Puts back the layout saved by `MatchActiveCard`, undoing both the snap and any partial
        /// animate-out.
        /// </summary>
        private void MatchOrigin()
        {
            _sizeAndScaleTransform.sizeDelta = _originSizeDelta;
            _sizeAndScaleTransform.localScale = _originScale;
            transform.position = _originPosition;
            _imageAndQuantity.anchoredPosition = _imageOriginAnchoredPosition;
            _imageAndQuantity.sizeDelta = _imageOriginSizeDelta;
        }
        /// <summary>
        /// Sets every faded element to alpha 0, keeping its RGB, so `DoAnimateIn` can fade each one
        /// to 1.
        /// </summary>
        private void HideElements()
        {
            _background.color = SetAlpha(_background.color, 0f);
            _title.color = SetAlpha(_title.color, 0f);
            _description.color = SetAlpha(_description.color, 0f);
            _currentPossessionText.color = SetAlpha(_currentPossessionText.color, 0f);
            _currentPossessionQuantityText.color = SetAlpha(_currentPossessionQuantityText.color, 0f);
            _currenPossessionQuantityBackground.color = SetAlpha(_currenPossessionQuantityBackground.color, 0f);
            _buyButtonImage.color = SetAlpha(_buyButtonImage.color, 0f);
            _buyButtonText.color = SetAlpha(_buyButtonText.color, 0f);
            _currencyImage.color = SetAlpha(_currencyImage.color, 0f);
            _priceText.color = SetAlpha(_priceText.color, 0);
        }

        private Color SetAlpha(Color colour, float alpha)
        {
            return new Color(colour.r, colour.g, colour.b, alpha);
        }

        /// <summary>
        /// `Append` places the first tween and each `Join` starts at the same time, so everything
        /// runs in parallel over `AnimateInTime`. Easing X with InCubic and Y with OutSine makes
        /// the card travel on a curve instead of a straight line.
        /// </summary>
        private IEnumerator DoAnimateIn()
        {
            MatchActiveCard();
            MaybeShowOwnedString();
            HideElements();
            Sequence animation = DOTween.Sequence();
            animation.Append(_sizeAndScaleTransform.DOSizeDelta(_originSizeDelta, AnimateInTime));
            animation.Join(_sizeAndScaleTransform.DOScale(_originScale, AnimateInTime).SetEase(Ease.InCubic));
            animation.Join(transform.DOMoveX(_originPosition.x, AnimateInTime).SetEase(Ease.InCubic));
            animation.Join(transform.DOMoveY(_originPosition.y, AnimateInTime).SetEase(Ease.OutSine));

            animation.Join(_imageAndQuantity.DOAnchorPos(_imageOriginAnchoredPosition, AnimateInTime));
            animation.Join(_imageAndQuantity.DOSizeDelta(_imageOriginSizeDelta, AnimateInTime));
            animation.Join(_background.DOFade(1f, AnimateInTime));
            animation.Join(_title.DOFade(1f, AnimateInTime));
            animation.Join(_description.DOFade(1f, AnimateInTime));
            animation.Join(_currentPossessionText.DOFade(1, AnimateInTime));
            animation.Join(_currentPossessionQuantityText.DOFade(1, AnimateInTime));
            animation.Join(_currenPossessionQuantityBackground.DOFade(1, AnimateInTime));
            animation.Join(_buyButtonImage.DOFade(1, AnimateInTime));
            animation.Join(_buyButtonText.DOFade(1, AnimateInTime));
            animation.Join(_currencyImage.DOFade(1, AnimateInTime));
            animation.Join(_priceText.DOFade(1, AnimateInTime));

            // Keeps the coroutine alive for the tween's length. Nothing follows the wait.
            yield return new WaitForSeconds(AnimateInTime);
        }


        /// <summary>
        /// Shrinks the card back into the static card while the text fades out over half the time
        /// and the background over the full time. It then restores the origin layout and
        /// deactivates the card. `Show` can interrupt it by killing `_animateOutSequence`.
        /// </summary>
        private IEnumerator DoAnimateOut()
        {
            MaybeShowOwnedString();
            RemovePrompts();
            ShopCard staticCard = _shopCardInformationUI.StaticCard;
            RectTransform staticCardTransform = staticCard.Card.transform as RectTransform;
            RectTransform staticCardParentTransform = staticCardTransform.parent as RectTransform;

            Sequence animation = DOTween.Sequence();
            // Stored so `Show` can kill it if the card reopens before this finishes.
            _animateOutSequence = animation;
            animation.Append(_sizeAndScaleTransform.DOSizeDelta(staticCardTransform.sizeDelta, AnimateInTime));
            // The target scale is taken from the static card's parent, while the size comes from
            // the card itself.
            animation.Join(_sizeAndScaleTransform.DOScale(staticCardParentTransform.localScale, AnimateInTime).SetEase(Ease.OutCubic));
            animation.Join(transform.DOMoveX(staticCardTransform.position.x, AnimateInTime).SetEase(Ease.OutSine));
            animation.Join(transform.DOMoveY(staticCardTransform.position.y, AnimateInTime).SetEase(Ease.InCubic));

            animation.Join(_imageAndQuantity.DOAnchorPos(staticCard.ImageAndQuantityTransform.anchoredPosition, AnimateInTime));
            animation.Join(_imageAndQuantity.DOSizeDelta(staticCard.ImageAndQuantityTransform.sizeDelta, AnimateInTime));
            float halfAnimationTime = AnimateInTime * .5f;
            animation.Join(_background.DOFade(0f, AnimateInTime));
            animation.Join(_title.DOFade(0f, halfAnimationTime));
            animation.Join(_description.DOFade(0f, halfAnimationTime));
            animation.Join(_currentPossessionText.DOFade(0f, halfAnimationTime));
            animation.Join(_currentPossessionQuantityText.DOFade(0f, halfAnimationTime));
            animation.Join(_currenPossessionQuantityBackground.DOFade(0f, halfAnimationTime));
            animation.Join(_buyButtonImage.DOFade(0f, halfAnimationTime));
            animation.Join(_buyButtonText.DOFade(0f, halfAnimationTime));
            animation.Join(_currencyImage.DOFade(0, halfAnimationTime));
            animation.Join(_priceText.DOFade(0f, halfAnimationTime));

            yield return new WaitForSeconds(AnimateInTime);
            // Restoring the origin before deactivating means the next `MatchActiveCard` records
            // the full-size layout, not the collapsed one.
            MatchOrigin();
            _animateOutSequence = null;
            gameObject.SetActive(false);
        }

        #endregion
    }
}
