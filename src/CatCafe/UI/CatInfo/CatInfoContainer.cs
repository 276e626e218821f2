/*
 * Drives a Unity panel that shows one cat, with an adoption view for level-0 cats and an upgrade
 * view for owned cats. When Zenject injects the managers, Setup looks up every child widget by
 * name path once; Start then wires the level-up and top-up buttons, so it needs Setup to have run
 * first. OpenPanel and RefreshPanel fill the panel from the current _catInstance and its
 * CatItemData, rebuilding requirement rows and re-evaluating both buttons against the inventory.
 * The top-up price and item list are computed while the buttons are evaluated and stored for
 * TopUpItems to spend later. LevelUpCat spends currency, items and hearts, refreshes the panel and
 * starts a coroutine that plays curtain, cat and particle feedback until the XP collectible is
 * gone.
 */
using System.Collections;
using System.Collections.Generic;
using CatCafe.Animators;
using CatCafe.Behaviours;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Localization;
using CatCafe.Managers;
using CatCafe.UI.ToolTip;
using CatCafe.UI.UIButton;
using CatCafe.UIControllers;
using DG.Tweening;
using Runaway.Extensions;
using Spine.Unity;
using Spine;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.CatInfo
{
    public class CatInfoContainer : UIBehaviour
    {
        /// <summary>
        /// Used as both the tween duration and the coroutine wait, in seconds, by
        /// AnimateScrollViewIn and AnimateScrollViewOut.
        /// </summary>
        public float AnimationSpeed = 5f;
        /// <summary>
        /// Local Y that the window and the scroll view slide to when they come in;
        /// OffScreenPosition is where they start and where they leave to.
        /// </summary>
        public float OnScreenPosition = 175f;
        public float OffScreenPosition = -250f;

        /// <summary>
        /// Close guidance appears only while the player level is above 0 and at most this value, so
        /// with whole-number levels that means levels 1 to 3.
        /// </summary>
        public const float CloseGuidanceLevel = 3.5f;
        /// <summary>
        /// RunCatUpgradeFeedback closes the menus by itself only when the player level is at most
        /// this value.
        /// </summary>
        public const float AutoCloseLevel = 0f;

        private Transform _window;
        private Transform _reqRoot;
        private Transform _reqContentsRoot;
        private Transform _portraitRoot;
        private Transform _traitAndLevelRoot;
        private Transform _namePanel;
        private Transform _topUpButtonRoot;
        private Transform _levelUpButtonRoot;
        private GameObject _traitHolder;
        private Transform _infoArea;
        private Transform _catLevelStarRoot;
        private Transform _scrollableContent;
        private Transform _infoBG;
        private Transform _levelUpBenefitsRoot;
        
        /// <summary>
        /// The cat being shown. RefreshPanel and ChangeCat set it. Level 0 selects the adoption
        /// view, levels 1 to 9 can be upgraded, and at level 10 the level-up controls are hidden.
        /// </summary>
        public CatInstance _catInstance;

        protected SkeletonAnimation _skeletonAnimation;
        protected Spine.AnimationState   _animationState;
        
        private ScrollRect _infoScrollRect;
        
        private Text _nameText;
        private LocalizedText _localizedName;
        private Text _levelText;
        private Image _trait;
        private Text _breed;
        private LocalizedText _localizedBreed;
        private Text _coat;
        private LocalizedText _localizedCoat;
        private Text _rarity;
        private LocalizedText _localizedRarity;
        private Text _adoptDescription;
        private Text _longDescription;
        private LocalizedText _localizedDescription;
        private Text _catPromotionText;
        private LocalizedText _localizedCatPromotion;
        private Text _materialsReqText;

        private Camera                _camera;
        private RawImage              _rawImage;
        private SkeletonGraphic       _curtains;

        private Transform _xpRewardRoot;
        private Transform _heartIncreaseRoot;
        private Text _xpRewardForLevelUp;
        private Text _heartIncreaseForLevelUp;
        
        private Text _topUpCostValue;
        /// <summary>
        /// Written by DisplayTopUpButtonIfShouldDisplayTopUpButton and spent by TopUpItems, so the
        /// price the player pays is the one last shown on the button.
        /// </summary>
        private long _topUpCost;
        /// <summary>
        /// Positive shortfall amounts per item, built together with _topUpCost and handed to
        /// InventoryManager.ModifyItems as-is.
        /// </summary>
        private List<UpgradeItemProxy> _topUpItems;
        private Image _topUpButtonCover;
        private Text _topUpButtonText;
        private Text _levelUpCostValue;
        private Image _levelUpButtonCover;
        private Text _levelUpButtonText;
        private LocalizedText _localizedLevelUpButtonText;
        private Image _portraitBGOutline;

        private HeartMeter _heartMeter;

        private string _animationName;

        /// <summary>
        /// Tracks the requirement rows made by the factory. RemoveLevelUpRequirements empties it
        /// before each rebuild.
        /// </summary>
        private List<CatLevelUpRequirement> _reqList = new List<CatLevelUpRequirement>();

        private PersonalityTooltip  _personalityTooltip;
        private RequirementTooltip _requirementTooltip;

        private GameObject _levelUpSectionRoot;
        private GameObject _badgeHolder;
        private ParticleSystem _levelUpParticles1;
        /// <summary>
        /// The texture the portrait camera renders into. SetCameraAndRenderTexture releases it and
        /// replaces it on every refresh.
        /// </summary>
        private RenderTexture _rt;
        
        private Transform _upgradeConfirmationRoot;
        private Text _upgradeConfirmationText;
        
        //Managers
        private WorldManager _worldManager;
        private DataManager _dataManager;
        private CatManager _catManager;
        private ResourceManager _resourceManager;
        private AudioManager _audioManager;
        private LocalizationManager _localizationManager;
        private CatLevelUpRequirement.Factory _reqFactory;
        private MenuManager _menuManager;
        private InventoryManager _inventoryManager;
        private SoftGuidance _softGuidance;
        private InputBlockerManager _inputBlockerManager;
        private ShopManager _shopManager;
        private ModalDialogueManager _modalDialogueManager;
        private StatisticsManager _statisticsManager;
        private CollectibleManager _collectibleManager;
        
        /// <summary>
        /// True only when the level-up button is shown and its cover is off.
        /// DisplayLevelUpButtonIfShouldDisplayLevelUpButton turns the cover on whenever
        /// HasCatUpgradeItems is false, so missing items block LevelUpCat.
        /// </summary>
        public bool CanLevelUp 
        {
            get
            {
                return _levelUpButtonRoot.gameObject.activeSelf && !_levelUpButtonCover.enabled;
            }
        }

        /// <summary>
        /// Zenject calls this with every manager the panel uses. Setup runs at the end, so every
        /// widget reference is in place once injection finishes.
        /// </summary>
        [Inject]
        public void Initialise(
            WorldManager worldManager,
            DataManager  dataManager,
            CatManager   catManager,
            ResourceManager resourceManager,
            AudioManager audioManager,
            LocalizationManager localizationManager,
            CatLevelUpRequirement.Factory reqFactory,
            MenuManager menuManager,
            InventoryManager inventoryManager,
            SoftGuidance softGuidance,
            InputBlockerManager inputBlockerManager,
            ShopManager shopManager,
            ModalDialogueManager modalDialogueManager,
            StatisticsManager statisticsManager,
            CollectibleManager collectibleManager)
        {
            _worldManager = worldManager;
            _dataManager = dataManager;
            _catManager = catManager;
            _resourceManager = resourceManager;
            _audioManager = audioManager;
            _localizationManager = localizationManager;
            _reqFactory = reqFactory;
            _menuManager = menuManager;
            _inventoryManager = inventoryManager;
            _softGuidance = softGuidance;
            _inputBlockerManager = inputBlockerManager;
            _shopManager = shopManager;
            _modalDialogueManager = modalDialogueManager;
            _statisticsManager = statisticsManager;
            _collectibleManager = collectibleManager;

            Setup();
        }

        /// <summary>
        /// Button callbacks are registered here rather than in Setup. They depend on the button
        /// roots that Setup found.
        /// </summary>
        void Start()
        {
            SetTextColours();
            _levelUpButtonRoot.GetComponent<CustomButton>().RegisterEvent(LevelUpCat);
            _topUpButtonRoot.GetComponent<CustomButton>().RegisterEvent(TopUpItems);
        }

        /// <summary>
        /// Only the level-up label gets a colour here; the cost labels are recoloured on each
        /// evaluation.
        /// </summary>
        private void SetTextColours()
        {
            _levelUpButtonText.color = ColourReference.GetColour(ColourEnum.BrownColourText);
        }

        /// <summary>
        /// Resolves widgets by slash-separated name paths relative to parents found earlier in the
        /// method. Parents such as _scrollableContent, _levelUpButtonRoot and _levelUpBenefitsRoot
        /// must be assigned before the lines that search beneath them.
        /// </summary>
        private void Setup()
        {
            _window = transform.SearchForNamedChild("Window");
            _infoBG = _window.SearchForNamedChild("InfoBG");
            _scrollableContent = _window.SearchForNamedChild("InfoBG/Mask/Container/Content");
            _reqRoot = _scrollableContent.SearchForNamedChild("LevelUpReqs");
            _reqContentsRoot = _reqRoot.SearchForNamedChild("Content");
            _portraitRoot = _window.SearchForNamedChild("Portrait");
            _traitAndLevelRoot = _window.SearchForNamedChild("TraitAndLevelPanel");
            _traitHolder = _traitAndLevelRoot.SearchForNamedChild("Traits").gameObject;
            _catLevelStarRoot = _traitAndLevelRoot.SearchForNamedChild("LevelStar");
            _namePanel = _window.SearchForNamedChild("NamePanel");
            _infoArea = _scrollableContent.SearchForNamedChild("CatInfoArea");
            
            _levelUpSectionRoot = _scrollableContent.SearchForNamedChild("LevelUpSection").gameObject;
            _topUpButtonRoot = _scrollableContent.SearchForNamedChild("LevelUpSection/TopUpItemsButton");
            _levelUpButtonRoot = _scrollableContent.SearchForNamedChild("LevelUpSection/LevelUpButton");
            _levelUpBenefitsRoot = _levelUpButtonRoot.SearchForNamedChild("LevelUpBenefits");
            _badgeHolder = _traitAndLevelRoot.SearchForNamedChild("BadgeHolder").gameObject;

            _infoScrollRect = _infoBG.GetComponent<ScrollRect>();
            _skeletonAnimation = transform.SearchForNamedChild<SkeletonAnimation>("Spine GameObject (Cat)");
            _camera = transform.SearchForNamedChild<Camera>("Camera");
            _rawImage = _portraitRoot.SearchForNamedChild<RawImage>("RawImage");
            _nameText = _namePanel.SearchForNamedChild<Text>("Name");
            _localizedName = _nameText.GetComponent<LocalizedText>();
            _levelText = _catLevelStarRoot.SearchForNamedChild<Text>("Text");
            _trait = _traitHolder.transform.SearchForNamedChild<Image>("Trait1");
            _topUpCostValue = _topUpButtonRoot.transform.SearchForNamedChild<Text>("Cost/CostValue");
            _topUpButtonCover = _topUpButtonRoot.SearchForNamedChild<Image>("Cover");
            _topUpButtonText = _topUpButtonRoot.SearchForNamedChild<Text>("TopUpText");
            
            _levelUpCostValue = _levelUpButtonRoot.transform.SearchForNamedChild<Text>("Cost/CostValue");
            _levelUpButtonCover = _levelUpButtonRoot.SearchForNamedChild<Image>("Cover");
            _levelUpButtonText = _levelUpButtonRoot.SearchForNamedChild<Text>("LevelUpText");
            _localizedLevelUpButtonText = _levelUpButtonText.GetComponent<LocalizedText>();
            _curtains = _window.SearchForNamedChild<SkeletonGraphic>("Curtains");
            _breed = _infoArea.SearchForNamedChild<Text>("Breed/ColourText");
            _localizedBreed = _breed.GetComponent<LocalizedText>();
            _coat = _infoArea.SearchForNamedChild<Text>("Coat/CoatText");
            _localizedCoat = _coat.GetComponent<LocalizedText>();
            _rarity = _infoArea.SearchForNamedChild<Text>("RarityHolder/RarityText");
            _localizedRarity = _rarity.GetComponent<LocalizedText>();
            _longDescription = _scrollableContent.SearchForNamedChild<Text>("LargeDescription");
            _localizedDescription = _longDescription.GetComponent<LocalizedText>();
            
            _adoptDescription = _scrollableContent.SearchForNamedChild<Text>("AdoptDescription");
            _portraitBGOutline = _portraitRoot.SearchForNamedChild<Image>("PortraitBGOutline");
            _heartMeter = _reqContentsRoot.SearchForNamedChild<HeartMeter>("HeartMeter");
            _catPromotionText = _scrollableContent.SearchForNamedChild<Text>("CatPromotion");
            _localizedCatPromotion = _catPromotionText.GetComponent<LocalizedText>();
            _materialsReqText = _scrollableContent.SearchForNamedChild<Text>("MaterialsRequired");
            
            _personalityTooltip = transform.SearchForNamedChild<PersonalityTooltip>("PersonalityTooltip");
            _requirementTooltip = transform.SearchForNamedChild<RequirementTooltip>("RequirementTooltip");
            _levelUpParticles1 = _infoBG.SearchForNamedChild<ParticleSystem>("LevelUpParticles1");
            
            _upgradeConfirmationRoot = _scrollableContent.SearchForNamedChild("UpgradeConfirmationText");
            _upgradeConfirmationText = _upgradeConfirmationRoot.SearchForNamedChild<Text>("Text");
            
            _xpRewardRoot = _levelUpBenefitsRoot.SearchForNamedChild("XPReward");
            _heartIncreaseRoot = _levelUpBenefitsRoot.SearchForNamedChild("HeartIncrease");
            _xpRewardForLevelUp = _xpRewardRoot.SearchForNamedChild<Text>("Text");
            _heartIncreaseForLevelUp = _heartIncreaseRoot.SearchForNamedChild<Text>("Text");
        }

        /// <summary>
        /// Rebuilds the requirement rows for the current cat. It clears the old rows first, then
        /// either lists each required item with the owned and needed amounts or, past level 9,
        /// hides the upgrade sections and shows the badge.
        /// </summary>
        private void CreateLevelUpRequirements()
        {
            InventoryInstance inventory = _worldManager.GetInventory();
            RemoveLevelUpRequirements();
            
            // Hide level up requirements once the cat is at max level
            // Show badge instead
            bool bCatLevelUp = _catInstance.Level <= 9;
            // Levels 0 to 9 can still go up; level 10 switches to the badge view.
            if (bCatLevelUp)
            {
                _heartMeter.gameObject.SetActive(true);
                _catPromotionText.gameObject.SetActive(true);
                _materialsReqText.gameObject.SetActive(true);
                _reqRoot.gameObject.SetActive(true);
                _levelUpSectionRoot.SetActive(true);
                _badgeHolder.SetActive(false);
                
                
                List<UpgradeItemProxy> reqs = _catManager.GetItemRequirementsToUpgradeForCatInstance(_catInstance);

                int count = reqs.Count;

                // Rows are created from the last requirement to the first, each one parented under
                // _reqContentsRoot.
                for (int x = count - 1; x >= 0; x--)
                {
                    CatLevelUpRequirement req = _reqFactory.Create(_reqContentsRoot, 0);
                    req.SetTooltip(_requirementTooltip, reqs[x]);
                    _reqList.Add(req);
                    
                    string itemID = reqs[x].id;
                    // Amounts come from the world inventory, so the rows reflect purchases made by
                    // TopUpItems once this method runs again.
                    long currentAmount = inventory.GetItemAmount(itemID);
                    long reqAmount = reqs[x].amount;
                    
                    req.SetItemRequirement(itemID, currentAmount, reqAmount);
                    req.SetDetailView();
                }
            }
            else
            {
                // Hide level up requirements once the cat is at max level
                // Show badge instead
                _heartMeter.gameObject.SetActive(false);
                _catPromotionText.gameObject.SetActive(false);
                _materialsReqText.gameObject.SetActive(false);
                _reqRoot.gameObject.SetActive(false);
                _levelUpSectionRoot.SetActive(false);
                _badgeHolder.SetActive(true);
            }
            
            // Buttons are re-evaluated last, after the section visibility above has been set, so
            // that their state reflects the current inventory.
            DisplayTopUpButtonIfShouldDisplayTopUpButton();
            DisplayLevelUpButtonIfShouldDisplayLevelUpButton();
            
        }

        /// <summary>
        /// Empties the tracking list and destroys every CatLevelUpRequirement found under this
        /// panel. Called without arguments, GetComponentsInChildren skips inactive objects, and
        /// Unity's Destroy takes effect at the end of the frame.
        /// </summary>
        private void RemoveLevelUpRequirements()
        {
            _reqList.Clear();
            var reqs = GetComponentsInChildren<CatLevelUpRequirement>();
            for (int i = 0; i < reqs.Length; i++)
            {
                Destroy(reqs[i].gameObject);
            }
        }

        private void OnPostRender()
        {
        
        }

        /// <summary>
        /// Puts the window at the off-screen Y, then tweens it up over 0.5 seconds. The coroutine
        /// waits for the same 0.5 seconds, so a caller that yields on it resumes when the slide
        /// ends.
        /// </summary>
        public IEnumerator AnimateIn()
        {
            
            _audioManager.PlaySFX(AudioEvent.SlideInLong);
            
            _window.localPosition = new Vector3(_window.localPosition.x, OffScreenPosition);
            _window.DOLocalMove(new Vector2(_window.localPosition.x, OnScreenPosition), 0.5f).SetEase(Ease.OutQuad);
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Turns close guidance off before sliding out. It calls Hide on the controller only after
        /// the 0.5 second tween, so the panel is not hidden mid-slide.
        /// </summary>
        public IEnumerator AnimateOut(CatInfoController catInfoController)
        {
            _softGuidance.SetCloseGuidanceActive(false, 0f);
            _audioManager.PlaySFX(AudioEvent.SlideOutLong);
            
            _window.DOLocalMove(new Vector2(_window.localPosition.x, OffScreenPosition), 0.5f).SetEase(Ease.InQuad);
            yield return new WaitForSeconds(0.5f);
            catInfoController.Hide();
        }

        /// <summary>
        /// Redraws the panel for a cat. _catInstance must be set before SetCatSkin, the two Display
        /// methods and SetPostUpgradeView, because they all read it. A verticalNormalizedPosition
        /// of 1 scrolls the content back to the top.
        /// </summary>
        public void RefreshPanel(CatInstance catInstance)
        {
            ResetFields();
            _infoScrollRect.verticalNormalizedPosition = 1f;
            _catInstance = catInstance;
            CatItemData catData = _dataManager.CatsDB.GetByID(catInstance.ItemID);

            SetCatSkin(_catInstance);
            SetCameraAndRenderTexture();
            // Both covers are cleared here; the Display calls below turn them back on from the
            // current inventory.
            _topUpButtonCover.enabled = false;
            _levelUpButtonCover.enabled = false;

            _levelText.text = catInstance.Level.ToString();
            DisplayTopUpButtonIfShouldDisplayTopUpButton();
            DisplayLevelUpButtonIfShouldDisplayLevelUpButton();
            // Passing false shows the requirement and level-up sections and hides the upgrade
            // confirmation. For a level-10 cat, CreateLevelUpRequirements inside
            // SetupPanelForOwnedCat hides them again.
            SetPostUpgradeView(false);

            // Level 0 means the cat is not yet adopted. For example, a level-3 cat takes the owned
            // branch and a level-0 cat takes the adoption branch.
            if (_catInstance.Level > 0)
            {
                SetupPanelForOwnedCat(catInstance, catData);
            }
            else
            {
                SetupPanelForAdoptCat();
            }

            _localizedBreed.SetKeyAndUpdate(catData.Species);
            _localizedCoat.SetKeyAndUpdate(catData.HairType);
            _localizedRarity.SetKeyAndUpdate(_resourceManager.GetLocalizationKeyFromRarity(catData.Rarity));

            // For an early-level player viewing a cat that can't be upgraded yet, guide them to close the panel.
            if(!_catManager.CatCanBeUpgraded(_catInstance) && _inventoryManager.GetPlayerLevel() <= CloseGuidanceLevel && _inventoryManager.GetPlayerLevel() > 0)
            {
                var seq = DOTween.Sequence();
                seq.AppendInterval(0.5f);
                seq.AppendCallback(() => { _softGuidance.SetCloseGuidanceActive(true, 2f); });
            }
            else
            {
                _softGuidance.SetCloseGuidanceActive(false, 0f);
            }

            // The as cast gives the tooltip null when the cat's Data is not a CatItemData.
            _personalityTooltip.Cat = _catInstance.Data as CatItemData;
        }

        /// <summary>
        /// Builds the adoption view. Sections are first all switched on and then mostly switched
        /// off again, leaving the curtains, the adoption description and the adoption title
        /// visible. The portrait is tinted black and the name shows as question marks.
        /// </summary>
        public void SetupPanelForAdoptCat()
        {
            _heartMeter.gameObject.SetActive(true);
            _levelUpButtonRoot.gameObject.SetActive(true);
            _catPromotionText.gameObject.SetActive(true);
            _materialsReqText.gameObject.SetActive(true);
            _reqRoot.gameObject.SetActive(true);
            _levelUpSectionRoot.SetActive(true);
            
            RemoveLevelUpRequirements();
            // The heart meter was activated a few lines above and is hidden again here, so the
            // adoption view never shows it.
            _heartMeter.gameObject.SetActive(false);
            _curtains.gameObject.SetActive(true);
            _traitAndLevelRoot.gameObject.SetActive(false);
            _nameText.text = "? ? ?";
            _localizedDescription.SetKeyAndUpdate("RECRUIT_DESCRIPTION");
            _rawImage.color = Color.black;
            _localizedLevelUpButtonText.SetKeyAndUpdate("ADOPT_PROMPT");
            _materialsReqText.gameObject.SetActive(false);

            _infoArea.gameObject.SetActive(false);
            _longDescription.gameObject.SetActive(false);
            _reqRoot.gameObject.SetActive(false);
            _adoptDescription.gameObject.SetActive(true);
            _localizedCatPromotion.SetKeyAndUpdate("CAT_ADOPTION_TITLE");

            // The level-up button is hidden here, but the call below shows it again because level
            // 0 is below 10. That call also fills in the adoption cost and sets the cover from the
            // item check.
            _levelUpButtonRoot.gameObject.SetActive(false);
            _levelUpBenefitsRoot.gameObject.SetActive(false);
            
            DisplayLevelUpButtonIfShouldDisplayLevelUpButton();
        }

        /// <summary>
        /// Builds the owned-cat view. It rebuilds the requirement rows first, then, below level 10,
        /// fills the heart meter and the benefits of the next level. It shows the first trait, the
        /// name, the description and a full-colour portrait.
        /// </summary>
        public void SetupPanelForOwnedCat(CatInstance catInstance, CatItemData catData)
        {
            CreateLevelUpRequirements();
            
            bool bCatLevelUp = _catInstance.Level <= 9;
            if (bCatLevelUp)
            {
                _heartMeter.gameObject.SetActive(true);
                _heartMeter.SetupHeartMeterWithCatInstance(catInstance);
                
                // Shows the XP for reaching the next level; a level-3 cat shows the reward for
                // level 4, with a leading plus sign.
                _xpRewardForLevelUp.text = $"+{_catManager.GetXPRewardForUpgradeForRarityToLevel(catData.Rarity, (_catInstance.Level + 1)).ToString()}";
                long nextLevelHearts = _catManager.GetMaxHeartsEarnedForCatLevelAndRarity(_catInstance.Level + 1, catData.Rarity);
                long currentLevelHearts = _catManager.GetMaxHeartsEarnedForCatLevelAndRarity(catInstance.Level, catData.Rarity);
                // Shows the rise in maximum hearts between the current level and the next. For
                // example, 150 at the next level minus 100 now shows 50, written without a plus
                // sign.
                _heartIncreaseForLevelUp.text = (nextLevelHearts - currentLevelHearts).ToString();
            }
            
            _trait.gameObject.SetActive(true);
            // Only the first entry of Traits is shown, so the data is expected to have at least
            // one trait.
            _resourceManager.GetSpriteFromCatTraitIntoImage(catData.Traits[0], _trait);
            
            _localizedName.SetKeyAndUpdate(catData.Name);
            _catLevelStarRoot.gameObject.SetActive(true);
            _traitAndLevelRoot.gameObject.SetActive(true);
            _localizedDescription.SetKeyAndUpdate(catData.Description);
            _rawImage.color = Color.white;
            _localizedLevelUpButtonText.SetKeyAndUpdate("LEVEL_UP_PROMPT");
            
            _infoArea.gameObject.SetActive(true);
            _longDescription.gameObject.SetActive(true);
            _adoptDescription.gameObject.SetActive(false);
            _localizedCatPromotion.SetKeyAndUpdate("CAT_PROMOTION_TITLE");
            
            _levelUpBenefitsRoot.gameObject.SetActive(true);
        }

        /// <summary>
        /// Switches between the normal view and the after-upgrade view. It is called after the
        /// level has already gone up, so Level - 1 is the level before the upgrade.
        /// </summary>
        private void SetPostUpgradeView(bool isPostUpgradeView)
        {
            _upgradeConfirmationRoot.gameObject.SetActive(false);
            _reqRoot.gameObject.SetActive(!isPostUpgradeView);
            _materialsReqText.gameObject.SetActive(!isPostUpgradeView);
            _catPromotionText.gameObject.SetActive(!isPostUpgradeView);
            _levelUpSectionRoot.gameObject.SetActive(!isPostUpgradeView);
            
            // For example, a cat that went from 2 to 3 gives 2 and gets the confirmation message.
            // A cat just adopted from 0 to 1 gives 0 and has its info area and description faded
            // in instead.
            int nextLevel = _catInstance.Level - 1;
            float delay = 1f;
            
            if(isPostUpgradeView)
            {
                if(nextLevel > 0) {
                    _upgradeConfirmationRoot.gameObject.SetActive(true);
                    
                    var data = _catInstance.Data as CatItemData;
                    
                    var messageFeedback = _localizationManager.GetString("NURTURE_CONFIRMATION_FEEDBACK");
                    var name = _localizationManager.GetString(data.Name);
                    
                    // The interaction time and heart figures are for the new level, not the old
                    // one.
                    var timeString = TimeManager.GetFriendlyTimeString(_catManager.GetMaxInteractionTimeForCatLevelAndRarity(_catInstance.Level, data.Rarity), false);
                    
                    var heartIncrease = _catManager.GetMaxHeartsEarnedForCatLevelAndRarity(_catInstance.Level, data.Rarity).ToString();
                    // Fills placeholders 0, 1 and 2 of the localized feedback text with the cat's
                    // name, the friendly time string and the heart count, in that order.
                    var message = string.Format(messageFeedback, name, timeString, heartIncrease);
                    
                    _upgradeConfirmationText.text = message;
                    FadeInSection(_upgradeConfirmationRoot, delay);
                }
                else
                {
                    FadeInSection(_infoArea, delay);
                    FadeInSection(_longDescription.transform, delay);
                }
            }
        }

        /// <summary>
        /// Opens the panel on a cat with a chosen Spine animation. _animationName is stored before
        /// RefreshPanel because SetCatSkin plays it during the refresh.
        /// </summary>
        public void OpenPanel(CatInstance catInstance, string animName)
        {
            _animationName = animName;
            
            var catItemData = catInstance.Data as CatItemData;
            
            RefreshPanel(catInstance);
            
            // Owned cats show no curtains. Unadopted cats get the curtain idle animation without
            // looping, ready for the transitions played on adoption.
            if (_catInstance.Level > 0)
            {
                _curtains.gameObject.SetActive(false);
            }
            else
            {
                _curtains.gameObject.SetActive(true);
                _curtains.AnimationState.SetAnimation(0, "Stage_2_Idle", false);
            }
            
            // The portrait outline is coloured by the cat's rarity.
            Color bgColor = ColourReference.GetColourFromItemRarity(catItemData.Rarity);
            _portraitBGOutline.color = bgColor;
            // The breed label key is set again here and the label updated, after the
            // SetKeyAndUpdate call inside RefreshPanel.
            _localizedBreed.Key = catItemData.Species;
            _localizedBreed.UpdateLabel();
        }

        /// <summary>
        /// Applies the skin named by the cat's ResourceTag and starts _animationName looping on
        /// track 0.
        /// </summary>
        private void SetCatSkin(CatInstance instance)
        {
            CatItemData CatData = _dataManager.CatsDB.GetByID(instance.ItemID);
            string skinName = CatData.ResourceTag;

            AnimationStateData asd = new AnimationStateData(_skeletonAnimation.Skeleton.Data);
            asd.DefaultMix = 0.0f;
            _skeletonAnimation.skeleton.SetSkin(skinName);
            _skeletonAnimation.AnimationState.SetAnimation(0, _animationName, true);
            // After a skin change, Spine needs the slots reset to the setup pose for the new
            // skin's attachments to appear. Update(0) then applies the pose at once instead of on
            // the next frame.
            _skeletonAnimation.skeleton.SetSlotsToSetupPose();
            _skeletonAnimation.Update(0f);
        }

        /// <summary>
        /// Gives the portrait camera a fresh 256 by 256 ARGB32 target with a 16-bit depth buffer
        /// and shows it through the RawImage. The previous texture is released and destroyed first,
        /// so repeated refreshes do not pile up render textures.
        /// </summary>
        private void SetCameraAndRenderTexture()
        {

            if (_rt != null)
            {
                _rt.Release();
                Destroy(_rt);
            }
            _rt = new RenderTexture(256,256,16, RenderTextureFormat.ARGB32);
            _rt.Create();
            _camera.targetTexture = _rt;
            _rawImage.texture = _rt;
        }
        
        /// <summary>
        /// Moves this whole object, not just _window, from the off-screen Y to the on-screen Y over
        /// AnimationSpeed seconds, with the tween's default easing.
        /// </summary>
        public IEnumerator AnimateScrollViewIn()
        {
            transform.localPosition = new Vector2(transform.localPosition.x, OffScreenPosition);
            transform.DOLocalMove(new Vector2(transform.localPosition.x, OnScreenPosition), AnimationSpeed);
            yield return new WaitForSeconds(AnimationSpeed);
        }

        /// <summary>
        /// Slides this whole object back to the off-screen Y over AnimationSpeed seconds, then
        /// waits out the same time.
        /// </summary>
        public IEnumerator AnimateScrollViewOut()
        {
            transform.DOLocalMove(new Vector2(transform.localPosition.x, OffScreenPosition), AnimationSpeed);
            yield return new WaitForSeconds(AnimationSpeed);
        }

        public override void HideMenu()
        {
            base.HideMenu();
        }
        
        /// <summary>
        /// Hides the trait icon and the level-up button and clears the description text, so values
        /// from the previously shown cat do not linger while the new one is laid out.
        /// </summary>
        public void ResetFields()
        {
            _trait.gameObject.SetActive(false);
            _levelUpButtonRoot.gameObject.SetActive(false);
            _longDescription.text = string.Empty;
        }

        /// <summary>
        /// Plays the level-up feedback. If track 0 of the curtains is playing something other than
        /// the opening animation, the curtains open and the portrait fades to white. Idle, success
        /// and looping idle animations are then queued on the cat, the after-upgrade view is shown
        /// and particles start.
        /// </summary>
        public IEnumerator RunCatUpgradeFeedback(CollectibleBehaviour xpChunk)
        {
            var levelUpCurtainsAnim = "Stage_2_to_3";
            if (_curtains.AnimationState.GetCurrent(0) != null &&
                _curtains.AnimationState.GetCurrent(0).Animation.Name != levelUpCurtainsAnim)
            {
                _curtains.AnimationState.SetAnimation(0, levelUpCurtainsAnim, false);
                _rawImage.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f);
            }

            _skeletonAnimation.AnimationState.AddAnimation(0, "Idle", false, 1f);
            _skeletonAnimation.AnimationState.AddAnimation(0, "Pair_Succes", false, 1f);
            _skeletonAnimation.AnimationState.AddAnimation(0, "Idle", true, 0f);
            // Activates the cover's object, separate from the enabled flag that CanLevelUp reads.
            _levelUpButtonCover.gameObject.SetActive(true);
            DisplayTopUpButtonIfShouldDisplayTopUpButton();
            SetPostUpgradeView(true);
            _levelUpParticles1.Play();
            // A destroyed Unity object compares equal to null, so this waits frame by frame until
            // the XP collectible has been destroyed.
            while (xpChunk != null)
            {
                yield return 0;
            }

            // When the player level is at most AutoCloseLevel, the panel waits one second and
            // deselects all menu buttons.
            if(_inventoryManager.GetPlayerLevel() <= AutoCloseLevel)
            {
                Debug.Log("Trying to close menus");
                yield return new WaitForSeconds(1f);
                _menuManager.DeselectAllButtons(true);
                _menuManager.DeselectAllButtons(true);
            }

            // Waits one more frame, then reports to listeners whether any cat can still be
            // upgraded.
            yield return 0;
            _catManager.OnCatUpgradeStatusChanged.Invoke(_catManager.CatsAreAvailableForUpgrade());
        }
        
        public void TriggerAlternateCatUpgradeFeedback()
        {
            StartCoroutine(RunAlternateCatUpgradeFeedback());
        }
        
        /// <summary>
        /// Runs an alternate upgrade sequence behind a full input blocker. The curtains play from
        /// the first stage to the second over a black portrait, then open to the third with the
        /// portrait faded to white, the cat animations and the particles. The blocker is removed
        /// one second later.
        /// </summary>
        private IEnumerator RunAlternateCatUpgradeFeedback()
        {
            // Any existing full blocker is removed and one frame passes before the new blocker is
            // created for this sequence.
            _inputBlockerManager.RemoveBlockingLayer(BlockerLayer.All, 0f);
            yield return 1;
            
            _inputBlockerManager.CreateBlockingLayer(BlockerLayer.All, false, false, null, false);
            
            _curtains.gameObject.SetActive(true);
            // The scrollable content is hidden for the 1.5 second curtain transition and shown
            // again before the after-upgrade view is applied.
            _scrollableContent.gameObject.SetActive(false);
           
            _curtains.AnimationState.SetAnimation(0, "Stage_1_to_2", false);
            
            _rawImage.DOColor(Color.black, 0);
            
            yield return new WaitForSeconds(1.5f);
                        
            _scrollableContent.gameObject.SetActive(true);
            
            SetPostUpgradeView(true);
            
            _curtains.AnimationState.SetAnimation(0, "Stage_2_to_3", false);
            _rawImage.DOColor(new Color(1f, 1f, 1f, 1f), 0.25f);
            
            _skeletonAnimation.AnimationState.AddAnimation(0, "Idle", false, 1f);
            _skeletonAnimation.AnimationState.AddAnimation(0, "Pair_Succes", false, 1f);
            _skeletonAnimation.AnimationState.AddAnimation(0, "Idle", true, 0f);
            _levelUpParticles1.Play();
            
            yield return new WaitForSeconds(1f);
            
            _inputBlockerManager.RemoveBlockingLayer(BlockerLayer.All, 0.2f);
        }

        private void SetDisplayLevelUpButton(bool active)
        {
            _levelUpButtonRoot.gameObject.SetActive(active);
        }

        /// <summary>
        /// Shows the level-up button below level 10 and prices it for the next level. The SC check
        /// only colours the cost text, while missing items turn the cover on; LevelUpCat repeats
        /// both checks when the button is pressed.
        /// </summary>
        private void DisplayLevelUpButtonIfShouldDisplayLevelUpButton()
        {
            bool displayButton = _catInstance.Level < 10;

            if (!displayButton)
            {
                SetDisplayLevelUpButton(false);
            }
            else
            {
                SetDisplayLevelUpButton(true);

                CatItemData catItemData = _dataManager.CatsDB.GetByID(_catInstance.ItemID);
                long SCCost = _catManager.GetSCRequiredToUpgradeForRarityToLevel(catItemData.Rarity, _catInstance.Level+1);
                // The n0 format adds group separators and drops decimals, so 12500 shows as 12,500
                // in an English culture.
                _levelUpCostValue.text = SCCost.ToString("n0");
                
                _levelUpButtonCover.enabled = !_catManager.HasCatUpgradeItems(_catInstance);

                if (_inventoryManager.CanAfford(Currency.SC, SCCost))
                {
                    _levelUpCostValue.color = ColourReference.GetColour(ColourEnum.BrownColourText);
                }
                else
                {
                    _levelUpCostValue.color = ColourReference.GetColour(ColourEnum.UnaffordableRed);
                }
            }
        }

        private void SetDisplayTopUpButton(bool active)
        {
            _topUpButtonRoot.gameObject.SetActive(active);
        }

        /// <summary>
        /// Shows the top-up button only for owned cats below level 10 once the player reaches level
        /// 3. It prices the shortfall of the first two required items and stores that price and
        /// item list for TopUpItems.
        /// </summary>
        private void DisplayTopUpButtonIfShouldDisplayTopUpButton()
        {
            bool isOwned = _catInstance.Level > 0;
            bool belowMaxLevel = _catInstance.Level < 10;

            bool playerLevelReached = false;

            if (_inventoryManager.GetPlayerLevel() >= 3f)
            {
                playerLevelReached = true;
            }

            bool displayButton = isOwned && belowMaxLevel && playerLevelReached;

            if (!displayButton)
            {
                SetDisplayTopUpButton(false);
            }
            else
            {
                SetDisplayTopUpButton(true);

                List<UpgradeItemProxy> cardsReq = _catManager.GetItemRequirementsToUpgradeForCatInstance(_catInstance);
                CatUpgradeItemData data1 = _dataManager.CatUpgradeItemDB.GetByID(cardsReq[0].id);
                CatUpgradeItemData data2 = _dataManager.CatUpgradeItemDB.GetByID(cardsReq[1].id);
                long currentAmount1 = _inventoryManager.GetCatUpgradeItemQuantityForID(data1.ID);
                long currentAmount2 = _inventoryManager.GetCatUpgradeItemQuantityForID(data2.ID);
                // The shortfall is clamped at zero. For example, needing 5 and owning 2 gives 3,
                // while needing 4 and owning 6 gives 0 rather than -2.
                long amount1 = cardsReq[0].amount - currentAmount1;
                long amount2 = cardsReq[1].amount - currentAmount2;

                if (amount1 < 0) amount1 = 0;
                if (amount2 < 0) amount2 = 0;

                long totalItemsRequired = amount1 + amount2;
                
                long item1Cost;
                long item2Cost;
                
                // Only the first item is checked against the shop, and the answer decides whether
                // both items use SalePrice or BasePrice.
                bool hasItemOnSale = _shopManager.CheckShopContainsItem(data1.ID);

                if (hasItemOnSale)
                {
                    item1Cost = amount1 * data1.SalePrice;
                    item2Cost = amount2 * data2.SalePrice;
                }
                else
                {
                    item1Cost = amount1 * data1.BasePrice;
                    item2Cost = amount2 * data2.BasePrice;
                }

                // For example, shortfalls of 3 and 0 at base prices of 100 and 40 give a cost of
                // 300.
                long cost = item1Cost + item2Cost;
                _topUpCost = cost;
                _topUpItems = new List<UpgradeItemProxy> { new UpgradeItemProxy(data1.ID, amount1), new UpgradeItemProxy(data2.ID, amount2) };
                
                _topUpCostValue.text = cost.ToString("n0");
                _topUpCostValue.color = ColourReference.GetColour(ColourEnum.BrownColourText);

                // With nothing missing, the button is covered and hidden. When the player cannot
                // afford the cost, the button stays uncovered with red text, and TopUpItems then
                // shows the purchase prompt.
                if (totalItemsRequired > 0)
                {
                    if (_inventoryManager.CanAfford(Currency.SC, cost))
                    {
                        _topUpButtonCover.enabled = _catManager.HasCatUpgradeItems(_catInstance);
                    }
                    else
                    {
                        _topUpButtonCover.enabled = false;
                        _topUpCostValue.color = ColourReference.GetColour(ColourEnum.UnaffordableRed);
                    }
                }
                else
                {
                    _topUpButtonCover.enabled = true;
                    SetDisplayTopUpButton(false);
                }
            }
        }

        /// <summary>
        /// Adopts a level-0 cat or levels up an owned one: spends the SC, items and hearts that
        /// CatManager requires, raises the level, and spawns the XP reward that the upgrade
        /// feedback waits for.
        /// </summary>
        private void LevelUpCat()
        {
            // The button's cover and visibility decide first, so a covered or hidden button does
            // nothing.
            if (!CanLevelUp)
            {
                return;
            }

            CatItemData catData = _catInstance.Data as CatItemData;
            long scCost = _catManager.GetSCRequiredToUpgradeForRarityToLevel(catData.Rarity, _catInstance.Level + 1);
            // Lacking SC opens the purchase prompt; lacking items returns without one.
            if (!_inventoryManager.CanAfford(Currency.SC, scCost))
            {
                _modalDialogueManager.CreatePurchaseMoreCurrencyPrompt(Currency.SC);
                return;
            }
            if (!_catManager.HasCatUpgradeItems(_catInstance))
            {
                return;
            }

            bool isAdoption = _catInstance.Level == 0;
            List<UpgradeItemProxy> items = _catManager.GetItemRequirementsToUpgradeForCatInstance(_catInstance);
            // The heart requirement is looked up for the current level, while the SC cost above is
            // for the next level.
            long heartsRequired = _catManager.GetHeartRequirementsToUpgradeForRarityAndLevel(catData.Rarity, _catInstance.Level);

            _inventoryManager.ModifyCurrency(Currency.SC, -scCost);
            // Required items are removed by passing negated copies of their amounts to
            // ModifyItems.
            _inventoryManager.ModifyItems(items.ConvertAll(i => new UpgradeItemProxy(i.id, -i.amount)));
            _catInstance.UpdateHeartsForLevel(_catInstance.HeartsForLevel - heartsRequired);
            // The level is raised only after every cost has been deducted, and the XP reward below
            // uses the new level.
            _catInstance.Level++;

            long xpReward = _catManager.GetXPRewardForUpgradeForRarityToLevel(catData.Rarity, _catInstance.Level);
            // The collectible is spawned at the level-up button. RunCatUpgradeFeedback waits until
            // it has been destroyed.
            CollectibleBehaviour xpChunk = _collectibleManager.CreateCollectible(Currency.XP, xpReward, _levelUpButtonRoot.position, true);

            _statisticsManager.SendEvent(isAdoption ? TrackedEvent.AdoptCat : TrackedEvent.CatLevelUp);
            if (isAdoption)
            {
                _catManager.OnNewCatAdoptedHandler();
            }

            // Refreshing first redraws the panel for the new level, for example turning an
            // adoption view into the owned view. The feedback coroutine then switches to the
            // after-upgrade view.
            RefreshPanel(_catInstance);
            StartCoroutine(RunCatUpgradeFeedback(xpChunk));
        }

        /// <summary>
        /// Buys the missing upgrade items at the price shown on the top-up button.
        /// </summary>
        private void TopUpItems()
        {
            // _topUpCost is the figure last computed for the button, so the charge matches what
            // was displayed.
            if (!_inventoryManager.CanAfford(Currency.SC, _topUpCost))
            {
                _modalDialogueManager.CreatePurchaseMoreCurrencyPrompt(Currency.SC);
                return;
            }

            _inventoryManager.ModifyCurrency(Currency.SC, -_topUpCost);
            _inventoryManager.ModifyItems(_topUpItems);
            _statisticsManager.SendEvent(TrackedEvent.TopupCatItems);
            // Rebuilding the rows shows the new item counts and re-evaluates both buttons, which
            // normally hides the top-up button because the shortfall is now zero.
            CreateLevelUpRequirements();
        }

        public void GoToNextCat()
        {
            ChangeCat(1);
        }

        public void GoToPreviousCat()
        {
            ChangeCat(-1);
        }

        /// <summary>
        /// Steps through all cats in display order and wraps at both ends. It does nothing when
        /// there is exactly one cat.
        /// </summary>
        private void ChangeCat(int indexDelta)
        {
            List<CatInstance> cats = _worldManager.GetAllCats();
            List<CatItemData> itemDataList = new List<CatItemData>();

            foreach (var item in cats)
            {
                itemDataList.Add(item.Data as CatItemData);
            }
            
            List<CatItemData> sortedCats = _catManager.SortCatsForDisplay(itemDataList);
            
            if (sortedCats.Count == 1)
            {
                return;
            }

            CatItemData currentCatData = _catInstance.Data as CatItemData;
            int currentIndex = sortedCats.IndexOf(currentCatData);

            int newIndex = currentIndex + indexDelta;

            // For example, with 5 cats, stepping back from index 0 gives 4, and stepping forward
            // from index 4 gives 0.
            if (newIndex < 0)
            {
                newIndex = sortedCats.Count - 1;
            }
            else if (newIndex > sortedCats.Count - 1)
            {
                newIndex = 0;
            }

            string catID = sortedCats[newIndex].ID;

            // The next cat is fetched from the world by item ID, then opened with one of the
            // listed animations picked at random.
            _catInstance = _worldManager.GetCatForItemID(catID);

            string[] animations = { "Idle", "Sit_Bottom", "Sit_Knead", "Sit_Lick_Hand", "Sit_Roast", "Knead", "Sit_Idle" };
            OpenPanel(_catInstance, animations.RandomItem());
        }
    }
}
