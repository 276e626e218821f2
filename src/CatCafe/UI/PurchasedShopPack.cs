/*
 * Plays the reveal after a shop purchase. A pack graphic either scales in or, when a static card
 * is shown, is pulled and popped off the info card, and then gives way to PurchaseItem objects
 * that carry each content to storage. PurchaseSequence chooses the path, each path chains
 * coroutines in order, and DoSpawnContentsSequence ends by firing the completion callback and
 * destroying the pack. Receipts handed in by a factory are read by the same index as
 * ShopPack.ContentList, and currency items pass their receipt to currency feedback when they land.
 * Three Factory overloads place the pack from the info card, from a ShopPackData, or from a
 * ShopItemInstance.
 */
using System.Collections;
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Runaway.Extensions;
using System;

namespace CatCafe.UI
{
    public class PurchasedShopPack : MonoBehaviour
    {
        /// <summary>
        /// Added to each composite item's own scale-in and pause time before the next item spawns,
        /// and subtracted again from the final wait.
        /// </summary>
        [Tooltip("The delay between when a content item has been spawned / scaled in and when the next content item is spawned")]
        public float MultiItemDelay = 0.5f;

        [TooltipAttribute("The time that the pack spends being pulled / pinched")]
        [Header("Pop Off Animation")]
        public float PullPinchTime = 1f;
        [TooltipAttribute("The y scale tweened to during pulling")]
        public float PullScale = 1.25f;
        [TooltipAttribute("The x scale tweened to during pinching")]
        public float PinchScale = 0.9f;
        [TooltipAttribute("The time it takes for the pack to snap back after being pulled")]
        public float SnapTime = 0.2f;
        [Tooltip("The amount of time the pack bounces for after being pulled")]
        public float BounceTime = 0.4f;
        /// <summary>
        /// Read only on the composite path, before the pack scales out.
        /// </summary>
        [TooltipAttribute("The duration of the pause after the pack has snapped. Onlyused if the pack has multiple contents")]

        public float WaitTime = 1f;

        [Tooltip("The time it takes for this shop pack to scale in")]
        [Header("Scale In Animation")]
        public float ScaleInTime = 0.5f;


        [Tooltip("The time it takes this shop pack to scale out")]
        [Header("Scale Out Animation")]
        public float ScaleOutEnlargeTime = 0.25f;
        [Tooltip("The time it takes this shop pack to scale out")]
        public float ScaleOutContractTime = 0.5f;
        [Tooltip("The amount this pack is enlarged before contracting again.This value is applied to the packs current scale.")]
        public float ScaleOutEnlargeFactor = 1.2f;

        [Header("Audio")]
        public AudioEvent PinchPullSFX;
        public AudioEvent PopSFX;
        public AudioEvent ScaleOut;
        public AudioEvent ScaleIn;

        /// <summary>
        /// Write-only; it depends on _image, which Awake assigns.
        /// </summary>
        public Sprite Sprite { set => _image.sprite = value; }

        public ShopPackData ShopPack { get; private set; }

        public RectTransform RectTransform
        {
            get
            {
                return transform as RectTransform;
            }
        }

        private Image _image;
        /// <summary>
        /// True while the info UI holds a static card; this decides between pop-off and scale-in.
        /// </summary>
        private bool ShouldPopOffCard
        {
            get
            {
                return _shopCardInformationUI.StaticCard != null;
            }
        }

        /// <summary>
        /// Assigned only by the factories and read by the same index as ShopPack.ContentList.
        /// </summary>
        private IList<TransactionReceiptInstance> acquiredItemsReceipts;

        private PurchaseItem.Factory _purchaseItemFactory;
        private ResourceManager _resourceManager;
        private ShopCardInformationUI _shopCardInformationUI;
        private CurrencyFeedbackManager _currencyFeedbackManager;
        private AudioManager _audioManager;

