/*
 * Shows one purchased item as a UI sprite that grows in place and then flies to the on-screen
 * button or status-panel slot that stands for where it is stored. The nested Factory builds a
 * lookup from item type or currency to a scene transform once, at injection. For each item it
 * copies size and position from the spawning pack and fixes the fly-to point. Start calls Refresh,
 * which picks a sprite by item type and shows the quantity only when it is above one.
 * AnimateInToStorage runs scale-in, pause, fly-out and destroy before calling back;
 * AnimateToStorage skips the scale-in.
 */
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using CatCafe.UI.CatInventory;
using Runaway.Extensions;
using CatCafe.UI.UIButton;
using CatCafe.UI.Panel;
using CatCafe.Data;

namespace CatCafe.UI
{
    public class PurchaseItem : MonoBehaviour
    {
        [Tooltip("The amount of time it takes for the item to animate in")]
        public float AnimateInTime = 0.33f;
        [Tooltip("The duration of the pause after the item has animated in")]
        public float PauseDuration = 1f;
        [Tooltip("The amount of item it takes for the item to animate to its destination")]
        public float AnimateToTargetTime = 0.5f;

        [Header("Audio")]
        public AudioEvent ScaleInSFX;
        public AudioEvent ToStorageSFX;

        /// <summary>
        /// Read by Refresh from Start, so it has to be assigned before the first frame;
        /// Factory.Create sets it right after instantiation.
        /// </summary>
        public ItemInfoInstance Contents { get; set; }
        /// <summary>
        /// World-space x/y target fixed once by Factory.Create, so the item flies to where the
        /// target was at creation even if the target moves later.
        /// </summary>
        public Vector2 Destination { get; set; }

        /// <summary>
        /// Assigned by the factory from the pack's current sprite; LoadSprite shows it first and it
        /// stays for any item type without its own case.
        /// </summary>
        private Sprite _defaultSprite;

        private ResourceManager _resourceManager;
        private AudioManager _audioManager;

        private Image _itemImage;
        private Text _quantity;
        private ParticleSystem _cloudPuffParticleSystem;
        private DataManager _dataManager;

        [Inject]
        private void Initialize(ResourceManager resourceManager, AudioManager audioManager, DataManager dataManager)
        {
            _resourceManager = resourceManager;
            _audioManager = audioManager;
            _dataManager = dataManager;
        }

        /// <summary>
        /// Children must be named exactly "Image", "Quantity" and "CloudPuffParticleSystem" under
        /// this object.
        /// </summary>
        private void Awake()
        {
            _itemImage = transform.SearchForNamedChild<Image>("Image");
            _quantity = transform.SearchForNamedChild<Text>("Quantity");
            _cloudPuffParticleSystem = transform.SearchForNamedChild<ParticleSystem>("CloudPuffParticleSystem");
        }

        private void Start()
        {
            Refresh();
        }

        /// <summary>
        /// Currency items overwrite the inspector value of ScaleInSFX with a per-currency collect
        /// sound; every other type uses the generic collect sound.
        /// </summary>
        public void AnimateInToStorage(Action OnCompleteCallback = null)
        {
            switch (Contents.ItemType)
            {
                case ItemType.GenericCurrency:
                    ScaleInSFX = _resourceManager.GetAudioEventFromCollectCurrency(Contents.Currency);
                    break;
                default:
                    ScaleInSFX = AudioEvent.CollectItem;
                    break;
            }

            StartCoroutine(DOAnimateInToStorage(OnCompleteCallback));
        }

        public void AnimateToStorage(Action OnCompleteCallback = null)
        {
            StartCoroutine(DoAnimateToStorage(OnCompleteCallback));
        }

        public void Refresh()
        {
            LoadSprite();
            _quantity.text = Contents.Quantity.ToString();

            // A quantity of 0 or 1 hides the label, so a single item shows no "1"; a quantity of 3
            // shows "3".
            if (Contents.Quantity <= 1)
            {
                _quantity.gameObject.SetActive(false);
            }
        }

        private void LoadSprite()
        {
            // Reset to the default first so the default shows while a sprite loads asynchronously,
            // as the furniture callback does, and for types with no case, such as Delivery.
            _itemImage.sprite = _defaultSprite;
            switch (Contents.ItemType)
            {
                case ItemType.CatUpgradeItem:
                    _resourceManager.GetSpriteFromUpgradeItemIntoImage(Contents.ItemID, _itemImage);
                    break;
                case ItemType.Furniture:
                    _resourceManager.GetPreviewOrDefaultCustomisationSprite(Contents.ItemID, (sprite) =>
                    {
                        _itemImage.sprite = sprite;
                    });
                    break;
                case ItemType.GenericCurrency:
                    _resourceManager.GetCurrencySpriteIntoImage(Contents.Currency, _itemImage);
                    break;
                case ItemType.Cats:
                    // Cats look up the cat record by ItemID to get the resource tag that the
                    // portrait lookup is keyed on.
                    string catResourceTag = _dataManager.CatsDB.GetByID(Contents.ItemID).ResourceTag;
                    _resourceManager.GetCatPortraitIntoImage(catResourceTag, _itemImage);
                    break;
            }
        }

