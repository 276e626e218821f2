/*
 * A Unity UI card shows one cat in an inventory grid in one of three states, chosen from
 * `ItemInstance` and the cat's level. A locked card has no instance and shows the unlock level and
 * a black silhouette. An owned level-0 cat shows a black silhouette and an adoption hint. A cat at
 * level 1 or higher shows its name, first trait, level, requirement bars and a promotion hint.
 * `Factory` sets the data fields before `Start` runs, and `Start` resolves child objects by name,
 * builds the card, and subscribes to upgrade-status changes so `RefreshCard` can rebuild it later.
 * The cat is drawn either as a static portrait, when the `LowGraphicsMode` pref is 1, or as a
 * Spine skeleton filmed by a child camera into a `RenderTexture` shown by a `RawImage`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CatCafe.Instances;
using CatCafe.Data;
using CatCafe.Managers;
using Spine.Unity;
using UnityEngine.UI;
using CatCafe.Localization;
using DG.Tweening;
using Zenject;
using Spine;
using Runaway.Extensions;
using CatCafe.UI.UIButton;

namespace CatCafe.UI.CatInventory
{
    /// <summary>
    /// The card can be rebuilt many times through `RefreshCard`, so each setup pass first hides or
    /// resets the pieces an earlier state may have left visible.
    /// </summary>
    public class CatInventoryCards : MonoBehaviour
    {
        // Fields
        private Image _traits;
        private Text _nameText;
        private LocalizedText _localizedName;
        [HideInInspector]
        public SkeletonAnimation _skeletonAnimation;
        private RawImage _rawImage;
        private SkeletonGraphic _curtain;
        private Image _backgroundOutline;
        private Transform _traitAndLevelHolder;
        private Image _traitBG;
        private Image _levelBG;
        private Text _levelText;
        private Text _unlockedAtText;
        private LocalizedText _localizedUnlockText;
        private new Camera _camera;
        private GameObject _softGuidance;
        private GameObject _lockedHolder;
        private Transform _requirementsPanel;
        private Transform _requirementsContents;
        private Image _promotionGuidance;
        private Image _adoptionGuidance;
        private Text _adoptText;
        private Transform _matchHolder;
        private Image _match1;
        private Image _match2;
        private Image _match3;
        private GameObject _reqBGArtHolder;
        private List<CatLevelUpRequirement> _reqList = new List<CatLevelUpRequirement>();
        private GameObject _badgeHolder;
        private Image _staticPreviewSprite;
        /// <summary>
        /// The last started pulse coroutines are kept so `SoftGuidance` can stop them before
        /// starting new ones; otherwise several loops would fight over the same image alpha.
        /// </summary>
        private Coroutine _promotionGuidanceRoutine;
        private Coroutine _adoptionGuidanceRoutine;

        // References
        public ItemInstance ItemInstance;
        public CatItemData CatItemData;
        private DataManager _dataManager;
        private CatManager _catManager;
        private ResourceManager _resourceManager;
        private WorldManager _worldManager;
        private StartOfGameManager _startOfGameManager;
        private MenuManager _menuManager;

        /// <summary>
        /// Created once, on the first high-graphics setup, and reused by later refreshes;
        /// `OnDestroy` releases it.
        /// </summary>
        private RenderTexture rt;

        /// <summary>
        /// Zenject factory: `base.Create` returns an injected card, and the data fields are
        /// assigned right after. Unity calls `Start` later, so `SetupCardFields` already sees them.
        /// </summary>
        public class Factory : Factory<CatInventoryCards>
        {
            [Inject]
            public void Initialise()
            {
            }

            public CatInventoryCards Create(ItemInstance itemInstance, CatItemData itemData)
            {
                var inventoryCard = base.Create();
                // The cast accepts null but throws for an `ItemInstance` that is not a
                // `CatInstance`.
                inventoryCard.ItemInstance = (CatInstance)itemInstance;
                inventoryCard.CatItemData = itemData;
                return inventoryCard;
            }

            public CatInventoryCards Create(CatItemData data)
            {
                var inventoryCard = base.Create();
                // A null instance is what marks the card as locked in every later branch.
                inventoryCard.ItemInstance = null;
                inventoryCard.CatItemData = data;
                return inventoryCard;
            }
        }

        /// <summary>
        /// Called by Zenject with the scene managers before `Start`, which relies on `_catManager`
        /// and `_menuManager` being set.
        /// </summary>
        [Inject]
        public void Initialise(DataManager dataManager, CatManager catManager, ResourceManager resourceManager, WorldManager worldManager,
            StartOfGameManager startOfGameManager, MenuManager menuManager)
        {
            this._dataManager = dataManager;
            this._catManager = catManager;
            this._resourceManager = resourceManager;
            this._worldManager = worldManager;
            this._startOfGameManager = startOfGameManager;
            this._menuManager = menuManager;
        }

        private void Start()
        {
            // `FindReferences` must run first, because `SetupCardFields` writes to the objects it
            // finds.
            FindReferences();
            SetupCardFields();

            // Removed again in `OnDestroy`, so a destroyed card is not called back by the manager.
            _catManager.OnCatUpgradeStatusChanged += RefreshCard;
            GetComponent<CustomButton>().RegisterEvent(OpenCatDetail);
        }

        /// <summary>
        /// A locked card has no instance, so only owned cats (adopted or waiting at level 0) open
        /// their details.
        /// </summary>
        private void OpenCatDetail()
        {
            if (ItemInstance != null)
            {
                _menuManager.OpenCatDetail(ItemInstance as CatInstance);
            }
        }

        private void FindReferences()
        {
            // Each lookup is by child name or path, and several search under an object found just
            // before. A renamed child in the prefab leaves a null field, or throws at the next
            // chained lookup.
            _backgroundOutline = transform.SearchForNamedChild<Image>("BackgroundOutline");
            _requirementsPanel = transform.SearchForNamedChild("ReqRoot");
            _requirementsContents = transform.SearchForNamedChild("ReqRoot/Content");
            _reqBGArtHolder = _requirementsPanel.SearchForNamedChild("BGArtHolder").gameObject;

            _staticPreviewSprite = transform.SearchForNamedChild<Image>("CatPreviewSprite");
            _skeletonAnimation = transform.SearchForNamedChild<SkeletonAnimation>("Spine GameObject (Cat)");
            _traitAndLevelHolder = transform.SearchForNamedChild<Transform>("TraitAndLevelHolder");
            _traitBG = _traitAndLevelHolder.SearchForNamedChild<Image>("TraitBacking");
            _traits = _traitBG.transform.SearchForNamedChild<Image>("Traits/Trait1");
            _levelBG = _traitAndLevelHolder.SearchForNamedChild<Image>("LevelBacking");
            _levelText = _levelBG.transform.SearchForNamedChild<Text>("LevelStar/Value");
            _nameText = transform.SearchForNamedChild<Text>("Name");
            _localizedName = _nameText.GetComponent<LocalizedText>();
            _curtain = transform.SearchForNamedChild<SkeletonGraphic>("Curtain");
            _lockedHolder = transform.SearchForNamedChild("LockedHolder").gameObject;
            _unlockedAtText = _lockedHolder.transform.SearchForNamedChild<Text>("Contents/UnlockedAtText");
            _localizedUnlockText = _unlockedAtText.GetComponent<LocalizedText>();
            _camera = transform.SearchForNamedChild<Camera>("Camera");
            _rawImage = transform.SearchForNamedChild<RawImage>("RawImage");
            _softGuidance = transform.SearchForNamedChild("SoftGuidance").gameObject;
            _promotionGuidance = transform.SearchForNamedChild<Image>("PromotionGuidance");
            _adoptionGuidance = transform.SearchForNamedChild<Image>("AdoptionGuidance");
            _adoptText = transform.SearchForNamedChild<Text>("AdoptText", true);

            _badgeHolder = transform.SearchForNamedChild("BadgeHolder").gameObject;
            _matchHolder = _requirementsPanel.SearchForNamedChild("MatchHolder");
            _match1 = _matchHolder.SearchForNamedChild<Image>("Match1");
            _match2 = _matchHolder.SearchForNamedChild<Image>("Match2");
            _match3 = _matchHolder.SearchForNamedChild<Image>("Match3");
        }

        private void SetupCardFields()
        {
            // Placeholder kept for locked and level-0 cats; only the level-1+ branch of
            // `InstancedSetup` replaces it with the localized cat name.
            _nameText.text = "? ? ?";

            if (ItemInstance == null)
            {
                _unlockedAtText.gameObject.SetActive(true);
                _lockedHolder.SetActive(true);
                // The key is set first and the number appended after, so with `LevelUnlocked` 5
                // the text reads as the localized level word followed by " 5". Because the key is
                // set again on each refresh, the number does not pile up.
                _localizedUnlockText.SetKeyAndUpdate("LEVEL");
                _unlockedAtText.text = _unlockedAtText.text + " " + CatItemData.LevelUnlocked.ToString();

                _startOfGameManager.SetCatInventoryCardsSoftGuidance(false);

                // A locked card has no cat to film, so the camera and skeleton are turned off and
                // no render texture is made.
                _rawImage.gameObject.SetActive(false);
                _camera.gameObject.SetActive(false);
                _skeletonAnimation.gameObject.SetActive(false);
            }
            else
            {
                _lockedHolder.SetActive(false);
                _unlockedAtText.gameObject.SetActive(false);
            }

            _traitBG.gameObject.SetActive(false);
            _traits.gameObject.SetActive(false);
            _badgeHolder.SetActive(false);

            // Hints are reset here on every pass; `SoftGuidance` later decides which one to show.
            _softGuidance.SetActive(false);

            var softGuidances = _softGuidance.GetComponentsInChildren<SoftGuidanceHint>();
            foreach (var softGuidanceHint in softGuidances)
            {
                softGuidanceHint.Stop();
            }

            // Hidden as a baseline; `InstancedSetup` turns it back on for owned cats.
            SetLevelUpRequirementsPanelActive(false);            
            
            if (ItemInstance != null)
            {
                InstancedSetup();
            }
            else
            {
                // The silhouette is tinted on whichever image the graphics mode actually displays.
                if(PlayerPrefs.GetInt("LowGraphicsMode") == 1)
                    _staticPreviewSprite.color = Color.black;
                else
                    _rawImage.color = Color.black;
                
                // Locked cards use the stage 1 curtain pose; owned level-0 cats get stage 2 in
                // `InstancedSetup`.
                _curtain.AnimationState.SetAnimation(0, "Stage_1_Idle", false);
            }
        }

        /// <summary>
        /// Handler for the manager event; the bool is not used, and the card rebuilds from its
        /// current data and instance.
        /// </summary>
        public void RefreshCard(bool catsAvailableForUpgrade)
        {
            RefreshCard(CatItemData, ItemInstance as CatInstance);
        }

        /// <summary>
        /// This method will clear and repopulate the card based on a cat's new status data.
        /// </summary>
        public void RefreshCard(CatItemData catData, CatInstance instance = null)
        {
            // The object is activated first, because coroutines can only start on a GameObject
            // that is active.
            gameObject.SetActive(true);
            _softGuidance.SetActive(false);
            _promotionGuidance.enabled = false;
            _adoptionGuidance.enabled = false;

            var softGuidances = _softGuidance.GetComponentsInChildren<SoftGuidanceHint>();
            foreach(var softGuidanceHint in softGuidances)
            {
                softGuidanceHint.Stop();
            }

            CatItemData = catData;
            ItemInstance = instance;

            SetupCardFields();

            // Still guarded, because an inactive parent keeps the card inactive in the hierarchy
            // even after `SetActive(true)`.
            if(gameObject.activeInHierarchy)
                StartCoroutine(SoftGuidance());
        }      

        /// <summary>
        /// Stops any running pulses and hides both hints, then, for an owned cat that
        /// `CatCanBeUpgraded` allows, shows one hint: adoption at level 0, promotion otherwise.
        /// Locked cards get no hint.
        /// </summary>
        private IEnumerator SoftGuidance()
        {
            if (_promotionGuidanceRoutine != null)
            {
                StopCoroutine(_promotionGuidanceRoutine);
            }

            if (_adoptionGuidanceRoutine != null)
            {
                StopCoroutine(_adoptionGuidanceRoutine);
            }

            _adoptionGuidance.enabled = false;
            _promotionGuidance.enabled = false;

            if (ItemInstance != null)
            {
                if ((ItemInstance as CatInstance).Level != 0)      //level up guidance
                {
                    if (_catManager.CatCanBeUpgraded(ItemInstance as CatInstance))
                    {
                        _promotionGuidance.enabled = true;
                        while (!_promotionGuidance.gameObject.activeInHierarchy)
                        {
                            // Waits one frame at a time until the hint is visible in the
                            // hierarchy, so the pulse coroutine is not started while it is hidden.
                            yield return 0;
                        }

                        _promotionGuidanceRoutine = StartCoroutine(EaseGuidance(_promotionGuidance));
                    }
                }
                else    //adopt guidance
                {
                    if (_catManager.CatCanBeUpgraded(ItemInstance as CatInstance))
                    {
                        _adoptionGuidance.enabled = true;
                        while (!_adoptionGuidance.gameObject.activeInHierarchy)
                        {
                            yield return 0;
                        }

                        _adoptionGuidanceRoutine = StartCoroutine(EaseGuidance(_adoptionGuidance));
                    }
                }
            }
        }        
        
        /// <summary>
        /// Colours and fills three segments of the requirement bar from the current inventory and
        /// the cat's hearts.
        /// </summary>
        private void RefreshBarRequirements()
        {
            _reqBGArtHolder.SetActive(false);
            _matchHolder.gameObject.SetActive(true);
            var catInstance = ItemInstance as CatInstance;
            var catData = _dataManager.CatsDB.GetByID(catInstance.ItemID);
            var reqList = _catManager.GetItemRequirementsToUpgradeForCatInstance(catInstance);
            var reqAmount = reqList.Count;

            // Index 1 drives `_match2`, and every other index drives `_match1`. Because the loop
            // runs downward, index 0 is written last and wins if more than two item requirements
            // exist.
            for (int i = reqAmount - 1; i >= 0; i--)
            {
                var itemId = reqList[i].id;
                long itemAmount = _worldManager.GetInventory().GetItemAmount(itemId);
                var requiredAmount = reqList[i].amount;
                if(i == 1)
                {
                    if(itemAmount >= requiredAmount)
                        _match2.color = ColourReference.GetColour(ColourEnum.CompleteBar);
                    else
                        _match2.color = ColourReference.GetColour(ColourEnum.IncompleteBar);

                    // Requirement index 1 maps onto the middle segment of one shared bar image,
                    // from a fill of 0.36 to 0.64. Example: 3 of 6 items gives 0.36 + 0.5 * 0.28 =
                    // 0.50. Progress is clamped so more than the required amount stops at 0.64; a
                    // required amount of zero divides to infinity or NaN.
                    var fillValue = Mathf.Clamp01((float) itemAmount / (float) requiredAmount);
                    fillValue = 0.36f + fillValue * 0.28f;
                    _match2.fillAmount = fillValue;
                }
                else
                {
                    if(itemAmount >= requiredAmount)
                        _match1.color = ColourReference.GetColour(ColourEnum.CompleteBar);
                    else
                        _match1.color = ColourReference.GetColour(ColourEnum.IncompleteBar);

                    // The first segment spans 0 to 0.31. Example: 2 of 4 items gives 0.5 * 0.31 =
                    // 0.155.
                    var fillValue = Mathf.Clamp01((float) itemAmount / (float) requiredAmount);
                    fillValue *= 0.31f;

                    _match1.fillAmount = fillValue;
                }
            }

            // Hearts are not clamped. For example, 5 of 10 gives 0.68 + 0.5 * 0.32 = 0.84, while
            // 15 of 10 computes 1.16, which `Image.fillAmount` clamps to 1.
            var heartAmount = catInstance._heartsForLevel;

            var requirement = _catManager.GetHeartRequirementsToUpgradeForRarityAndLevel(catData.Rarity, catInstance.Level);
            var heartFillValue = (float) heartAmount / (float) requirement;
            _match3.fillAmount = 0.68f + heartFillValue * 0.32f;            // min 0.68, max 1

            // A segment counts as complete at equal or greater amounts, so exactly meeting the
            // requirement already turns it pink.
            if (heartAmount >= requirement)
                _match3.color = ColourReference.GetColour(ColourEnum.HeartPink);
            else
                _match3.color = ColourReference.GetColour(ColourEnum.IncompleteBar);
        }
        
        /// <summary>
        /// Shows the requirement bars for levels up to 9 and hides the panel from level 10 on.
        /// </summary>
        private void SetupLevelRequirements(CatInstance catInstance)
        {
            if (!_requirementsPanel.gameObject.activeSelf)
            {
                // The panel is activated before `RemoveLevelUpRequirements`, because
                // `GetComponentsInChildren` skips components under inactive objects by default.
                SetLevelUpRequirementsPanelActive(true);
            }

            RemoveLevelUpRequirements();

            if (catInstance.Level <= 9)
            {
                RefreshBarRequirements();
            }
            else
            {
                SetLevelUpRequirementsPanelActive(false);
            }
        }
        
        /// <summary>
        /// `Destroy` takes effect at the end of the frame, so the removed objects are still present
        /// for the rest of this call.
        /// </summary>
        private void RemoveLevelUpRequirements()
        {
            _reqList.Clear();

            var reqs = GetComponentsInChildren<CatLevelUpRequirement>();
            for (int i = 0; i < reqs.Length; i++)
                Destroy(reqs[i].gameObject);
        }
        
        private void SetLevelUpRequirementsPanelActive(bool active)
        {
            _requirementsPanel.gameObject.SetActive(active);
        }

        /// <summary>
        /// Builds the owned-cat view. It picks the renderer for the graphics mode, colours the
        /// outline by rarity, then branches on level 0 against higher levels and starts the hint
        /// coroutine.
        /// </summary>
        private void InstancedSetup()
        {
            var catInstance = (CatInstance)ItemInstance;
            
            _unlockedAtText.gameObject.SetActive(false);
            _lockedHolder.SetActive(false);

            // `PlayerPrefs.GetInt` returns 0 for a missing key, so the animated path is the
            // default.
            var isLowGraphicsMode = (PlayerPrefs.GetInt("LowGraphicsMode") == 1);
            
            if (isLowGraphicsMode)
            {
                _staticPreviewSprite.gameObject.SetActive(true);
                    
                _rawImage.gameObject.SetActive(false);
                _camera.gameObject.SetActive(false);
                _skeletonAnimation.gameObject.SetActive(false);
                    

                SetCatPreviewSprite(catInstance);
            }
            else
            {
                _staticPreviewSprite.gameObject.SetActive(false);
                    
                _rawImage.gameObject.SetActive(true);
                _camera.gameObject.SetActive(true);
                _skeletonAnimation.gameObject.SetActive(true);
                    
                SetCatSkin(catInstance);
                SetCameraRenderTexture();
            }
            
            Color outlineColour = ColourReference.GetColourFromItemRarity(CatItemData.Rarity);
            _backgroundOutline.color = outlineColour;

            // An empty id stops here, after the renderer and outline are set, so no requirements,
            // name or hints are filled in.
            if (catInstance.ItemID == string.Empty)
                return;

            if (catInstance.Level != 0)
            {
                _adoptText.gameObject.SetActive(false);

                SetupLevelRequirements(catInstance);

                // Only the first trait is shown; an empty `Traits` array would throw here.
                _resourceManager.GetSpriteFromCatTraitIntoImage(CatItemData.Traits[0], _traits);
                _localizedName.SetKeyAndUpdate(CatItemData.Name);
                _curtain.gameObject.SetActive(false);
                _traitAndLevelHolder.gameObject.SetActive(true);
                _requirementsContents.gameObject.SetActive(true);
                _lockedHolder.SetActive(false);
                _unlockedAtText.gameObject.SetActive(false);
                
                if (isLowGraphicsMode)
                {
                    _staticPreviewSprite.gameObject.SetActive(true);
                    
                    _rawImage.gameObject.SetActive(false);
                    _camera.gameObject.SetActive(false);
                    _skeletonAnimation.gameObject.SetActive(false);
                }
                else
                {
                    _staticPreviewSprite.gameObject.SetActive(false);
                    
                    _rawImage.gameObject.SetActive(true);
                    _camera.gameObject.SetActive(true);
                    _skeletonAnimation.gameObject.SetActive(true);
                    // Restores full colour, since a reused card may still carry the black tint
                    // from a level-0 or locked state.
                    _rawImage.color = Color.white;
                }

                _traitBG.gameObject.SetActive(true);
                _traits.gameObject.SetActive(true);

                _levelText.text = catInstance.Level.ToString();

                // The badge appears only at exactly level 10, the same level where
                // `SetupLevelRequirements` hides the bars.
                if (catInstance.Level == 10)
                {
                    _badgeHolder.SetActive(true);
                }
                else
                {
                    _badgeHolder.SetActive(false);
                }
            }
            else
            {
                // Level-0 cats keep the panel frame on but hide the bars, contents and art.
                _requirementsPanel.gameObject.SetActive(true);
                _matchHolder.gameObject.SetActive(false);
                _requirementsContents.gameObject.SetActive(false);
                _adoptText.gameObject.SetActive(false);
                _reqBGArtHolder.gameObject.SetActive(false);

                _traitAndLevelHolder.gameObject.SetActive(false);

                if(isLowGraphicsMode)
                    _staticPreviewSprite.color = Color.black;
                else
                    _rawImage.color = Color.black;
                
                _curtain.AnimationState.SetAnimation(0, "Stage_2_Idle", false);
            }

            _lockedHolder.SetActive(false);
            _unlockedAtText.gameObject.SetActive(false);

            // Skipped while the card is inactive in the hierarchy; `RefreshCard` starts the hint
            // again after activating it.
            if (gameObject.activeInHierarchy)
                StartCoroutine(SoftGuidance());
        }

        /// <summary>
        /// Loops without end, until `SoftGuidance` stops it, moving alpha between 0.4 and 0.9 at
        /// 0.4 per second. Each half of the cycle takes about 0.5 / 0.4 = 1.25 s, so a full pulse
        /// lasts about 2.5 s.
        /// </summary>
        private IEnumerator EaseGuidance(Image guidanceImage)
        {
            var guidanceColor = guidanceImage.color;
            guidanceColor.a = 0.4f;
            guidanceImage.color = guidanceColor;
            var fadingIn = true;
            var speed = 0.4f;

            while (true)
            {
                guidanceColor = guidanceImage.color;

                if (fadingIn)
                {
                    guidanceColor.a += Time.deltaTime * speed;
                    guidanceImage.color = guidanceColor;
                    // The check runs after the step, so alpha can pass 0.9 or drop below 0.4 by
                    // one frame's change before it turns around.
                    if (guidanceColor.a >= 0.9f)
                    {
                        fadingIn = false;
                    }
                }
                else
                {
                    guidanceColor.a -= Time.deltaTime * speed;
                    guidanceImage.color = guidanceColor;
                    if (guidanceColor.a <= 0.4f)
                    {
                        fadingIn = true;
                    }
                }
                yield return 0;
            }
        }

        private void SetCameraRenderTexture()
        {
            // Later refreshes keep the existing texture, so only one is made per card.
            if (rt != null)
            {
                return;
            }

            // 256x256 colour target with a 16-bit depth buffer, shared between the camera output
            // and the `RawImage` display.
            rt = new RenderTexture(256, 256, 16, RenderTextureFormat.ARGB32);
            rt.Create();
            _camera.targetTexture = rt;
            _rawImage.texture = rt;
        }

        private void SetCatPreviewSprite(CatInstance instance)
        {
            // The portrait loads asynchronously, so the callback can arrive after the card is
            // destroyed. Unity's `==` reports destroyed objects as null, which makes the check
            // skip them.
            _resourceManager.GetCatPortraitAsync(_dataManager.CatsDB.GetByID(instance.ItemID).ResourceTag,
                (sprite) =>
                {
                    if (_staticPreviewSprite != null)
                    {
                        _staticPreviewSprite.color = instance.Level == 0 ? Color.black : Color.white;
                        _staticPreviewSprite.sprite = sprite;
                        // `SetNativeSize` sets the rect to the sprite's pixel size, and the fixed
                        // 0.55 scale then shrinks it to fit the card.
                        _staticPreviewSprite.SetNativeSize();
                        _staticPreviewSprite.transform.localScale = new Vector3(0.55f, 0.55f, 1f);
                    }
                });
        }

        private void OnDestroy()
        {
            _catManager.OnCatUpgradeStatusChanged -= RefreshCard;

            if (rt != null)
            {
                // `Release` frees the texture's GPU memory.
                rt.Release();
            }
        }

        /// <summary>
        /// Puts the cat's skin on the skeleton and starts a looping idle animation with a random
        /// choice, speed and start time, so cards side by side do not move in step.
        /// </summary>
        private void SetCatSkin(CatInstance instance)
        {
            string skinName = CatItemData.ResourceTag;

            _skeletonAnimation.Skeleton.SetSkin(skinName);
            Spine.AnimationState animationState = _skeletonAnimation.AnimationState;

            string[] usableAnimations = new string[] { "Idle", "Sit_Bottom", "Sit_Knead", "Sit_Lick_Hand", "Sit_Roast", "Knead", "Sit_Idle" };
            string chosenAnimation = usableAnimations[UnityEngine.Random.Range(0, usableAnimations.Length)];

            animationState.SetAnimation(0, chosenAnimation, true);
            animationState.TimeScale = UnityEngine.Random.Range(0.7f, 1.3f);
            // Resets bones that the previous skin or animation may have left posed before the new
            // random start time is applied.
            _skeletonAnimation.skeleton.SetBonesToSetupPose();

            _skeletonAnimation.state.GetCurrent(0).TrackTime = UnityEngine.Random.Range(0f, _skeletonAnimation.Skeleton.Data.FindAnimation(chosenAnimation).Duration);
            // A zero-time update applies the pose at once, so the first rendered frame already
            // shows the chosen animation.
            _skeletonAnimation.Update(0f);
        }
    }
}