        [Inject]
        private void Initialize(PurchaseItem.Factory purchaseItemFactory,
            ResourceManager resourceManager,
            ShopCardInformationUI shopCardInformationUI,
            CurrencyFeedbackManager currencyFeedbackManager,
            AudioManager audioManager)
        {
            _purchaseItemFactory = purchaseItemFactory;
            _resourceManager = resourceManager;
            _shopCardInformationUI = shopCardInformationUI;
            _currencyFeedbackManager = currencyFeedbackManager;
            _audioManager = audioManager;
        }

        private void Awake()
        {
            _image = transform.SearchForNamedChild<Image>("Image");
            _image.preserveAspect = true;
        }

        /// <summary>
        /// Runs after the factory has set ShopPack, and replaces whatever sprite the factory
        /// assigned with the ImagePath sprite or the resource manager's one.
        /// </summary>
        private void Start()
        {
            SetItemImage();
        }

        private void SetItemImage()
        {
            if (!string.IsNullOrEmpty(ShopPack.ImagePath))
            {
                _image.sprite = Resources.Load<Sprite>(ShopPack.ImagePath);
            }
            else
            {
                _resourceManager.GetSpriteForShopPackDataIntoImage(ShopPack, _image);
            }
        }

        #region Purchase Sequence
        /// <summary>
        /// The callbacks fire in order: once after the in-animation, once per spawned content item,
        /// once per item that reaches storage, and once at the very end before the pack is
        /// destroyed.
        /// </summary>
        public void PurchaseSequence(Action onInAnimationComplete = null,
            Action onContentItemSpawned = null,
            Action onContentItemAnimationComplete = null,
            Action onCompleteCallback = null)
        {
            if (ShouldPopOffCard)
            {
                PurchaseSequenceWithPopIn(onInAnimationComplete, onContentItemSpawned, onContentItemAnimationComplete, onCompleteCallback);
            } 
            else
            {
                PurchaseSequenceWithScaleIn(onInAnimationComplete, onContentItemSpawned, onContentItemAnimationComplete, onCompleteCallback);
            }
        }

        private void PurchaseSequenceWithScaleIn(Action onInAnimationComplete = null,
            Action onContentItemSpawned = null,
            Action onContentItemAnimationComplete = null,
           Action onCompleteCallback = null)
        {
            StartCoroutine(DoPurchaseSequenceWithScaleIn(onInAnimationComplete, onContentItemSpawned, onContentItemAnimationComplete, onCompleteCallback));
        }

        private void PurchaseSequenceWithPopIn(Action onInAnimationComplete = null,
            Action onContentItemSpawned = null,
            Action onContentItemAnimationComplete = null,
           Action onCompleteCallback = null)
        {
            StartCoroutine(DoPurchaseSequenceWithPopIn(onInAnimationComplete, onContentItemSpawned, onContentItemAnimationComplete, onCompleteCallback));
        }

        private IEnumerator DoPurchaseSequenceWithScaleIn(Action onInAnimationComplete = null,
            Action onContentItemSpawned = null,
            Action onContentItemAnimationComplete = null,
            Action onCompleteCallback = null)
        {
            // FCM packs skip the scale-in, so onInAnimationComplete is never called for them on
            // this path.
            if(ShopPack.PackType != ShopPackType.FCM)
            {
                yield return StartCoroutine(DoScaleIn(onInAnimationComplete));
            }

            yield return StartCoroutine(DoSpawnContentsSequence(onContentItemSpawned, onContentItemAnimationComplete, onCompleteCallback));
        }

        private IEnumerator DoPurchaseSequenceWithPopIn(Action onInAnimationComplete = null,
            Action onContentItemSpawned = null,
            Action onContentItemAnimationComplete = null,
            Action onCompleteCallback = null)
        {

            // Hides the info card's own image so only this pack is seen while it is pulled off.
            _shopCardInformationUI.ShopCardInformationCard.ShowItemImage(false);
            yield return StartCoroutine(DoPopOffCard(onInAnimationComplete));
            yield return StartCoroutine(DoSpawnContentsSequence(onContentItemSpawned, onContentItemAnimationComplete, onCompleteCallback));
        }
        #endregion

