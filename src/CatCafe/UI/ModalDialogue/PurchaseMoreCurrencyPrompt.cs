/*
 * Shows a modal prompt that more of a currency is needed and, when accepted, opens the shop for
 * that currency. SetModalDialogueFields fills the localized title and description with the
 * localized currency name and subscribes to the dialogue's dismissal. The dismissal handler opens
 * the shop on acceptance and then unsubscribes.
 */
using CatCafe.Enums;
using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.UI.ModalDialogue
{
    public class PurchaseMoreCurrencyPrompt : ModalDialoguePanel
    {
        private LocalizationManager _localizationManager;
        private ResourceManager _resourceManager;
        private MenuManager _menuManager;

        private PurchaseMoreCurrencyBase _purchaseMoreCurrencyBase;
        
        [Inject]
        private void Initialize(LocalizationManager localizationManager, ResourceManager resourceManager,
                                MenuManager menuManager)
        {
            _localizationManager = localizationManager;
            _resourceManager = resourceManager;
            _menuManager = menuManager;
        }

        private void Awake()
        {
            GetReferences();
            AnimationSpeed = 7.0f;
        }

        protected override void GetReferences()
        {
            base.GetReferences();
        }

        public override void SetModalDialogueFields(ModalDialogueBase modalDialogue)
        {
            base.SetModalDialogueFields(modalDialogue);

            modalDialogue.OnDialogueDismissed += HandleDialogueDismissed;

            // The fields below read Title, Description and Currency from this cast dialogue.
            _purchaseMoreCurrencyBase = modalDialogue as PurchaseMoreCurrencyBase;

            // Despite their names, these hold localized format strings; {0} in each is replaced
            // with the currency name, so "Need more {0}" with "Gems" becomes "Need more Gems".
            string titleKey = _localizationManager.GetString(_purchaseMoreCurrencyBase.Title);
            string descriptionKey = _localizationManager.GetString(_purchaseMoreCurrencyBase.Description);
            //Get the localization key for the item

            string currencyKey = _resourceManager.GetLocalizationKeyForItemOrCurrency(null, ItemType.Cats, _purchaseMoreCurrencyBase.Currency);
            var currencyString = _localizationManager.GetString(currencyKey);
            _titleText.text = string.Format(titleKey, currencyString);
            _genericDescriptionText.text = string.Format(descriptionKey, currencyString);
        }


        private void HandleDialogueDismissed(bool accepted)
        {
            if (accepted)
            {
                _menuManager.OpenShop(_resourceManager.GetShopPackTypeFromCurrency(_purchaseMoreCurrencyBase.Currency));
            }
            // Unsubscribing on every dismissal, accepted or not, keeps the handler from running
            // again for the same dialogue.
            _purchaseMoreCurrencyBase.OnDialogueDismissed -= HandleDialogueDismissed;
        }


    }
}
