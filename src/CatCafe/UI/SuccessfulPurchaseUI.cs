/*
 * Reacts to each ShopManager purchase completion by playing a purchased-pack animation and, for
 * real-money packs, a sound and a thank-you notification. The event carries either a shop item
 * instance or a pack ID, which is looked up in the shop pack database. Each case has its own
 * ShowPurchaseAnimation overload. When the animation ends and the shop information panel is still
 * active, the panel's owned count is refreshed. Any cats in the pack are then unlocked, after the
 * open modal and the panel are closed.
 */
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Instances;
using CatCafe.Managers;
using Runaway.Extensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace CatCafe.UI
{
    /// <summary>
    /// A class that spawns PurchasedShopPacks UI objects when a purchase is successful.
    /// </summary>
    public class SuccessfulPurchaseUI : MonoBehaviour
    {
        /// <summary>
        /// Localisation keys for the thank-you dialogue's title and description.
        /// </summary>
        private const string THANKS_TITLE = "SHOP_THANKS_TITLE";
        private const string THANKS_DESCRIPTION = "SHOP_THANKS_DESCRIPTION";

        [Tooltip("RectTransform that marks where items will be spawned")] public RectTransform Spawn;

        [Header("Audio")]
        public AudioEvent ThanksModalSpawnSFX;

        private ShopManager _shopManager;
        private DataManager _dataManager;
        private PurchasedShopPack.Factory _purchasedShopPackFactory;
        private ModalDialogueManager _modalDialogueManager;
        private ShopCardInformationUI _shopCardInformationUI;
        private LocalizationManager _localizationManager;
        private AudioManager _audioManager;
        private CatManager _catManager;

        /// <summary>
        /// Called by Zenject to instantiate this object and inject dependencies
        /// </summary>
        /// <param name="purchasedShopPackFactory">The purchased shop pack factory</param>
        [Inject]
        private void Initialize(
            ShopManager shopManager,
            DataManager dataManager,
            ModalDialogueManager modalDialogueManager,
            ShopCardInformationUI shopCardInformationUI,
            PurchasedShopPack.Factory purchasedShopPackFactory,
            LocalizationManager localizationManager,
            AudioManager audioManager,
            CatManager catManager)
        {
            _shopManager = shopManager;
            _dataManager = dataManager;
            _modalDialogueManager = modalDialogueManager;
            _shopCardInformationUI = shopCardInformationUI;
            _purchasedShopPackFactory = purchasedShopPackFactory;
            _localizationManager = localizationManager;
            _audioManager = audioManager;
            _catManager = catManager;

            // The handler is attached once, at injection.
            _shopManager.OnPurchaseComplete += _shopManager_OnPurchaseComplete;
        }

        private void _shopManager_OnPurchaseComplete(object sender, ShopEventArgs e)
        {
            // Both branches do the same work; only the source of the pack data differs: the
            // carried instance, or a database lookup by e.PackID.
            if (e.PackInstance != null)
            {
                ShowPurchaseAnimation(e.PackInstance, e.AcquiredItemsReceipts);

                // Only purchases priced in real currency get the sound and the thank-you dialogue,
                // which opens as a notification with a 0.2 second animation.
                if (e.PackInstance.ShopPackData.PriceCurrency == Currency.RealCurrency)
                {
                    //Give thanks!
                    string title = _localizationManager.GetString(THANKS_TITLE);
                    string description = _localizationManager.GetString(THANKS_DESCRIPTION);

                    _audioManager.PlaySFX(ThanksModalSpawnSFX);
                    _modalDialogueManager.CreateModalDialogueWithTitleAndDescriptionAndDeniability(title, description, false,
                        ModalDialogueType.Notification, null, string.Empty, animationDuration: .2f);
                }
            }
            else
            {
                ShopPackData shopPack = _dataManager.ShopPackDB.GetByID(e.PackID);

                ShowPurchaseAnimation(shopPack, e.AcquiredItemsReceipts);

                if (shopPack.PriceCurrency == Currency.RealCurrency)
                {
                    //Give thanks!
                    string title = _localizationManager.GetString(THANKS_TITLE);
                    string description = _localizationManager.GetString(THANKS_DESCRIPTION);

                    _audioManager.PlaySFX(ThanksModalSpawnSFX);
                    _modalDialogueManager.CreateModalDialogueWithTitleAndDescriptionAndDeniability(title, description, false,
                        ModalDialogueType.Notification, null, string.Empty, animationDuration: .2f);
                }
            }
        }

        private void ShowPurchaseAnimation(ShopPackData shopPack, IList<TransactionReceiptInstance> acquiredItemsReceipts)
        {
            PurchasedShopPack purchasedShopPack;

            // The card open in the information panel becomes the animation source when it shows
            // this same pack by ID and the pack type is not FCM. Otherwise a fresh card is spawned
            // at Spawn's position with unit scale.
            if (_shopCardInformationUI.StaticCard != null
                && _shopCardInformationUI.StaticCard.ShopPackID == shopPack.ID
                && shopPack.PackType != ShopPackType.FCM)
            {
                //Animating a card make from the view information card
                purchasedShopPack = _purchasedShopPackFactory.Create(_shopCardInformationUI.StaticCard, transform, acquiredItemsReceipts);
            }
            else
            {
                //Animating regular card from shop
                purchasedShopPack = _purchasedShopPackFactory.Create(shopPack, Vector3.one, Spawn.position, transform, acquiredItemsReceipts);
            }

            // Only the last callback is supplied. It fires when the sequence ends and passes this
            // pack to OnPurchaseCompleteCallback.
            purchasedShopPack.PurchaseSequence(null, null, null, () =>
            {
                OnPurchaseCompleteCallback(purchasedShopPack);
            });
        }

        private void ShowPurchaseAnimation(ShopItemInstance shopPack, IList<TransactionReceiptInstance> acquiredItemsReceipts)
        {
            PurchasedShopPack purchasedShopPack;

            // The same choice as the ShopPackData overload, but the panel's card is matched by
            // instance reference instead of by pack ID.
            if (_shopCardInformationUI.StaticCard != null
                && _shopCardInformationUI.StaticCard.ShopItemInstance == shopPack
                && shopPack.ShopPackData.PackType != ShopPackType.FCM)
            {
                //Animating a card make from the view information card
                purchasedShopPack = _purchasedShopPackFactory.Create(_shopCardInformationUI.StaticCard, transform, acquiredItemsReceipts);
            }
            else
            {
                //Animating regular card from shop
                purchasedShopPack = _purchasedShopPackFactory.Create(shopPack, Vector3.one, Spawn.position, transform, acquiredItemsReceipts);
            }

            purchasedShopPack.PurchaseSequence(null, null, null, () =>
            {
                OnPurchaseCompleteCallback(purchasedShopPack);
            });
        }

        private void OnPurchaseCompleteCallback(PurchasedShopPack purchasedShopPack)
        {
            // Nothing happens unless the information panel exists and is active in the hierarchy
            // when the animation ends.
            if (_shopCardInformationUI != null && _shopCardInformationUI.ShopCardInformationCard != null && _shopCardInformationUI.gameObject.activeInHierarchy)
            {
                _shopCardInformationUI.ShopCardInformationCard.RefreshQuantityOwned();
                // Only the cat entries of the pack's content list are collected; with none, the
                // panel stays open after the refresh.
                List<ItemInfoInstance> cats = purchasedShopPack.ShopPack.ContentList.Where(i => i.ItemType == ItemType.Cats).ToList();
                if (cats != null && cats.Any())
                {
                    _modalDialogueManager.CloseModalDialogue(true);
                    _shopCardInformationUI.Hide();

                    // Each cat's data is fetched from the cat database by its item ID, and a new
                    // CatInstance built from it is unlocked with feedback.
                    foreach (ItemInfoInstance cat in cats)
                    {
                        CatItemData data = _dataManager.CatsDB.GetByID(cat.ItemID);
                        _catManager.UnlockPremiumCatAndDoFeedback(new CatInstance(data));
                    }
                }
            }
        }
    }
}