        #region Animations

        private IEnumerator DoScaleIn(Action OnScaledIn = null)
        {
            Vector3 startScale = transform.localScale;
            transform.localScale = Vector3.zero;
            _audioManager.PlaySFX(ScaleIn);
            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOScale(startScale, ScaleInTime));
            // Waits the tween duration instead of the tween itself, then reports completion.
            yield return new WaitForSeconds(ScaleInTime);
            if (OnScaledIn != null)
            {
                OnScaledIn();
            }
        }

        /// <summary>
        /// Grows to ScaleOutEnlargeFactor times the current scale, then contracts to zero; with
        /// defaults the wait is 0.25 + 0.5 = 0.75 seconds.
        /// </summary>
        private IEnumerator DoScaleOut()
        {
            _audioManager.PlaySFX(ScaleOut);
            Sequence sequence = DOTween.Sequence();
            sequence.Append(transform.DOScale(transform.localScale * ScaleOutEnlargeFactor, ScaleOutEnlargeTime).SetEase(Ease.OutExpo));
            sequence.Append(transform.DOScale(0f, ScaleOutContractTime).SetEase(Ease.InExpo));

            yield return new WaitForSeconds(ScaleOutEnlargeTime + ScaleOutContractTime);
        }

        private IEnumerator DoPopOffCard(Action OnPoppedOffCard = null)
        {
            float startYScale = transform.localScale.y;
            float startXScale = transform.localScale.x;
            // Both targets multiply the world y rather than adding an offset. At y = 400 with
            // PullScale 1.25 the pull ends at 500 and the snap at 400 × (1 + 0.25 × 2) = 600.
            float pullPinchEndYPosition = transform.position.y * PullScale;
            float snapEndYPosition = transform.position.y * (1 + (PullScale - 1) * 2);

            _audioManager.PlaySFX(PinchPullSFX);
            Sequence pullSequence = DOTween.Sequence();
            // SetEase is chained onto the Sequence returned by Append and Join, so it sets the
            // ease of the whole pull sequence, not of each tween.
            pullSequence.Append(transform.DOScaleY(startYScale * PullScale, PullPinchTime)).SetEase(Ease.OutExpo);
            pullSequence.Join(transform.DOScaleX(startXScale * PinchScale, PullPinchTime)).SetEase(Ease.OutExpo);
            pullSequence.Join(transform.DOMoveY(pullPinchEndYPosition, PullPinchTime)).SetEase(Ease.OutExpo);

            yield return new WaitForSeconds(PullPinchTime);

            // The card pops exactly when the pull time has elapsed, just before the snap starts.
            _shopCardInformationUI.ShopCardInformationCard.Pop();

            _audioManager.PlaySFX(PopSFX);
            Sequence snapSequence = DOTween.Sequence();
            snapSequence.Append(transform.DOMoveY(snapEndYPosition, SnapTime).SetEase(Ease.OutExpo));
            snapSequence.Join(transform.DOScaleY(startYScale, BounceTime).SetEase(Ease.OutBounce));
            snapSequence.Join(transform.DOScaleX(startXScale, BounceTime).SetEase(Ease.OutBounce));

            // Waits for the longer of the two durations so both the move and the bounce finish;
            // with defaults that is max(0.4, 0.2) = 0.4 seconds.
            yield return new WaitForSeconds(Math.Max(BounceTime, SnapTime));

            if (OnPoppedOffCard != null)
            {
                OnPoppedOffCard();
            }
        }

