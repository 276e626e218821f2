/*
 * Shows an error dialogue when an in-app purchase fails. It listens to ShopManager's failure
 * event, maps the error code to a message key and opens an error modal with a shared localized
 * title.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using UPlatform;
using CatCafe.Managers;
using CatCafe.Events;
using CatCafe.Enums;

namespace CatCafe.UI
{
    public class FailedPurchaseUI : MonoBehaviour
    {
        private const string ERROR_TITLE = "SHOP_ERROR_TITLE";
        /// <summary>
        /// Maps each handled purchase error to its localization key. An error missing from this
        /// table opens no dialogue at all.
        /// </summary>
        private static readonly Dictionary<IAPErrors, string> ERROR_MESSAGES = new Dictionary<IAPErrors, string>
        {
            { IAPErrors.InvalidReceipt, "PURCHASE_ERROR_INVALID_RECEIPT" },
            { IAPErrors.ProductUnavailable, "PURCHASE_ERROR_PRODUCT_UNAVAILABLE" },
            { IAPErrors.PurchasePending, "PURCHASE_ERROR_PURCHASE_PENDING" },
            { IAPErrors.PurchasingUnavailable, "PURCHASE_ERROR_PURCHASING_UNAVAILABLE" },
            { IAPErrors.StoreNotInitialised, "PURCHASE_ERROR_STORE_NOT_INITIALISED" },
            { IAPErrors.UnknownError, "PURCHASE_ERROR_UNKNOWN_ERROR" },
            { IAPErrors.TransportError, "PURCHASE_ERROR_TRANSPORT_ERROR" }
        };

        private ShopManager _shopManager = null;
        private ModalDialogueManager _modalDialogueManager = null;
        private LocalizationManager _localizationManager = null;

        [Inject]
        private void Initialize(ShopManager shopManager, ModalDialogueManager modalDialogueManager, LocalizationManager localizationManager)
        {
            _shopManager = shopManager;
            _modalDialogueManager = modalDialogueManager;
            _localizationManager = localizationManager;

            _shopManager.OnIAPPurchaseFailed += _shopManager_OnIAPPurchaseFailed;
        }

        private void _shopManager_OnIAPPurchaseFailed(object sender, IAPFailedEventArgs e)
        {
            // Title and message are fetched from the localization manager when the failure
            // happens, so they follow the language current at that moment.
            if (ERROR_MESSAGES.ContainsKey(e.IAPError))
            {
                string title = _localizationManager.GetString(ERROR_TITLE);
                string message = _localizationManager.GetString(ERROR_MESSAGES[e.IAPError]);
                _modalDialogueManager.CreateModalDialogueWithTitleAndDescriptionAndDeniability(title, message, false, ModalDialogueType.Error, null, string.Empty, 0.2f);
            }
        }
    }
}
