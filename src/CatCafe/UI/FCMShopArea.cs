/*
 * Drives the membership panel in the shop. It shows either a member view, with three reward slots,
 * a claim button and the days remaining, or a non-member view with a label and, while the reward
 * cat is locked, that cat's portrait. Refresh rebuilds every visible field from FCMManager. Start
 * calls it once, and the manager's three subscribed events call it again, each through a handler
 * that ends in Refresh. Claiming spawns one collectible per unclaimed reward, each starting at its
 * slot's icon, and then has the manager record the claim date. All UI references are looked up by
 * child name during injection, and Refresh reads them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;
using CatCafe.Managers;
using CatCafe.Instances;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.UIControllers;
using UPlatform;
using System;
using CatCafe.Localization;
using CatCafe.UI.UIButton;

namespace CatCafe.UI
{
    public class FCMShopArea : MonoBehaviour
    {
        #region VariableDeclarations
        private Transform _memberYESRoot;
        private Transform _memberNOPERoot;
        private Image _claimButton;
        private Image _claimButtonCover;
        private Image _reward1Image;
        private Text _reward1Text;
        private Image _reward2Image;
        private Text _reward2Text;
        private Image _reward3Image;
        private Text _reward3Text;
        private Text _daysLeftText;
        private LocalizedText _localizedDaysLeftText;
        private List<Image> _rewardImages;
        private List<Text> _rewardTexts;
        /// <summary>
        /// Offset added to a reward icon's world position, so each claimed collectible spawns 0.2
        /// units above its icon.
        /// </summary>
        private Vector2 _claimCollectibleOffset = new Vector2(0f, 0.2f);
        private Text _dailyRewardStatus;
        private LocalizedText _dailyRewardStatusLocalized;

        private CustomButton _nopeBacking;

        private Image _rewardCatPortrait;

        private Text _exclusiveText;
        private LocalizedText _localizedExclusiveText;

        private RectTransform _nopeCurrenciesRoot;
        #endregion

        #region Dependency Injection
        private FCMManager _fcmManager = null;
        private ResourceManager _resourceManager = null;
        private FuristasClubMemberController _fcmController = null;
        private LocalizationManager _localizationManager = null;
        private WorldManager _worldManager = null;
        private DataManager _dataManager = null;
        private DeviceManager _deviceManager = null;
        private CollectibleManager _collectibleManager = null;
        #endregion

        private int _fcmDaysLeft;
        [Inject]
        private void Initialize(  FCMManager fcmManager,
                                  ResourceManager resourceManager,
                                  FuristasClubMemberController fcmController,
                                  LocalizationManager localizationManager,
                                  WorldManager worldManager,
                                  DataManager dataManager,
                                  DeviceManager deviceManager,
                                  CollectibleManager collectibleManager)
        {
            _fcmManager = fcmManager;
            _resourceManager = resourceManager;
            _fcmController = fcmController;
            _localizationManager = localizationManager;
            _worldManager = worldManager;
            _dataManager = dataManager;
            _deviceManager = deviceManager;
            _collectibleManager = collectibleManager;

            // Subscribing at injection means every later status change, day tick or membership
            // change reaches Refresh.
            _fcmManager.OnCurrencyRewardStatusUpdated += HandleCurrencyRewardStatusUpdated;
            _fcmManager.OnFCMDayTickOver += HandleFCMDayTickOver;
            _fcmManager.OnFCMStatusChanged += HandleFCMStatusChanged;

            // Child lookups run right after injection, so the fields Refresh reads are set before
            // Start first calls it.
            GetReferences();
        }

        private void GetReferences()
        {
            _memberYESRoot = Runaway.Extensions.GameObjectExtension.SearchForNamedChild(transform, "MemberYES");
            _memberNOPERoot = Runaway.Extensions.GameObjectExtension.SearchForNamedChild(transform, "MemberNOPE");

            Transform claimButtonRoot = Runaway.Extensions.GameObjectExtension.SearchForNamedChild(_memberYESRoot, "ClaimButton");
            _claimButton = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(claimButtonRoot, "Image");
            _claimButtonCover = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(claimButtonRoot, "Cover");

            Transform rewardsRoot = Runaway.Extensions.GameObjectExtension.SearchForNamedChild(_memberYESRoot, "ClaimArea/Rewards");
            _reward1Image = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(rewardsRoot, "Reward1/Image");
            _reward1Text = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(rewardsRoot, "Reward1/Quantity");
            _reward2Image = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(rewardsRoot, "Reward2/Image");
            _reward2Text = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(rewardsRoot, "Reward2/Quantity");
            _reward3Image = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(rewardsRoot, "Reward3/Image");
            _reward3Text = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(rewardsRoot, "Reward3/Quantity");

            _daysLeftText = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(_memberYESRoot, "DaysLeft/Text");
            // The LocalizedText sits on the same object as the Text. Refresh writes this label's
            // text directly from a formatted string instead of setting a key.
            _localizedDaysLeftText = _daysLeftText.GetComponent<LocalizedText>();

            // These ordered lists pair slot i with reward i in both Refresh and
            // ClaimBonusCurrency. Only three slots exist, so a fourth reward has no icon or text.
            _rewardImages = new List<Image>()
            {
                _reward1Image,
                _reward2Image,
                _reward3Image
            };
            _rewardTexts = new List<Text>()
            {
                _reward1Text,
                _reward2Text,
                _reward3Text
            };

            _nopeBacking = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<CustomButton>(_memberNOPERoot, "Backing");

            _dailyRewardStatus = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(_memberYESRoot, "DailyRewardStatus");
            _dailyRewardStatusLocalized =_dailyRewardStatus.GetComponent<LocalizedText>();

            _rewardCatPortrait = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(_memberNOPERoot, "ImagesRoot/CatPortrait");

            _exclusiveText = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(_memberNOPERoot, "FCMLabel/LabelText");
            _localizedExclusiveText = _exclusiveText.GetComponent<LocalizedText>();

            _nopeCurrenciesRoot = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<RectTransform>(_memberNOPERoot, "ImagesRoot/CurrencyRoot");

          }

        private void Start()
        {
            Refresh(_fcmManager.GetUnclaimedCurrencyRewards());
        }


        /// <summary>
        /// Rebuilds the whole panel. currencyRewards fills the slots in order. When the list is
        /// null, empty or every quantity is zero, the slots dim to half alpha, show the manager's
        /// DailyRewards amounts and the claim button's cover appears. Example: rewards of 0, 0 and
        /// 0 leave anyCurrenciesAvailable false, so all three slots fade to 0.5 and the cover
        /// blocks the claim.
        /// </summary>
        public void Refresh(List<ItemInfoInstance> currencyRewards = null)
        {
            FCMState localState = _fcmManager.GetCurrentFCMState();
            bool isFCM = _fcmManager.IsPlayerFCM();

            // Exactly one of the two views is active after each refresh.
            _memberYESRoot.gameObject.SetActive(isFCM);
            _memberNOPERoot.gameObject.SetActive(!isFCM);

            // The status label depends only on the manager's count of unclaimed bonus days, not on
            // the currencyRewards argument.
            if (_fcmManager.GetNumDaysBonusCurrencyLeftUnclaimed() > 0)
            {
                _dailyRewardStatusLocalized.SetKeyAndUpdate("FCM_CURRENCY_READY");
            }
            else
            {
                _dailyRewardStatusLocalized.SetKeyAndUpdate("FCM_CURRENCY_UNAVAILABLE");
            }

            int localDaysLeft = _fcmManager.GetPortionalDaysOfMembershipRemaining();
            _fcmDaysLeft = localDaysLeft;
            
            // string.Format fills placeholder {0} of the localized pattern with the count, so 5
            // days is inserted as "5".
            string daysLeftFormatted = _localizationManager.GetString("DAYS_LEFT_FORMATTABLE");
            string formattedDaysLeftEnding = string.Format(daysLeftFormatted, localDaysLeft.ToString());

            _daysLeftText.text = formattedDaysLeftEnding;

            // The portrait is hidden first and shown again below only while the reward cat is
            // still locked.
            _rewardCatPortrait.gameObject.SetActive(false);
            // Only the two non-member states change the label. Any other state leaves whatever key
            // was set before.
            switch (localState)
            {
                case FCMState.AwaitingRenewal:
                    _localizedExclusiveText.SetKeyAndUpdate("SPECIAL_DEAL");
                    break;

                case FCMState.NonMember:
                    _localizedExclusiveText.SetKeyAndUpdate("EXCLUSIVE");
                    break;

                default:
                    break;
            }
            

            if (!_worldManager.HasPlayerUnlockedCat(_fcmManager.RewardCatID))
            {
                _rewardCatPortrait.gameObject.SetActive(true);
                SetCatPrize(_fcmManager.RewardCatID);
                // Zero-duration tweens place the currency row at local x 22.25 when the portrait
                // shows and at 0 when it is hidden.
                _nopeCurrenciesRoot.DOLocalMoveX(22.25f, 0f);
            }
            else
            {
                _nopeCurrenciesRoot.DOLocalMoveX(0f, 0f);
            }

            // Every slot is reset to full opacity first, because an earlier Refresh may have
            // dimmed it.
            foreach(Image image in _rewardImages)
            {
                image.DOFade(1f, 0f);
            }

            for(int i = 0; i< _rewardTexts.Count; i++)
            {
                _rewardTexts[i].DOFade(1f, 0f);
            }

            bool anyCurrenciesAvailable = false;
            if(currencyRewards != null)
            {
                for (int i = 0; i < currencyRewards.Count; i++)
                {
                    if (currencyRewards[i].Quantity > 0) anyCurrenciesAvailable = true;
                    // Bounds checks let the list be longer than the slots, and extra rewards are
                    // skipped. "n0" writes a whole number with group separators, so 12345 becomes
                    // "12,345" under an English culture.
                    if(i < _rewardTexts.Count) _rewardTexts[i].text = currencyRewards[i].Quantity.ToString("n0");
                    if (i < _rewardImages.Count) _resourceManager.GetCurrencySpriteIntoImage(currencyRewards[i].Currency, _rewardImages[i]);
                }
            }

            if (!anyCurrenciesAvailable)
            {
                foreach (Image image in _rewardImages)
                {
                    image.DOFade(0.5f, 0f);
                }

                for (int i = 0; i < _rewardTexts.Count; i++)
                {
                    _rewardTexts[i].DOFade(0.5f, 0f);
                    // The loop indexes DailyRewards by slot number, so it expects at least three
                    // daily rewards. Plain ToString adds no group separators here.
                    _rewardTexts[i].text = _fcmManager.DailyRewards[i].Quantity.ToString();
                }
            }


            // The cover shows exactly when nothing is claimable, the same case in which the slots
            // are dimmed.
            _claimButtonCover.gameObject.SetActive(!anyCurrenciesAvailable);
        }

        #region Public Handlers
        /// <summary>
        /// Collectibles are built from the unclaimed list before the claim date is recorded, so
        /// they reflect the rewards as they stood before this claim.
        /// </summary>
        public void HandleClaimCurrencyButtonPressed()
        {
            ClaimBonusCurrency();
            _fcmManager.UpdateCurrencyClaimedDate();
        }

        public void HandleNopeBackingClicked()
        {
            _fcmController.ShowMenu();
        }

        public void HandleCurrencyRewardStatusUpdated(List<ItemInfoInstance> currencyRewards)
        {
            Refresh(currencyRewards);
        }

        public void HandleFCMDayTickOver(int daysRemaining)
        {
            Refresh(_fcmManager.GetUnclaimedCurrencyRewards());
        }

        public void HandleFCMStatusChanged(FCMState newState)
        {
            Refresh(_fcmManager.GetUnclaimedCurrencyRewards());
        }
        #endregion

        /// <summary>
        /// Finds the cat in CatsDB by ID and loads its portrait, by resource tag, into the
        /// non-member view's image.
        /// </summary>
        public void SetCatPrize(string catID)
        {
            CatItemData catData = _dataManager.CatsDB.GetByID(catID);
            _resourceManager.GetCatPortraitIntoImage(catData.ResourceTag, _rewardCatPortrait);
        }

        /// <summary>
        /// Spawns one collectible per unclaimed reward, with that reward's currency and quantity
        /// and its amount text hidden. Reward i starts at slot i's icon plus the offset, and a
        /// reward past the third starts at the claim button. An empty list spawns nothing.
        /// </summary>
        public void ClaimBonusCurrency()
        {
            List<ItemInfoInstance> unclaimedRewards = _fcmManager.GetUnclaimedCurrencyRewards();
            for (int i = 0; i < unclaimedRewards.Count; i++)
            {
                Vector2 startLoc = _claimButton.transform.position;
                if (i < _rewardImages.Count) startLoc = (Vector2)_rewardImages[i].transform.position + _claimCollectibleOffset;
                var collectible = _collectibleManager.CreateCollectible(unclaimedRewards[i].Currency, unclaimedRewards[i].Quantity, startLoc, true);
                collectible.ShouldShowAmountText = false;
            }
        }

        private void Update()
        {

        }
    }

}