        private IEnumerator DoSpawnContentsSequence(Action onContentItemSpawned = null, Action onContentItemAnimationComplete = null, Action onCompleteCallback = null)
        {
            // Scale is captured before any scale-out shrinks the pack to zero, so spawned items
            // start at the pack's size.
            Vector3 scale = transform.localScale;
            if (ShopPack.IsComposite)
            {
                yield return new WaitForSeconds(WaitTime);
                yield return StartCoroutine(DoScaleOut());
                yield return StartCoroutine(DoSpawnCompositeContentPackItems(scale, onContentItemSpawned, onContentItemAnimationComplete));
            }
            else
            {
                // A single-content pack hides its image at once instead of scaling out, because
                // the spawned item appears in the same place.
                _image.enabled = false;
                yield return StartCoroutine(DoSpawnSingleContentPackItem(scale, onContentItemSpawned, onContentItemAnimationComplete));
            }

            // Shows the card's item image again at zero duration, then calls back and destroys the
            // pack.
            _shopCardInformationUI.ShopCardInformationCard.FadeItemImage(true, 0);
            if (onCompleteCallback != null)
            {
                onCompleteCallback();
            }
            Destroy(gameObject);
        }

        private IEnumerator DoSpawnCompositeContentPackItems(Vector3 scale, Action onContentItemSpawned = null, Action onContentItemAnimationComplete = null)
        {
            PurchaseItem item = null;
            for (int i = 0; i < ShopPack.ContentList.Count; i++)
            {
                ItemInfoInstance content = ShopPack.ContentList[i];
                // Skipped entries still advance i, which keeps the receipt index below in step
                // with ContentList.
                if(content.ItemType == ItemType.None || content.ItemType == ItemType.FCMSubscription)
                {
                    continue;
                }

                item = _purchaseItemFactory.Create(content, this, scale, _image.sprite);

                if (onContentItemSpawned != null)
                {
                    onContentItemSpawned();
                }

                // Copied into a loop-local variable so each completion callback keeps its own
                // receipt.
                TransactionReceiptInstance receipt = acquiredItemsReceipts[i];

                item.AnimateInToStorage(() =>
                {
                    if (content.ItemType == ItemType.GenericCurrency)
                    {
                        _currencyFeedbackManager.OnCurrencyFeedback(receipt);
                    }

                    if (onContentItemAnimationComplete != null)
                    {
                        onContentItemAnimationComplete();
                    }
                });

                // The next item spawns once this one has scaled in, paused and had MultiItemDelay
                // of its fly-out. With defaults that is 0.33 + 1 + 0.5 = 1.83 seconds, so fly-outs
                // overlap the next scale-in.
                yield return new WaitForSeconds(item.AnimateInTime + item.PauseDuration + MultiItemDelay);
            }

            // item is still null when every entry was skipped. Otherwise the wait covers the rest
            // of the last item's fly-out, 0.5 − 0.5 = 0 seconds with defaults.
            if(item != null)
            {
                yield return new WaitForSeconds(item.AnimateToTargetTime - MultiItemDelay);
            }
        }

        private IEnumerator DoSpawnSingleContentPackItem(Vector3 scale, Action onContentItemSpawned = null, Action onContentItemAnimationComplete = null)
        {
            // Only the first content and the first receipt are used. The item flies straight out
            // without its own scale-in because the pack was already visible where it spawns.
            PurchaseItem item = _purchaseItemFactory.Create(ShopPack.ContentList[0], this, scale, _image.sprite);

            if (onContentItemSpawned != null)
            {
                onContentItemSpawned();
            }

            item.AnimateToStorage(() =>
            {
                if(ShopPack.ContentList[0].ItemType == ItemType.GenericCurrency)
                {
                    _currencyFeedbackManager.OnCurrencyFeedback(acquiredItemsReceipts[0]);
                }

                if (onContentItemAnimationComplete != null)
                {
                    onContentItemAnimationComplete();
                }
            });

            // Matches the item's own pause plus fly-out, 1 + 0.5 = 1.5 seconds with defaults.
            yield return new WaitForSeconds(item.PauseDuration + item.AnimateToTargetTime);
        }
        #endregion

        public class Factory : Zenject.Factory<PurchasedShopPack>
        {
            private ShopCardInformationUI _shopCardInformationUI;
            private ResourceManager _resourceManager;

            [Inject]
            private void Initialize(ShopCardInformationUI shopCardInformationUI,
                ResourceManager resourceManager)
            {
                _shopCardInformationUI = shopCardInformationUI;
                _resourceManager = resourceManager;
            }