        /// <summary>
        /// Total run time is AnimateInTime + PauseDuration + AnimateToTargetTime; with defaults
        /// 0.33 + 1 + 0.5 = 1.83 seconds.
        /// </summary>
        private IEnumerator DOAnimateInToStorage(Action onCompleteCallback = null)
        {
            yield return StartCoroutine(DoAnimateIn());
            yield return StartCoroutine(DoAnimateToStorage(onCompleteCallback));
        }

        private IEnumerator DoAnimateIn()
        {
            _audioManager.PlaySFX(ScaleInSFX);
            // The factory-set scale is recorded before being zeroed, so the tween grows the item
            // back to exactly that size.
            var startScale = transform.localScale;
            transform.localScale = Vector3.zero;
            _cloudPuffParticleSystem.Play();
            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOScale(startScale, AnimateInTime));
            yield return new WaitForSeconds(AnimateInTime);
        }

        private IEnumerator DoAnimateOut()
        {
            _audioManager.PlaySFX(ToStorageSFX);
            Sequence sequence = DOTween.Sequence();
            // X and Y are tweened separately with different eases, so the item travels on a curved
            // path while shrinking to zero over the same time.
            sequence.Append(transform.DOMoveX(Destination.x, AnimateToTargetTime).SetEase(Ease.OutCubic));
            sequence.Join(transform.DOMoveY(Destination.y, AnimateToTargetTime).SetEase(Ease.InSine));
            sequence.Join(transform.DOScale(0, AnimateToTargetTime).SetEase(Ease.InCubic));
            yield return new WaitForSeconds(AnimateToTargetTime);
        }

        /// <summary>
        /// The callback runs after Destroy is requested; Unity defers the destruction to the end of
        /// the frame, so this coroutine still reaches the callback.
        /// </summary>
        private IEnumerator DoAnimateToStorage(Action OnCompleteCallback = null)
        {
            yield return new WaitForSeconds(PauseDuration);
            yield return StartCoroutine(DoAnimateOut());
            Destroy(gameObject);

            if (OnCompleteCallback != null)
            {
                OnCompleteCallback();
            }
        }


        public class Factory : Zenject.Factory<PurchaseItem>
        {
            /// <summary>
            /// Keys mix ItemType and Currency values boxed as object; Currency.Tokens points at the
            /// status panel's Furniture transform.
            /// </summary>
            private Dictionary<object, Transform> destinations = new Dictionary<object, Transform>();

            [Inject]
            private void Initialize()
            {
                // Destinations are resolved at injection, so every listed button and the
                // StatusPanel must already be in the scene then.
                FindDestinations();
            }

            private void FindDestinations()
            {
                destinations.Add(ItemType.CatUpgradeItem, UnityEngine.Object.FindObjectOfType<CatInventoryButton>().transform);
                destinations.Add(ItemType.Furniture, UnityEngine.Object.FindObjectOfType<FurnitureInventoryButton>().transform);
                destinations.Add(Currency.Tokens, UnityEngine.Object.FindObjectOfType<StatusPanel>().Furniture);
                destinations.Add(Currency.HC, UnityEngine.Object.FindObjectOfType<StatusPanel>().HC);
                destinations.Add(Currency.SC, UnityEngine.Object.FindObjectOfType<StatusPanel>().SC);
                destinations.Add(Currency.XP, UnityEngine.Object.FindObjectOfType<StatusPanel>().XP);
                destinations.Add(ItemType.Cats, UnityEngine.Object.FindObjectOfType<CatInventoryButton>().transform);
                destinations.Add(ItemType.Delivery, UnityEngine.Object.FindObjectOfType<DeliveryButton>().transform);
            }

            public PurchaseItem Create(ItemInfoInstance contents,
                PurchasedShopPack purchasedPack,
                Vector3 scale,
                Sprite defaultSprite)
            {
                PurchaseItem purchaseItem = Create();
                var spawnTransform = purchaseItem.transform as RectTransform;
                purchaseItem.Contents = contents;
                purchaseItem.transform.SetParent(purchasedPack.transform.parent, false);
                spawnTransform.sizeDelta = purchasedPack.RectTransform.rect.size;
                purchaseItem.transform.position = purchasedPack.transform.position;
                purchaseItem.transform.localScale = scale;
                purchaseItem._defaultSprite = defaultSprite;

                // Generic currency is routed by its Currency value rather than its item type; any
                // key missing from the dictionary throws on the lookup below.
                object destinationType = contents.ItemType;
                if (contents.ItemType == ItemType.GenericCurrency)
                {
                    destinationType = contents.Currency;
                }
                purchaseItem.Destination = (Vector2)destinations[destinationType].position;
                return purchaseItem;
            }
        }
    }
}
