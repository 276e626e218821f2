/*
 * Drives a membership panel that shows one of three views, chosen from the membership state
 * reported by FCMManager, and sends buy and renew taps to ShopManager. Zenject injects the
 * managers. The panel then hooks the manager's day-tick, status-change and end events, registers a
 * back-button handler and looks up its child widgets by path. RefreshPanel chooses the view and
 * fills the reward amounts and price label. It runs on Start, on each show, and whenever the
 * manager reports a day tick or a status change. A reward cat preview appears only while the
 * player lacks that cat, and the flag set at that point lets OnDismissedHandler play the unlock
 * feedback once the cat is owned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UIControllers;
using CatCafe.Instances;
using DG.Tweening;
using Newtonsoft.Json;

using CatCafe.Localization;
using Runaway.Extensions;
using Zenject;
using CatCafe.UI.UIButton;
namespace CatCafe.UI
{
    public class FuristasClubMembershipPanel : UIBehaviour {

        // SETUP VIEW
        Transform         _buttonsRoot;
        /// <summary>
        /// The buy and renew buttons share the Buttons root, and each view shows at most one of
        /// them.
        /// </summary>
        CustomButton      _buyButton;
        CustomButton      _renewButton;
        Transform         _instantCurrencyRoot;
        Transform         _dailyCurrencyRoot;
        Transform         _catPreviewRoot;
        Transform         _otherPerksRoot;
        Transform         _membershipPrice;
        Transform         _daysLeft;
        Transform         _exclusiveLabel;
        Text              _title;
        LocalizedText     _localizedTitle;
        Text              _description;
        LocalizedText     _localizedDescription;
        Image             _catPortrait;
        Text              _catName;
        LocalizedText     _localizedCatName;
        Text              _membershipPriceWords;
        LocalizedText     _localizedMembershipPriceWords;
        Text              _membershipPriceAmount;
        Text              _daysLeftWords;
        LocalizedText     _localizedDaysLeftWords;
        Text              _daysLeftAmount;
        Image             _instant1Image;
        Text              _instant1Text;
        Image             _instant2Image;
        Text              _instant2Text;
        Image             _instant3Image;
        Text              _instant3Text;
        Image             _daily1Image;
        Text              _daily1Text;
        Image             _daily2Image;
        Text              _daily2Text;
        Image             _daily3Image;
        Text              _daily3Text;

        /// <summary>
        /// Managers arrive through Initialize, so none of them is set before Zenject injection
        /// runs.
        /// </summary>
        FCMManager        _fcmManager;
        AudioManager      _audioManager;
        FuristasClubMemberController    _fcmController;
        CatManager        _catManager;
        WorldManager      _worldManager;
        ResourceManager   _resourceManager;
        LocalizationManager  _localizationManager;
        DataManager       _dataManager;
        ItemManager       _itemManager;
        ShopManager       _shopManager;
        BackButtonManager       _backButtonManager;

        // ASSETS & REFERENCES

        public float          OffScreenScale;
        public float          OnScreenScale = 1;
        public float          AnimationSpeed = 5;

        /// <summary>
        /// These lists are rebuilt in GetReferences with three entries each, in Perk1 to Perk3
        /// order, so reward index i maps to the widget PerkN where N is i plus one.
        /// </summary>
        List<Image>           _instantImages = new List<Image>();
        List<Text>            _instantTexts  = new List<Text>();
        List<Image>           _dailyImages   = new List<Image>();
        List<Text>            _dailyTexts    = new List<Text>();

        /// <summary>
        /// Used for both the purchase call and the ShopPackDB lookup that supplies the normal and
        /// discount SKUs.
        /// </summary>
        public readonly string PurchaseFCMShopPackID = "FCMSubscription";
        public readonly string PurchaseFCMShopPackDiscountID = "FCMSubscription_discount";

        // IMPLEMENTATION
        [Inject]
        void Initialize(FCMManager fCMManager, AudioManager audioManager, FuristasClubMemberController fcmController, CatManager catManager, WorldManager worldManager, ResourceManager resourceManager, LocalizationManager localizationManager, DataManager dataManager, ItemManager itemManager, ShopManager shopManager, BackButtonManager backButtonManager) {
            _fcmManager = fCMManager;
            _audioManager = audioManager;
            _fcmController = fcmController;
            _catManager = catManager;
            _worldManager = worldManager;
            _resourceManager = resourceManager;
            _localizationManager = localizationManager;
            _dataManager = dataManager;
            _itemManager = itemManager;
            _shopManager = shopManager;
            _backButtonManager = backButtonManager;

            // Day ticks and status changes trigger a full refresh, while the end event reopens the
            // panel through the controller.
            _fcmManager.OnFCMDayTickOver        += HandleFCMDayTickOver;
            _fcmManager.OnFCMEnded              += HandleFCMEnded;
			_fcmManager.OnFCMStatusChanged      += HandleFCMStatusChanged;

            // Registers the handler under the key "FCMPanel" with the value 200 passed alongside
            // it.
            backButtonManager.AddBackButtonAction("FCMPanel", HandleBackButtonAction, 200);

            // References are resolved here rather than in Awake, so they are ready once injection
            // has run and before Start calls RefreshPanel.
            GetReferences();
        }

        void Awake() {

        }

        /// <summary>
        /// Gets references to UI gameobjects
        /// </summary>
        void GetReferences() {
            // Every lookup below is relative to the Container child, so renaming or moving a child
            // in the hierarchy breaks the matching lookup.
            var container = transform.SearchForNamedChild("Container");
            _buttonsRoot             = container.SearchForNamedChild("Buttons");
            _buyButton               = _buttonsRoot.SearchForNamedChild<CustomButton>("BuySubscription");
            _renewButton             = _buttonsRoot.SearchForNamedChild<CustomButton>("Renew");
            _instantCurrencyRoot     = container.SearchForNamedChild("InstantCurrencyRoot");
            _dailyCurrencyRoot       = container.SearchForNamedChild("DailyCurrencyRoot");
            _catPreviewRoot          = container.SearchForNamedChild("CatPreview");
            _otherPerksRoot          = container.SearchForNamedChild("OtherPerks");
            _membershipPrice         = container.SearchForNamedChild("MembershipPrice");
            _daysLeft                = container.SearchForNamedChild("DaysLeft");
            _exclusiveLabel          = container.SearchForNamedChild("FCMLabel");
            _title                   = container.SearchForNamedChild<Text>("Title");
            _localizedTitle          = _title.GetComponent<LocalizedText>();
            _description             = container.SearchForNamedChild<Text>("Description");
            _localizedDescription    = _description.GetComponent<LocalizedText>();

            _catPortrait             = _catPreviewRoot.SearchForNamedChild<Image>("CatPortrait");
            _catName                 = _catPreviewRoot.SearchForNamedChild<Text>("CatNamePlate/Text");
            _localizedCatName        = _catName.GetComponent<LocalizedText>();

            _membershipPriceWords    = _membershipPrice.SearchForNamedChild<Text>("Words");
            _localizedMembershipPriceWords = _membershipPriceWords.GetComponent<LocalizedText>();
            _membershipPriceAmount   = _membershipPrice.SearchForNamedChild<Text>("Price");

            _daysLeftWords           = _daysLeft.SearchForNamedChild<Text>("Words");
            _localizedDaysLeftWords  = _daysLeftWords.GetComponent<LocalizedText>();
            _daysLeftAmount          = _daysLeft.SearchForNamedChild<Text>("Days");



            // Instant and daily perks use the same child names, so only the root searched tells
            // them apart.
            var instantRewardsRoot = container.SearchForNamedChild("InstantCurrencyRoot/Icons");
            var dailyRewardsRoot   = container.SearchForNamedChild("DailyCurrencyRoot/Icons");
            _instant1Image = instantRewardsRoot.SearchForNamedChild<Image>("Perk1/Icon");
            _instant1Text  = instantRewardsRoot.SearchForNamedChild<Text>("Perk1/Value");
            _instant2Image = instantRewardsRoot.SearchForNamedChild<Image>("Perk2/Icon");
            _instant2Text  = instantRewardsRoot.SearchForNamedChild<Text>("Perk2/Value");
            _instant3Image = instantRewardsRoot.SearchForNamedChild<Image>("Perk3/Icon");
            _instant3Text  = instantRewardsRoot.SearchForNamedChild<Text>("Perk3/Value");
            _daily1Image = dailyRewardsRoot.SearchForNamedChild<Image>("Perk1/Icon");
            _daily1Text  = dailyRewardsRoot.SearchForNamedChild<Text>("Perk1/Value");
            _daily2Image = dailyRewardsRoot.SearchForNamedChild<Image>("Perk2/Icon");
            _daily2Text  = dailyRewardsRoot.SearchForNamedChild<Text>("Perk2/Value");
            _daily3Image = dailyRewardsRoot.SearchForNamedChild<Image>("Perk3/Icon");
            _daily3Text  = dailyRewardsRoot.SearchForNamedChild<Text>("Perk3/Value");

            _instantImages   = new List<Image>{_instant1Image, _instant2Image, _instant3Image };
            _instantTexts    = new List<Text> {_instant1Text,  _instant2Text,  _instant3Text  };
            _dailyImages     = new List<Image>{_daily1Image,   _daily2Image,   _daily3Image  };
            _dailyTexts      = new List<Text> {_daily1Text,    _daily2Text, _daily3Text  };


        }

        void Start() {
            RefreshPanel();
        }

        /// <summary>
        /// Returns true only when it closed a showing panel, telling the back-button system that
        /// this press was used here.
        /// </summary>
        bool HandleBackButtonAction()
        {
            if(_fcmController.IsShowing)
            {
                ClosePanel();
                return true; 
            }

            return false;
        }

        /// <summary>
        /// Refreshes this panel.
        /// </summary>
        public override void RefreshPanel() {
                // The view is picked first. The reward amounts and price wording below are written
                // for every state.
                switch (_fcmManager.GetCurrentFCMState()) {
                    case FCMState.AwaitingRenewal:
                        SetToRenewMembershipView();
                        break;
                    case FCMState.Member:
                        SetToCurrentMemberView();
                        break;
                    case FCMState.NonMember:
                        SetToNonMemberView();
                        break;
                }

            // The loop bounds come from the manager's reward counts, but the text lists hold three
            // entries, so a count above three would index past the end.
            for(int i = 0; i < _fcmManager.InstantRewards.Count; i++)
            {
                // "n0" groups thousands and drops decimals, so a quantity of 12500 reads 12,500
                // under an English culture.
                _instantTexts[i].text = _fcmManager.InstantRewards[i].Quantity.ToString("n0");
            }

            for(int i = 0; i < _fcmManager.DailyRewards.Count; i++)
            {
                _dailyTexts[i].text = _fcmManager.DailyRewards[i].Quantity.ToString("n0");
            }

            string membershipPriceWordsFormat = _localizationManager.GetString("DAY_MEMBERSHIP");
            // The localized format receives 30 as its {0} argument.
            _membershipPriceWords.text = String.Format(membershipPriceWordsFormat, 30);

        }


        public void BuyNewSubscriptionButtonClicked() {
            // The false argument here and the true argument in the renew handler are the only
            // difference between the two purchase calls.
            _shopManager.Purchase(PurchaseFCMShopPackID, false);
        }

        public void RenewSubscriptionButtonClicked() {
            _shopManager.Purchase(PurchaseFCMShopPackID, true);
        }

        public void ClosePanel(){
            _fcmController.HideMenu();
        }

        /// <summary>
        /// Looks up the shop pack and returns the store's localized price string for either its
        /// discount SKU or its normal SKU.
        /// </summary>
        private string GetFCMPrice(bool discount) {

            string iapSKU;
            var fcmPackData = _dataManager.ShopPackDB.GetByID(PurchaseFCMShopPackID);

            if (discount) {
                iapSKU = fcmPackData.DiscountSKU;

            } else {
                iapSKU = fcmPackData.SKU;
            }

            return _shopManager.GetLocalisedPriceStringForSKU(iapSKU);
        }


        /// <summary>
        /// Sets this panel into the non member view.
        /// </summary>
        public void SetToNonMemberView() {
            // May show the reward cat preview and set _showFCMCat when the player does not yet own
            // the cat.
            SetAvailableCat(_fcmManager.RewardCatID);

            _localizedTitle.SetKeyAndUpdate("FURISTAS_CLUB_MEMBERSHIP");
            _localizedDescription.SetKeyAndUpdate("MEMBER_NO_DESCRIPTION");
            _daysLeft.gameObject.SetActive(false);
            _membershipPrice.gameObject.SetActive(true);
            _buttonsRoot.gameObject.SetActive(true);
            // Non-members see the normal SKU price, while the renew view shows the discount SKU
            // price.
            _membershipPriceAmount.text = GetFCMPrice(false);
            _exclusiveLabel.gameObject.SetActive(true);
            _buyButton.gameObject.SetActive(true);
            _renewButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets this panel into renew membership view.
        /// </summary>
        public void SetToRenewMembershipView() {
            // Same layout as the non-member view, but with renew texts, the discounted price, the
            // renew button instead of buy, and no exclusive label.
            SetAvailableCat(_fcmManager.RewardCatID);

            _localizedTitle.SetKeyAndUpdate("FCM_RENEW_TITLE");
            _localizedDescription.SetKeyAndUpdate("FCM_RENEW_DESCRIPTION");
            _daysLeft.gameObject.SetActive(false);
            _membershipPrice.gameObject.SetActive(true);
            _buttonsRoot.gameObject.SetActive(true);
            _membershipPriceAmount.text = GetFCMPrice(true);
            _exclusiveLabel.gameObject.SetActive(false);
            _buyButton.gameObject.SetActive(false);
            _renewButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sets this panel into current member view.
        /// </summary>
		public void SetToCurrentMemberView() {
            // The day count is read before any widgets change and drives both the number and the
            // singular or plural wording.
            int days = _fcmManager.GetPortionalDaysOfMembershipRemaining();

            SetAvailableCat(_fcmManager.RewardCatID);

            // Hides the preview that SetAvailableCat may just have shown. The _showFCMCat flag it
            // set stays true.
            _catPreviewRoot.gameObject.SetActive(false);
            _localizedTitle.SetKeyAndUpdate("FURISTAS_CLUB_MEMBERSHIP");
            _localizedDescription.SetKeyAndUpdate("FCM_CURRENT_MEMBER_DESCRIPTION");
            _daysLeft.gameObject.SetActive(true);
            _membershipPrice.gameObject.SetActive(false);
            _daysLeftAmount.text = days.ToString();
            // Only exactly 1 takes the singular key, so 0 and 2 both use "DAYS_LEFT".
            string daysLeftWordsKey = days == 1 ? "DAY_LEFT" : "DAYS_LEFT";
            _localizedDaysLeftWords.SetKeyAndUpdate(daysLeftWordsKey);
            _buttonsRoot.gameObject.SetActive(false);
            _exclusiveLabel.gameObject.SetActive(false);
		}

        public void SetAvailableCat(string catID) {
            var catData = _dataManager.CatsDB.GetByID(catID);

            // The preview is hidden first, so a missing cat entry or a cat the player already has
            // leaves it hidden.
            _catPreviewRoot.gameObject.SetActive(false);

            if (catData!=null && _worldManager.HasPlayerUnlockedCat(catID) == false) { // if cat exists and we have not got it
                _catPreviewRoot.gameObject.SetActive(true);
                _resourceManager.GetCatPortraitIntoImage(catData.ResourceTag, _catPortrait);
                _catName.text = _localizationManager.GetString(catData.Name);
                // This method only ever sets the flag to true. OnDismissedHandler is what clears
                // it.
                _showFCMCat = true;
            }

        }


        // update and refresh handlers
        public void HandleFCMDayTickOver(int daysRemaining) {
            // The argument is not used, because RefreshPanel asks the manager for the remaining
            // days again.
            RefreshPanel();
        }

        public void HandleFCMStatusChanged(FCMState newState) {
            RefreshPanel();
        }

        public void HandleFCMEnded() {
            // Reopens the panel when the membership ends. ShowMenu then refreshes the view.
            _fcmController.ShowMenu();
        }

        /// <summary>
        /// Set when the reward cat preview was shown to a player who lacked the cat, and read once
        /// when the panel is dismissed.
        /// </summary>
        bool _showFCMCat = false;

        public void OnDismissedHandler()
        {
            // Feedback plays only if the preview was shown and the player now owns the cat, for
            // example after buying the membership while the panel was open.
            if (_showFCMCat && _worldManager.HasPlayerUnlockedCat(_fcmManager.RewardCatID))   // just in case, make sure we actually do have it
            {
                _catManager.UnlockCatAndDoFeedback(new CatInstance(_dataManager.CatsDB.GetByID(_fcmManager.RewardCatID)));
            }

            // Cleared whether or not feedback played, so a later dismissal does not repeat it.
            _showFCMCat = false;
        }

        // INIT & ANIMATIONS---
        public override void ShowMenu() {
            base.ShowMenu();
            // Refreshes before animating, so the panel appears with current state.
            RefreshPanel();
            StartCoroutine(AnimateIn(_fcmController));
        }

        public override void HideMenu() {
            base.HideMenu();
        }


        /// <summary>
        /// Animates the menu in.
        /// </summary>
        public override IEnumerator AnimateIn(UIMenuController controller) {
            _audioManager.PlaySFX(AudioEvent.SwooshIn);
            // Snaps to the off-screen scale first, so the tween always starts from the same size
            // whatever scale the panel was left at.
            transform.localScale = new Vector3(OffScreenScale, OffScreenScale, OffScreenScale);
            yield return transform.DOScale(new Vector3(OnScreenScale, OnScreenScale, OnScreenScale), 0.3f).SetEase(Ease.OutQuad);
        }

        /// <summary>
        /// Animates the menu out.
        /// </summary>
        public override IEnumerator AnimateOut(UIMenuController controller) {
            _audioManager.PlaySFX(AudioEvent.SwooshOut);
            // The shrink tween lasts 0.3 seconds, and the 0.6 second wait after it lets the tween
            // finish before the controller hides the menu.
            transform.DOScale(new Vector3(OffScreenScale, OffScreenScale, OffScreenScale), 0.3f).SetEase(Ease.InQuad);
            yield return new WaitForSeconds(0.6f);
            controller.HideMenu();
        }
    }
}