            /// <summary>
            /// Size, scale and position come from the info card.
            /// </summary>
            public PurchasedShopPack Create(ShopCard activeCard, Transform parent, IList<TransactionReceiptInstance> acquiredItemsReceipts)
            {
                // Size, scale and position are copied from the info card so the new pack sits
                // exactly over the card's image.
                PurchasedShopPack purchasedShopPack = Create();
                RectTransform rectTransform = purchasedShopPack.transform as RectTransform;
                purchasedShopPack.transform.SetParent(parent, false);
                rectTransform.sizeDelta = _shopCardInformationUI.ShopCardInformationCard.ImageSizeDelta;
                purchasedShopPack.transform.localScale = _shopCardInformationUI.ShopCardInformationCard.Scale;
                purchasedShopPack.transform.position = _shopCardInformationUI.ShopCardInformationCard.ImageMiddle.position;
                purchasedShopPack.Sprite = activeCard.PackContentSprite;
                purchasedShopPack.ShopPack = activeCard.ShopPackData;
                purchasedShopPack.acquiredItemsReceipts = acquiredItemsReceipts;
                return purchasedShopPack;
            }

            /// <summary>
            /// The sprite comes from ImagePath when one is set. Otherwise a composite pack uses its
            /// first content's ItemID and a single pack uses its own ID.
            /// </summary>
            public PurchasedShopPack Create(ShopPackData shopPack, Vector3 startScale, Vector3 spawnPosition, Transform parent, IList<TransactionReceiptInstance> acquiredItemsReceipts)
            {
                PurchasedShopPack purchasedShopPack = Create();
                purchasedShopPack.transform.SetParent(parent, false);
                purchasedShopPack.transform.position = spawnPosition;
                purchasedShopPack.transform.localScale = startScale;
                if (string.IsNullOrEmpty(shopPack.ImagePath))
                {
                    if (shopPack.IsComposite)
                    {
                        ItemInfoInstance item = shopPack.ContentList[0];
                        _resourceManager.GetSpriteForID(item.ItemID, purchasedShopPack._image);
                    }
                    else
                    {
                        _resourceManager.GetSpriteForID(shopPack.ID, purchasedShopPack._image);
                    }
                }
                else
                {
                    purchasedShopPack.Sprite = Resources.Load<Sprite>(shopPack.ImagePath);
                }

                purchasedShopPack.ShopPack = shopPack;
                purchasedShopPack.acquiredItemsReceipts = acquiredItemsReceipts;
                return purchasedShopPack;
            }

            /// <summary>
            /// Same placement and sprite rules as the ShopPackData overload, reading the data
            /// through the instance's ShopPackData.
            /// </summary>
            public PurchasedShopPack Create(ShopItemInstance shopPack, Vector3 startScale, Vector3 spawnPosition, Transform parent, IList<TransactionReceiptInstance> acquiredItemsReceipts)
            {
                PurchasedShopPack purchasedShopPack = Create();
                purchasedShopPack.transform.SetParent(parent, false);
                purchasedShopPack.transform.position = spawnPosition;
                purchasedShopPack.transform.localScale = startScale;
                if (string.IsNullOrEmpty(shopPack.ShopPackData.ImagePath))
                {
                    if (shopPack.ShopPackData.IsComposite)
                    {
                        ItemInfoInstance item = shopPack.ShopPackData.ContentList[0];
                        _resourceManager.GetSpriteForID(item.ItemID, purchasedShopPack._image);
                    }
                    else
                    {
                        _resourceManager.GetSpriteForID(shopPack.ShopPackData.ID, purchasedShopPack._image);
                    }
                }
                else
                {
                    purchasedShopPack.Sprite = Resources.Load<Sprite>(shopPack.ShopPackData.ImagePath);
                }

                purchasedShopPack.ShopPack = shopPack.ShopPackData;
                purchasedShopPack.acquiredItemsReceipts = acquiredItemsReceipts;
                return purchasedShopPack;
            }
        }
    }
}
