/*
 * Builds dialogue objects of several kinds and adds them to the ModalDialogueController's queue,
 * which shows them and closes the current one on request. Most methods only construct and enqueue.
 * Customer bio dialogues are dropped when a bio is already queued or showing. A level-up dialogue
 * also deselects every menu button and hides the scroll view windows. The shortcut methods fix the
 * dialogue type and deniability and forward to the general title-and-description method. Opening a
 * bio panel, signalled through OnCustomerBioPanelOpened, sends a statistics event carrying the
 * customer's name.
 */
using System.Collections.Generic;
using CatCafe.UI;
using CatCafe.UI.CustomerBio;
using CatCafe.UI.ModalDialogue;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.UI.RatePrompt;
using CatCafe.UIControllers;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class ModalDialogueManager
    {
        public delegate void OnCustomerBioPanelOpenedHandler(CustomerBioPanel bioPanel);

        /// <summary>
        /// Not invoked in this class. Initialise attaches the statistics handler, and whoever
        /// invokes the delegate triggers that event.
        /// </summary>
        public OnCustomerBioPanelOpenedHandler OnCustomerBioPanelOpened;

        ModalDialogueController _modalDialogueController;
        ItemSelectionScrollViewManager _scrollViewManager;
        MenuManager _menuManager;
        StatisticsManager _statsManager;
        CustomerManager _customerManager;

        /*
         * Setup
         */

        [Inject]
        public void Initialise(ModalDialogueController modalDialogueController, ItemSelectionScrollViewManager scrollViewManager, MenuManager menuManager, StatisticsManager statsManager, CustomerManager customerManager)
        {
            _modalDialogueController = modalDialogueController;
            _scrollViewManager = scrollViewManager;
            _menuManager = menuManager;
            _statsManager = statsManager;
            _customerManager = customerManager;

            OnCustomerBioPanelOpened += HandleCustomerBioPanelOpened;
        }

        void HandleCustomerBioPanelOpened(CustomerBioPanel bioPanel)
        {
            // The event carries one parameter, CustomerName, resolved from the panel's customer
            // through CustomerManager.
            var parameters = new Dictionary<string, string>
                {{"CustomerName", _customerManager.GetCustomerName(bioPanel.CustomerInstance)}};
            _statsManager.SendEvent(TrackedEvent.BioOpened, parameters);
        }

        /* 
         * Pass in all the required information needed for a modal dialogue and then
         * add it to the modaldialogue queue to be shown on the screen
         */
        public void CreateModalDialogueWithTitleAndDescriptionAndDeniability(string title, string description, bool canDeny, ModalDialogueType type, OnDialogueDismissedHandler onDialogueDismissedHandler, string description2 = "", float animationDuration = 0.2f)
        {
            // The constructor takes animationDuration before description2, the reverse of this
            // method's parameter order.
            ModalDialogueBase newModalDialogueDialogue = new ModalDialogueBase(title, description, canDeny, type, onDialogueDismissedHandler, animationDuration, description2);

            _modalDialogueController.AddModalDialogueToQueue(newModalDialogueDialogue);
        }
        
        public void CreateCustomerBioDialogue(CustomerInstance customer, string name, string ethnicity, string age, string occupation, ModalDialogueType type, OnDialogueDismissedHandler onDialogueDismissedHandler, float animationDuration = 0.2f)
        {
            _modalDialogueController.ContainsOrIsShowingDialogueOfType<CustomerBioBase>();

            // Both bio methods check for the same CustomerBioBase type, so a VIP bio is also
            // blocked while a regular one is queued or showing. The request is dropped, not
            // deferred.
            bool isCurrentlyShowingABio = _modalDialogueController.ContainsOrIsShowingDialogueOfType<CustomerBioBase>();

            if (!isCurrentlyShowingABio)
            {
                CustomerBioBase newBioDialogue = new CustomerBioBase(customer, name, ethnicity, age, occupation, type, onDialogueDismissedHandler, animationDuration);

                _modalDialogueController.AddModalDialogueToQueue(newBioDialogue);
            }
        }

        public void CreateVIPCustomerBioDialogue(CustomerInstance customer, string name, string ethnicity, string age, string occupation, string[] descriptions, ModalDialogueType type, OnDialogueDismissedHandler onDialogueDismissedHandler, float animationDuration = 0.2f)
        {
            _modalDialogueController.ContainsOrIsShowingDialogueOfType<CustomerBioBase>();

            bool isCurrentlyShowingABio = _modalDialogueController.ContainsOrIsShowingDialogueOfType<CustomerBioBase>();

            if (!isCurrentlyShowingABio)
            {
                // Uses the constructor overload with a descriptions array; otherwise identical to
                // CreateCustomerBioDialogue.
                CustomerBioBase newBioDialogue = new CustomerBioBase(customer, name, ethnicity, age, occupation, descriptions, type, onDialogueDismissedHandler, animationDuration);

                _modalDialogueController.AddModalDialogueToQueue(newBioDialogue);
            }
        }

        /*
         * Pass in the required information for a levelup modal dialogue - then add it to the
         * queue to be displayed when required
         */
        public void CreateLevelUpDialogue(string level, string description, Sprite cashSprite, string cashAmountAndDescription, Sprite itemEarnedSprite, string itemEarnedName, Sprite extraTypeUnlocked, string extraTypeName, ModalDialogueType modalType, OnDialogueDismissedHandler onDialogueDismissed)
        {
            LevelUpModalBase levelUpModalDialogue = new LevelUpModalBase(level, description, cashSprite, cashAmountAndDescription, itemEarnedSprite, itemEarnedName, extraTypeUnlocked, extraTypeName, modalType, onDialogueDismissed);

            // Enqueued first. Then every managed menu is closed through DeselectAllButtons, and
            // the scroll view windows are hidden.
            _modalDialogueController.AddModalDialogueToQueue(levelUpModalDialogue);
            //hide anything up
            _menuManager.DeselectAllButtons();
            _scrollViewManager.HideAllWindows();
        }

        public void CreateGoalHelpModalDialogue(GoalType _type, OnDialogueDismissedHandler onDialogueDismissedHandler)
        {
            // Always typed GoalHelp; only the goal type and dismissal handler vary.
            ModalGoalHelpBase goalHelpModalDialogue = new ModalGoalHelpBase(_type, ModalDialogueType.GoalHelp, onDialogueDismissedHandler);

            _modalDialogueController.AddModalDialogueToQueue(goalHelpModalDialogue);
        }

        /*
         * Shortcut methods to show other types of modal dialogue
         */
        public void CreateAlertDialogue(string title, string description, OnDialogueDismissedHandler onDialogueDismissedHandler)
        {
            // Alerts cannot be denied and use the Error type, with an empty second description and
            // the default 0.2 second animation.
            CreateModalDialogueWithTitleAndDescriptionAndDeniability(title, description, false, ModalDialogueType.Error, onDialogueDismissedHandler);
        }

        public void CreateNotificationDialogue(string title, string description, bool canDeny = false, OnDialogueDismissedHandler onDialogueDismissedHandler = null, string description2 = "")
        {
            // Defaults are canDeny false, no dismissal handler and an empty second description.
            CreateModalDialogueWithTitleAndDescriptionAndDeniability(title, description, canDeny, ModalDialogueType.Notification, onDialogueDismissedHandler, description2);
        }

        public void CreateErrorViewerDialogue(string title, string description, bool canDeny, OnDialogueDismissedHandler onDialogueDismissedHandler)
        {
            // ErrorViewer type, with deniability left to the caller.
            CreateModalDialogueWithTitleAndDescriptionAndDeniability(title, description, canDeny, ModalDialogueType.ErrorViewer, onDialogueDismissedHandler);
        }

        public void CreateRatePromptDialogue(RatePromptDialogStage stage, OnDialogueDismissedHandler onDialogueDismissedHandler)  
        {
            // Stage and handler go straight to the rate prompt object, and no dialogue type is
            // passed here.
            RatePromptDialogBase ratePromptDialog = new RatePromptDialogBase(stage, onDialogueDismissedHandler);

            _modalDialogueController.AddModalDialogueToQueue(ratePromptDialog);
        }
        
        public void CreateSnapshotSharePrompt(string photoSaveLocation, SnapshotCameraSize size)
        {
            // Takes no dismissal handler.
            SnapshotShareBase snapshotShare = new SnapshotShareBase(photoSaveLocation, size);

            _modalDialogueController.AddModalDialogueToQueue(snapshotShare);
        }

        public void CreatePurchaseMoreCurrencyPrompt(Currency currency)
        {
            // Fixed title and description strings, canDeny true and no dismissal handler; only the
            // currency varies.
            PurchaseMoreCurrencyBase purchaseMoreCurrencyPopup = new PurchaseMoreCurrencyBase("NOT_ENOUGH_CURRENCY_TITLE", "NOT_ENOUGH_CURRENCY_DESCRIPTION", true, ModalDialogueType.PurchaseMoreCurrencyPrompt, null, currency);
            _modalDialogueController.AddModalDialogueToQueue(purchaseMoreCurrencyPopup);
        }

        /*
        * Simple method to close the current dialogue and pass back if the user accepted or denied
        */
        public void CloseModalDialogue(bool accepted)
        {
            // Passes the accepted flag to the controller, which closes whichever dialogue is
            // current.
            _modalDialogueController.TriggerCloseOfCurrentDialogue(accepted);
        }
    }
}
