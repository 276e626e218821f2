/*
 * Runs the delivery-basket reward screen: the player swipes to open a basket, each reward is
 * revealed one at a time on an animated card, and small summary cards are then laid out with
 * optional reward multipliers. Show starts FullRewardAnimationRun, which walks
 * DeliveryManager.DeliveryRewardCards in order, plays one reveal coroutine per reward and creates
 * one summary card through the injected factory for each reward shown. HandleDrag and the public
 * FastForwardCard flag are the inputs that move the sequence on, through WaitForSwipe and
 * WaitForTap. Finishing a rewarded video calls MultiplyRewards, which grants extra copies and
 * animates the multiplier onto the summary cards. Setup must have cached the scene references
 * before any of this runs; Hide destroys the cards and deactivates the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Data;
using CatCafe.Effects;
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Instances;
using CatCafe.Localization;
using CatCafe.Managers;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ItemType = CatCafe.Enums.ItemType;

namespace CatCafe.UI.Delivery
{
    /// <summary>
    /// MonoBehaviour placed three levels below the screen root; it also parents the summary cards
    /// it creates to its own transform.
    /// </summary>
    public class DeliveryRewardContainer : MonoBehaviour
    {
        private DeliveryRewardCard.Factory  _deliveryRewardCardFactory;
        private DeliveryManager             _deliveryManager;
        private DataManager                 _dataManager;
        private WorldManager                _worldManager;
        private InventoryManager            _inventoryManager;
        private ResourceManager             _resourceManager;
        private AudioManager                _audioManager;
        private IGEventManager              _igEventManager;
        /// <summary>
        /// Delivery being shown; set by Show and cleared by Hide, and read at the end of the run to
        /// decide whether a Free delivery offers the video multiplier.
        /// </summary>
        private DeliveryEventArgs           _currentDelivery;
        private VideoPlayer                 _videoPlayer;
        private ItemManager                 _itemManager;
        private ModalDialogueManager        _modalDialogueManager;
        private LocalizationManager         _localizationManager;
        private DeviceManager               _deviceManager;
        private GamePauseManager               _gamePauseManager;

        private Text _tapToContinue;
        private Text _swipeUpToOpen;
        /// <summary>
        /// Count shown on the reveal card's currency counter; each reveal sets it to the inventory
        /// amount minus the reward, and PerformRewardAnimation then raises it one step at a time.
        /// </summary>
        private float _initialItemAmount;
        /// <summary>
        /// Summary cards created during the current run, in reward order; they stay inactive until
        /// the fade has finished and are destroyed by Hide.
        /// </summary>
        private List<DeliveryRewardCard> _deliveryRewardCards = new List<DeliveryRewardCard>();
        private Text _specialText;
        private LocalizedText _localizedSpecialText;
        
        private ParticleSystem _newCatParticles;
        private ParticleSystem _epicCatParticles;
        private ParticleSystem _legendaryCatParitcles;
        
        /// <summary>
        /// Public value exposed in the Inspector; nothing in this class reads it.
        /// </summary>
        public float animationSpeed = 0.2f;
        /// <summary>
        /// Seconds waited after each card whose multiplier is animated, so the cards light up one
        /// after another.
        /// </summary>
        public float MultiplierAnimationDelayBetweenCards = 0.1f;

        private const int       FYBER_PAYOUT_HACK_MIN_DURATION  = 10;
        private const string    REWARDS_LOCALISATION_KEY        = "REWARDS_TITLE";
        private const string    VIDEO_ERROR_TITLE_LOCALISATION_KEY = "SHOP_ERROR_TITLE";
        /// <summary>
        /// Body text keys for the alert shown when a video ends without a reward; only the
        /// Interrupted and Error results have an entry, and both share the SHOP_ERROR_TITLE title.
        /// </summary>
        private static readonly Dictionary<VideoResult, string> VIDEO_ERROR_DESCRIPTIONS_LOCALISATION_KEYS = new Dictionary<VideoResult, string>
        {
            { VideoResult.Interrupted,  "VIDEO_INTERRUPTED_DESCRIPTION" },
            { VideoResult.Error,        "VIDEO_ERROR_DESCRIPTION" }
        };
        
        /// <summary>
        /// Factor used the next time a finished video pays out; the setter also relabels the
        /// multiply button.
        /// </summary>
        public int RewardMultiplier {
            get{ return _rewardMultiplier; }
            set
            {
                _rewardMultiplier = value;
                // The button label is first reset to the localized rewards title and then
                // prefixed, so a value of 3 produces "3x " followed by that title.
                _localizedMultiplierText.SetKeyAndUpdate(REWARDS_LOCALISATION_KEY);
                _summaryCardMultiplierText.text = _rewardMultiplier + "x " + _summaryCardMultiplierText.text;
            }
        }

        /// <summary>
        /// References are cached as early as possible; Show and Hide call Setup again if the root
        /// is still missing.
        /// </summary>
        private void Awake()
        {
            Setup();
        }

        /// <summary>
        /// Local position where each reveal card starts, small and off to one side, before it moves
        /// into view.
        /// </summary>
        public Vector2 StartingAnimationCardPosition;
        public Vector2 TargetAnimationCardPosition;
        /// <summary>
        /// Alternative target position used when DeviceManager reports a tall screen.
        /// </summary>
        public Vector2 TargetAnimationCardPositionIPhoneX;

        private bool _setupComplete;


        /// <summary>
        /// Shared root of the whole reward screen, found as the great-grandparent of this object;
        /// every cached child below is looked up from it or from its descendants.
        /// </summary>
        private Transform        _deliveryRewardsRoot;

        private Transform        _animationCardHolder;
        private Image            _animationCardCatImage;
        private Image            _animationCardTraitImage;
        private GameObject       _levelHolder;
        private GameObject       _traitHolder;
        private Image            _animationCardLevelImage;

        private Text             _amountOfCardsText;
        private Image            _amountOfCardsImage;

        private Text             _nameText;
        private LocalizedText    _localizedName;

        private GameObject       _fade;

        private Transform        _basket;
        private GameObject       _basketLid;
        private GameObject       _basketFront;
        private GameObject       _basketFull;
        private GameObject       _light;

        private Image        _border;
        private Image        _amountRarity;

        private LocalizedText    _descriptionText;

        private RectTransform   _rewardMultiplierButtons;
        private Text            _summaryCardMultiplierText;
        private LocalizedText   _localizedMultiplierText;

        private GameObject       _applicableCatsHolder;
        private GameObject       _plusMoreText;
        private Text             _revealCardMultiplierText;
        private Image[]          _applicableCatsImages;
        private CatManager       _catManager;

        private GameObject       _currencyHolder;
        private Text             _currencyText;
        private Image            _currencyImage;
        /// <summary>
        /// Event currency sprite loaded asynchronously in Show; it may still be unset until the
        /// load callback runs.
        /// </summary>
        private Sprite           _eventCurrencyImage;
        private string           _eventCurrencyName;

        /// <summary>
        /// Set by HandleDrag once the swipe passes its threshold; WaitForSwipe polls it, and
        /// FullRewardAnimationRun clears it at the start of each run.
        /// </summary>
        private bool             _dragged          = false;
        /// <summary>
        /// Gates HandleDrag so swipes are ignored until the basket sequence has started.
        /// </summary>
        private bool             readyForDrag      = false;

        private GameObject       _closeButton;

        /// <summary>
        /// Set outside this class when the player taps; it ends WaitForTap and skips the currency
        /// count-up. Each reveal card and each basket opening clears it.
        /// </summary>
        public bool         FastForwardCard = false;
        /// <summary>
        /// Seconds waited before a video multiplier is animated onto the summary cards.
        /// </summary>
        private const float MULTIPLIER_PAYOUT_DELAY = 0.5f;


        /// <summary>
        /// Default video multiplier; ShowVideoWithRewardMultiplier replaces it before a video
        /// starts.
        /// </summary>
        private int _rewardMultiplier = 2;

        /// <summary>
        /// Multipliers from the active in-game event, keyed by item type, collected while rewards
        /// are revealed. It is cleared at the start of each run and combined with the video factor
        /// in ShowMultiplier(int).
        /// </summary>
        private Dictionary<ItemType, int> _rewardItemsToMultipliers = new Dictionary<ItemType, int>();


        /// <summary>
        /// Resolves every UI element by name under the screen root and caches it. Each lookup
        /// depends on the exact hierarchy names, and the later steps search inside earlier results,
        /// so the order of the lookups matters.
        /// </summary>
        private void Setup()
        {
            _setupComplete = true;
            // The component sits three levels below the screen root, so the root is three parents
            // up.
            _deliveryRewardsRoot = transform.parent.parent.parent;
            _light = _deliveryRewardsRoot.SearchForNamedChild("Light").gameObject;

            _basket = _deliveryRewardsRoot.SearchForNamedChild("Basket");
            _basketFront = _basket.SearchForNamedChild("BasketFront").gameObject;
            _basketLid = _basketFront.transform.SearchForNamedChild("BasketLid").gameObject;
            _basketFull = _basket.SearchForNamedChild("BasketFull").gameObject;

            _animationCardHolder = _basket.SearchForNamedChild("CardCanvas/AnimationCardHolder");
            _animationCardCatImage = _animationCardHolder.SearchForNamedChild<Image>("CatImage");
            _traitHolder = _animationCardHolder.transform.SearchForNamedChild("TraitBG").gameObject;
            _animationCardTraitImage = _traitHolder.transform.SearchForNamedChild<Image>("TraitImage");
            _levelHolder = _animationCardHolder.transform.SearchForNamedChild("LevelImage").gameObject;
            _animationCardLevelImage = _levelHolder.transform.SearchForNamedChild<Image>("Image");

            _amountOfCardsImage = _animationCardHolder.SearchForNamedChild<Image>("AmountOfCardsImage");
            _amountRarity = _amountOfCardsImage.transform.SearchForNamedChild<Image>("AmountRarity");
            _amountOfCardsText = _amountOfCardsImage.transform.SearchForNamedChild<Text>("AmountOfCardsText");

            _border = _animationCardHolder.transform.SearchForNamedChild<Image>("BG/Border");

            _descriptionText = _animationCardHolder.transform.SearchForNamedChild<LocalizedText>("DescriptionText");

            _nameText = _animationCardHolder.SearchForNamedChild<Text>("CatName/CatName");
            _localizedName = _nameText.GetComponent<LocalizedText>();

            _closeButton = _deliveryRewardsRoot.SearchForNamedChild("Close").gameObject;
            
            _tapToContinue = _deliveryRewardsRoot.SearchForNamedChild<Text>("TapToContinue");
            _swipeUpToOpen = _deliveryRewardsRoot.SearchForNamedChild<Text>("SwipeUpToOpen");

            _fade = _deliveryRewardsRoot.SearchForNamedChild("Fade").gameObject;

            _currencyHolder = _animationCardHolder.SearchForNamedChild("CurrencyHolder").gameObject;
            _currencyText = _currencyHolder.transform.SearchForNamedChild<Text>("ImageAndTextHolder/CurrencyText");
            _currencyImage = _currencyHolder.transform.SearchForNamedChild<Image>("ImageAndTextHolder/CurrencyImage");

            Transform _specialEffect = _deliveryRewardsRoot.SearchForNamedChild("SpecialEffect");
            _specialText = _specialEffect.SearchForNamedChild<Text>("SpecialText");
            _localizedSpecialText = _specialText.GetComponent<LocalizedText>();
            _newCatParticles = _specialEffect.SearchForNamedChild<ParticleSystem>("NewCatParticles");
            _epicCatParticles = _specialEffect.SearchForNamedChild<ParticleSystem>("EpicCatParticles");
            _legendaryCatParitcles = _specialEffect.SearchForNamedChild<ParticleSystem>("LegendaryCatParticles");

            _rewardMultiplierButtons = _deliveryRewardsRoot.SearchForNamedChild<RectTransform>("RewardMultiplierButtons");
            _summaryCardMultiplierText = _rewardMultiplierButtons.SearchForNamedChild<Text>("MultiplyRewardsButton/TextParent/MultiplyRewardsText");
            _localizedMultiplierText = _summaryCardMultiplierText.GetComponent<LocalizedText>();

            _applicableCatsHolder = _animationCardHolder.SearchForNamedChild("ApplicableCatsHolder").gameObject;
            _plusMoreText = _applicableCatsHolder.transform.SearchForNamedChild("CatBox/PlusText").gameObject;
            // All Image components under CatBox/Cats, in hierarchy order; their count limits how
            // many applicable cats a reveal card can show.
            _applicableCatsImages = _applicableCatsHolder.transform.SearchForNamedChild("CatBox/Cats").GetComponentsInChildren<Image>();
            _revealCardMultiplierText = _animationCardHolder.SearchForNamedChild<Text>("MultiplierText");
        }

        /// <summary>
        /// Called by Zenject to inject dependencies; it stores each service and subscribes to video
        /// completion, which OnDestroy undoes.
        /// </summary>
        [Inject]
        public void Initialise(DeliveryRewardCard.Factory deliveryRewardCardFactory,
                               DataManager dataManager,
                               WorldManager worldManager,
                               InventoryManager inventoryManager,
                               DeliveryManager deliveryManager,
                               ResourceManager resourceManager,
                               AudioManager audioManager,
                               IGEventManager igEventManager,
                               VideoPlayer videoPlayer,
                               ItemManager itemManager,
                               ModalDialogueManager modalDialogueManager,
                               LocalizationManager localizationManager,
                               CatManager catManager,
                               DeviceManager deviceManager,
                               GamePauseManager gamePauseManager)
        {
            _deliveryRewardCardFactory  = deliveryRewardCardFactory;
            _dataManager                = dataManager;
            _worldManager               = worldManager;
            _inventoryManager           = inventoryManager;
            _deliveryManager            = deliveryManager;
            _resourceManager            = resourceManager;
            _audioManager               = audioManager;
            _igEventManager             = igEventManager;
            _videoPlayer                = videoPlayer;
            _itemManager                = itemManager;
            _modalDialogueManager       = modalDialogueManager;
            _localizationManager        = localizationManager;
            _catManager                 = catManager;
            _deviceManager              = deviceManager;
            _gamePauseManager           = gamePauseManager;

            _videoPlayer.OnFinish += _videoPlayer_OnFinish;
        }

        private void OnDestroy()
        {
            _videoPlayer.OnFinish -= _videoPlayer_OnFinish;
        }

        /// <summary>
        /// Handles the end of a video. It does nothing unless Setup has run and the reward screen
        /// is active, so videos watched from other screens never multiply delivery rewards here.
        /// </summary>
        private void _videoPlayer_OnFinish(object sender, VideoEventArgs e)
        {
            if (!_setupComplete) { return; }
            if (!_deliveryRewardsRoot.gameObject.activeSelf) { return; }
            
            Debug.Log("Video finished with result: " + e.Result);
            if (e.ShouldGiveReward)
            {
                // Pays out with the factor stored by ShowVideoWithRewardMultiplier or the
                // RewardMultiplier setter.
                MultiplyRewards(_rewardMultiplier);
            }
            else
            {
                // Requests the next video right away so the player can try again after dismissing
                // the alert.
                _videoPlayer.RequestVideo();

                // notify the user that an error occurred
                string title = _localizationManager.GetString(VIDEO_ERROR_TITLE_LOCALISATION_KEY);
                // The description key is looked up by the result, so only results with an entry in
                // the dictionary can reach this line without a missing-key exception.
                string description = _localizationManager.GetString(VIDEO_ERROR_DESCRIPTIONS_LOCALISATION_KEYS[e.Result]);
                
                _modalDialogueManager.CreateAlertDialogue(title, description, null);
            }
        }

        /// <summary>
        /// Entry point for a delivery. It stores the arguments, activates the screen and starts the
        /// basket sequence.
        /// </summary>
        public void Show(DeliveryEventArgs deliveryArgs)
        {
            _currentDelivery = deliveryArgs;
            // Only Free deliveries can offer the video multiplier, so only they request a video
            // ahead of time; the end of the run checks again whether one is available.
            if (_currentDelivery.DeliveryType == DeliveryType.Free)
                _videoPlayer.RequestVideo();

            if (_deliveryRewardsRoot == null) { Setup(); }
            _deliveryRewardsRoot.gameObject.SetActive(true);

            // The event sprite and name are fetched before the run so the event currency reveal
            // can show them; the sprite arrives later through the callback.
            if (_igEventManager.EventIsActive)
            {
                _resourceManager.GetSpriteFromCurrencyAsync(Currency.EventCurrency, sprite =>
                {
                    _eventCurrencyImage = sprite;
                });
                
                _eventCurrencyName = _igEventManager.ActiveIGEvent.EventCurrencyName;
            }

            StartDeliveryAnimation();
        }

        /// <summary>
        /// Clears the current delivery, destroys every summary card and deactivates the screen;
        /// coroutines already running on this component are not stopped here.
        /// </summary>
        public void Hide()
        {
            _currentDelivery = null;
            DestroyCards();
            if (_deliveryRewardsRoot == null)
            {
                Setup();
            }
            _deliveryRewardsRoot.gameObject.SetActive(false);
        }

        /// <summary>
        /// Starts a video only when none is playing, and records the factor for
        /// _videoPlayer_OnFinish to apply.
        /// </summary>
        public void ShowVideoWithRewardMultiplier(int multiplier)
        {
            if (!_videoPlayer.IsWatchingVideo)
            {
                _rewardMultiplier = multiplier;
                _videoPlayer.ShowVideo();
            }
        }

        /// <summary>
        /// Grants multiple-1 extra copies of every delivery reward, because the first copy is
        /// already in the inventory when the screen runs. For example, multiple 3 loops twice and
        /// gives each reward twice more, three in total. A value of 1 or less grants nothing, but
        /// the multiplier animation still runs.
        /// </summary>
        public void MultiplyRewards(int multiple)
        {
            for (int i = 0; i < multiple - 1; i++)
            {
                foreach (var item in _deliveryManager.DeliveryRewardCards)
                {
                    _itemManager.GiveItem(item.GiftItemInstance, true);
                }
            }

            StartCoroutine(ShowMultiplier(multiple));
        }

        /// <summary>
        /// Per-type version: for each entry, every reward whose item type matches the key gets
        /// Value-1 extra copies. For example, {SC: 2} gives each SC reward one more copy; types not
        /// in the dictionary receive nothing.
        /// </summary>
        public void MultiplyRewards(Dictionary<ItemType, int> rewardTypesToMultipliers)
        {
            foreach (KeyValuePair<ItemType, int> dictItem in rewardTypesToMultipliers)
            {
                var items = _deliveryManager.DeliveryRewardCards.Where(i =>
                    i.GiftItemInstance.ItemType == dictItem.Key);

                foreach (var item in items)
                {
                    for (int i = 0; i < dictItem.Value - 1; i++)
                    {
                        _itemManager.GiveItem(item.GiftItemInstance, true);
                    }
                }
            }

            StartCoroutine(ShowMultiplier(rewardTypesToMultipliers));
        }

        /// <summary>
        /// The coroutine and the basket sound start together; the sound does not wait for the
        /// animation.
        /// </summary>
        private void StartDeliveryAnimation()
        {
            StartCoroutine(FullRewardAnimationRun());
            _audioManager.PlaySFX(AudioEvent.DeliveryOpenBasket);
        }

        /// <summary>
        /// Main sequence. It resets the screen, waits for the swipe, reveals each reward in order
        /// and builds its summary card, fades in the summary, applies any event multipliers, and
        /// finally offers either the video buttons or the close controls.
        /// </summary>
        private IEnumerator FullRewardAnimationRun()
        {
            // Index 0 is the front sprite and index 1 is the closed full-basket sprite, both
            // chosen by the rarity of the last delivery.
            Sprite[] basketSprites = _resourceManager.GetFrontAndBackSpritesFromBasketRarity(_deliveryManager.LastDeliveryRarity);
            _basketFront.GetComponent<Image>().sprite = basketSprites[0];
            _basketFull.GetComponent<Image>().sprite = basketSprites[1];

            // Event multipliers from a previous delivery must not carry over, because the SC
            // reveal adds to this dictionary.
            _rewardItemsToMultipliers.Clear();
            _rewardMultiplierButtons.gameObject.SetActive(false);

            _tapToContinue.gameObject.SetActive(false);
            _basketLid.SetActive(false);
            _basketFront.SetActive(false);
            _basketFull.SetActive(true);
            readyForDrag = false;

            _specialText.transform.localScale = Vector3.zero;
            _dragged = false;

            _fade.SetActive(false);
            _closeButton.SetActive(false);

            _animationCardHolder.gameObject.SetActive(false);
            
            // The intro animation runs alongside this coroutine instead of being awaited, so the
            // swipe can be accepted while the basket is still fading in.
            StartCoroutine(AnimateBasketToScreen());

            readyForDrag = true;

            yield return WaitForSwipe();

            List<DeliveryRewardBase> deliveryRewards = _deliveryManager.DeliveryRewardCards;
            foreach (DeliveryRewardBase deliveryReward in deliveryRewards)
            {
                // Event currency rewards are zeroed while no event is active, so the Amount > 0
                // branch below skips them and no card is made.
                if (!_igEventManager.EventIsActive && deliveryReward.Currency == Currency.EventCurrency)
                {
                    deliveryReward.Amount = 0;
                }
                
                _audioManager.PlaySFX(AudioEvent.CollectItem);
                
                // Cat, upgrade item and currency rewards are checked in that order, so a reward
                // carrying a cat is always shown as a cat. A currency reward with an amount of
                // zero gets no reveal and no card, although its sounds still play.
                if (deliveryReward.CatInstance != null)
                {
                    // Each reveal is awaited in full, including the tap, before its summary card
                    // is made, so rewards appear strictly one at a time.
                    yield return StartRewardAnimationFromCat(deliveryReward.CatInstance);
                    MakeRewardCardFromCat(deliveryReward.CatInstance);
                }
                else if (deliveryReward.CatUpgradeItem != null)
                {
                    yield return StartRewardAnimationFromItem(deliveryReward.CatUpgradeItem, deliveryReward.Amount);
                    MakeRewardCardFromItem(deliveryReward.CatUpgradeItem, deliveryReward.Amount);
                }
                else if(deliveryReward.Amount > 0)
                {
                    yield return StartRewardAnimationFromCurrency(deliveryReward.Currency, deliveryReward.Amount);

                    if (deliveryReward.Currency == Currency.EventCurrency)
                    {
                        if (_igEventManager.EventIsActive)
                        {
                            MakeRewardCardFromCurrency(deliveryReward.Currency, deliveryReward.Amount);
                        }
                    }
                    else
                    {
                        MakeRewardCardFromCurrency(deliveryReward.Currency, deliveryReward.Amount);
                    }
                }

                _audioManager.PlaySFX(AudioEvent.SlideOutShort);
            }
            
            // Waits for the 0.5 second fade and basket slide before showing the summary cards that
            // were created inactive.
            yield return RunFadeIn();

            foreach (DeliveryRewardCard card in _deliveryRewardCards)
            {
                card.gameObject.SetActive(true);
            }

            // Shows the event multipliers collected during the reveals. ShowMultiplier ends by
            // showing the close controls, which the Free video branch below hides again, so this
            // order matters.
            yield return ShowMultiplier(_rewardItemsToMultipliers);

            // The video buttons appear only for a Free delivery with a video ready; otherwise the
            // player can close straight away.
            if (_currentDelivery.DeliveryType == DeliveryType.Free && _videoPlayer.IsVideoAvailable)
            {
                _rewardMultiplierButtons.gameObject.SetActive(true);
                _closeButton.SetActive(false);
                _tapToContinue.gameObject.SetActive(false);
            }
            else
            {
                _closeButton.SetActive(true);
                _tapToContinue.gameObject.SetActive(true);
            }
        }
        
        /// <summary>
        /// Animates a video multiplier. Each card's value is the video factor times any event
        /// multiplier for its type; for example, factor 2 on an SC card with an event multiplier of
        /// 3 shows 6, and a card without an event entry shows 2.
        /// </summary>
        private IEnumerator ShowMultiplier(int factor)
        {   
            // Hides the multiply buttons so a second video cannot be started while the payout
            // animates.
            _rewardMultiplierButtons.gameObject.SetActive(false);
            yield return new WaitForSeconds(MULTIPLIER_PAYOUT_DELAY);

            foreach (DeliveryRewardCard deliveryRewardCard in _deliveryRewardCards)
            {
                int tempFactor = factor;
                    
                if (_rewardItemsToMultipliers.Keys.Contains(deliveryRewardCard.ItemType))
                {
                    tempFactor *= _rewardItemsToMultipliers[deliveryRewardCard.ItemType];
                }

                deliveryRewardCard.ShowMultiple(tempFactor);
                yield return new WaitForSeconds(MultiplierAnimationDelayBetweenCards);    
            }

            ShowTapToClose();
        }

        /// <summary>
        /// Animates only the cards whose type has an entry, waiting the per-card delay after each
        /// one. With an empty dictionary it just waits 0.2 seconds and shows the close controls.
        /// </summary>
        private IEnumerator ShowMultiplier(Dictionary<ItemType, int> rewardTypesToMultipliers)
        {
            _rewardMultiplierButtons.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);

            foreach (DeliveryRewardCard deliveryRewardCard in _deliveryRewardCards)
            {
                if (rewardTypesToMultipliers.Keys.Contains(deliveryRewardCard.ItemType))
                {
                    deliveryRewardCard.ShowMultiple(rewardTypesToMultipliers[deliveryRewardCard.ItemType]);
                    yield return new WaitForSeconds(MultiplierAnimationDelayBetweenCards);
                }
            }

            ShowTapToClose();
        }

        private void ShowTapToClose()
        {
            _closeButton.SetActive(true);
            _tapToContinue.gameObject.SetActive(true);
        }

        /// <summary>
        /// Reads the fade image's configured colour as the end value, starts it at zero alpha and
        /// tweens it back over 0.5 seconds, while the basket and special text slide 5 world units
        /// left. The lid and front are hidden only after the wait.
        /// </summary>
        private IEnumerator RunFadeIn()
        {
            const float timeToTake = 0.5f;
            _fade.SetActive(true);

            Color endFade = _fade.GetComponent<Image>().color;
            _fade.GetComponent<Image>().color = new Color(endFade.r,endFade.g,endFade.b,0f);
            _fade.GetComponent<Image>().DOColor(endFade, timeToTake);
            _basket.transform.DOMove(_basket.transform.position + Vector3.left * 5, timeToTake);
            _specialText.transform.DOMove(_specialText.transform.position + Vector3.left * 5, timeToTake);
            yield return new WaitForSeconds(timeToTake);
            _basketLid.SetActive(false);
            _basketFront.SetActive(false);
        }

        /// <summary>
        /// Resets the positions that RunFadeIn moved, returning the basket and special text to x =
        /// 0. It then waits 1 second and grows the light from zero width while the dark-tinted
        /// basket brightens to white over 1.5 seconds.
        /// </summary>
        private IEnumerator AnimateBasketToScreen()
        {
            const float timeToTake = 1.5f;
            _light.transform.localScale = new Vector3(0,1,1);
            _basketFull.GetComponent<Image>().color = new Color(0.15f, 0.15f, 0.15f, 1);
            _basketFull.SetActive(true);
            _basket.transform.localPosition = new Vector3(0, _basket.transform.localPosition.y,0);
            _specialText.transform.localPosition = new Vector3(0, _specialText.transform.localPosition.y,0);
            yield return new WaitForSeconds(1);
            _light.transform.DOScale(Vector3.one, timeToTake);
            _basketFull.GetComponent<Image>().DOColor(Color.white, timeToTake);
            yield return new WaitForSeconds(timeToTake);
        }

        void AddValue(float myValue)
        {
            _initialItemAmount = Mathf.CeilToInt(myValue);
        }

        /// <summary>
        /// Sets up the reveal card for a currency reward: the name and description, the icon, and a
        /// counter that starts at the inventory amount minus the reward.
        /// </summary>
        private IEnumerator StartRewardAnimationFromCurrency(Currency currency, int amount)
        {
            _applicableCatsHolder.SetActive(false);
            // The event modifier is cast to int, so a fractional modifier such as 1.5 becomes 1
            // and no multiplier is shown.
            var multiplier = (int)_igEventManager.GetModifierForCurrency(currency);
            bool shouldShowMultiplier = false;
            
            if (currency == Currency.EventCurrency)
            {
                if (_igEventManager.EventIsActive)
                {
                    _localizedName.SetKeyAndUpdate(_eventCurrencyName);
                }
                
                _descriptionText.SetKeyAndUpdate("EVENT_CURRENCY_DESCRIPTION");
            }
            else if (currency == Currency.SC)
            {
                _localizedName.SetKeyAndUpdate("FISH");
                _descriptionText.SetKeyAndUpdate("SC_DESCRIPTION");

                // Only SC records an event multiplier, so only SC summary cards pick up event
                // multipliers in ShowMultiplier.
                shouldShowMultiplier = multiplier > 1;
                if (shouldShowMultiplier)
                {
                    _rewardItemsToMultipliers.Add(ItemType.SC, multiplier);
                }
            }
            else if (currency == Currency.Tokens)
            {
                _localizedName.SetKeyAndUpdate("TOKEN");
                _descriptionText.SetKeyAndUpdate("TOKEN_DESCRIPTION");
            }
            else if (currency == Currency.HC)
            {
                _localizedName.SetKeyAndUpdate("HC");
                _descriptionText.SetKeyAndUpdate("HC_DESCRIPTION");
            }
            else
            {
                _localizedName.SetKeyAndUpdate("FISH");
                _descriptionText.SetKeyAndUpdate("SC_DESCRIPTION");
            }

            _animationCardCatImage.sprite = _resourceManager.GetSpriteFromCurrency(currency);
            _currencyImage.sprite = _resourceManager.GetSpriteFromCurrency(currency);

            _animationCardCatImage.rectTransform.sizeDelta = new Vector2(150, 150);

            int newItemAmount = 0;
            
            if (currency == Currency.SC)
            {
                // The inventory already includes this reward, so the count starts below it. For
                // example, with 1500 SC and a reward of 200, the counter runs from 1300 to 1500.
                _initialItemAmount = (int)_worldManager.GetInventory().SC - amount;
                newItemAmount = Mathf.CeilToInt(_worldManager.GetInventory().SC);
            }
            else if (currency == Currency.Tokens)
            {
                _initialItemAmount = (int)_worldManager.GetInventory().Tokens - amount;
                newItemAmount = Mathf.CeilToInt(_worldManager.GetInventory().Tokens);
            }
            else if (currency == Currency.HC)
            {
                _initialItemAmount = (int)_inventoryManager.GetCurrency(Currency.HC) - amount;
                newItemAmount  = Mathf.CeilToInt(_inventoryManager.GetCurrency(Currency.HC));
            }
            else if (currency == Currency.EventCurrency && _igEventManager.EventIsActive)
            {
                _initialItemAmount = _inventoryManager.GetCurrency(Currency.EventCurrency) - amount;
                newItemAmount = (int) _inventoryManager.GetCurrency(Currency.EventCurrency);
            }
            else
            {
                _initialItemAmount = 0;
                newItemAmount = 0;
            }
            _currencyText.text = _initialItemAmount.ToString("n0");

            Color rarityColour = ColourReference.GetColour(ColourEnum.BrownColourText); 
            _border.color = rarityColour;
            _amountRarity.color = rarityColour;

            yield return StartCoroutine(PerformRewardAnimation(newItemAmount, amount, true, shouldShowMultiplier));
        }

        /// <summary>
        /// Reveal for a cat reward. The portrait loads asynchronously, so the card may briefly show
        /// the previous sprite. The currency counter is hidden and the reward quantity is fixed at
        /// 1.
        /// </summary>
        private IEnumerator StartRewardAnimationFromCat(CatInstance cat)
        {
            CatItemData catData = _dataManager.CatsDB.GetByID(cat.ItemID);

            _resourceManager.GetCatPortraitAsync(catData.ResourceTag, sprite =>
            {
                _animationCardCatImage.sprite = sprite;
                _animationCardCatImage.rectTransform.sizeDelta = new Vector2(100, 100);
                _currencyImage.sprite = sprite;
            });

            _applicableCatsHolder.SetActive(false);

            _localizedName.SetKeyAndUpdate(catData.Name);

            // Common rarity uses the brown text colour; every other rarity uses its own rarity
            // colour, for both the border and the amount badge.
            Color rarityColour = catData.Rarity == ItemRarity.Common ? ColourReference.GetColour(ColourEnum.BrownColourText) : ColourReference.GetColourFromItemRarity(catData.Rarity);
            _border.color = rarityColour;
            _amountRarity.color = rarityColour;

            _currencyHolder.SetActive(false);
            yield return StartCoroutine(PerformRewardAnimation(1, 1, false));
        }

        /// <summary>
        /// Reveal for an upgrade item. It shows up to as many adopted cats needing the item as
        /// there are cat images, then counts the inventory amount up and starts the special effect
        /// check alongside the reveal.
        /// </summary>
        private IEnumerator StartRewardAnimationFromItem(CatUpgradeItemData item, int amount)
        {
            _resourceManager.GetSpriteFromUpgradeItemIDAsync(item.ID, sprite =>
            {
                _currencyImage.sprite = _animationCardCatImage.sprite = sprite;
            });

            _animationCardCatImage.rectTransform.sizeDelta = new Vector2(150, 150);

            // Set cats to apply to
            IEnumerable<CatInstance> applicableCats = _catManager.GetAdoptedCatsThatRequireItem(item.ID);

            bool anyApplicableCats = applicableCats.Any();
            _applicableCatsHolder.SetActive(anyApplicableCats);

            if (anyApplicableCats)
            {
                // Sorted in ascending order of how many of this item each cat still needs to
                // upgrade, so the first images show those cats.
                List<CatInstance> applicableList = (from c in applicableCats
                    orderby _catManager.GetNumberOfItemRequiredToUpgradeCat(c, item.ID)
                    select c).ToList();

                for (int i = 0; i < _applicableCatsImages.Length; i++)
                {
                    _applicableCatsImages[i].gameObject.SetActive(applicableList.Count > i);
                    // The plus marker depends on a fixed threshold of 3 and not on the number of
                    // image slots.
                    _plusMoreText.SetActive(applicableList.Count > 3);

                    if (applicableList.Count > i)
                    {
                        CatInstance cat = applicableList[i];
                        string catTag = (cat.Data as CatItemData).ResourceTag;
                        _resourceManager.GetCatPortraitIntoImage(catTag, _applicableCatsImages[i]);
                    }
                }
            }

            _localizedName.SetKeyAndUpdate(item.Name);
            _descriptionText.SetKeyAndUpdate("REWARD_ITEM_DESCRIPTION");

            Color rarityColour = item.Rarity == ItemRarity.Common ? ColourReference.GetColour(ColourEnum.BrownColourText) : ColourReference.GetColourFromItemRarity(item.Rarity);
            _border.color = rarityColour;
            _amountRarity.color = rarityColour;

            _initialItemAmount = (int)_worldManager.GetInventory().GetItemAmount(item.ID) - amount;
            int newItemAmount = Mathf.CeilToInt(_worldManager.GetInventory().GetItemAmount(item.ID));
            _currencyText.text = _initialItemAmount.ToString("n0");

            // Runs alongside the reveal, so the notification appears 0.25 seconds after the card
            // starts moving.
            StartCoroutine(CheckSpecialEffects(item));

            yield return StartCoroutine(PerformRewardAnimation(newItemAmount, amount));
        }

        /// <summary>
        /// Shared reveal sequence. It resets the card to small at its start position, moves it to
        /// the middle, optionally counts the currency up and shows the multiplier badge, waits for
        /// a tap, then shrinks and hides the card.
        /// </summary>
        private IEnumerator PerformRewardAnimation(int newItemQuantity, int rewardQuantity, bool shouldShowCurrencyHolder = true, bool shouldShowMultiplier = false)
        {
            _revealCardMultiplierText.gameObject.SetActive(false);
            _specialText.transform.localScale = Vector3.zero;
            // Clears any tap left over from the previous card so this card waits for a new one.
            FastForwardCard = false;
            _amountOfCardsText.gameObject.SetActive(true);
            _amountOfCardsImage.gameObject.SetActive(true);
            _amountOfCardsText.text = rewardQuantity.ToString();
            _animationCardHolder.transform.localScale = new Vector3(0.1f,0.1f,0.1f);
            _levelHolder.SetActive(false);
			_animationCardTraitImage.gameObject.SetActive(false);
			_traitHolder.SetActive(false);
            _animationCardLevelImage.gameObject.SetActive(false);
            _nameText.gameObject.SetActive(true);
            _animationCardHolder.transform.localPosition = StartingAnimationCardPosition;
            _animationCardHolder.gameObject.SetActive(true);
            yield return AnimateRewardCardUpToMiddle();

            if (shouldShowCurrencyHolder)
            {
                _currencyHolder.SetActive(true);
                
                float incrementDelay = 0.3f;
                // Steps the displayed count up by one per iteration until it reaches the target or
                // the player taps; the line after the loop then sets the exact final value either
                // way.
                while (Mathf.FloorToInt(_initialItemAmount) != newItemQuantity && !FastForwardCard)
                {
                    yield return incrementDelay;
                    _initialItemAmount++;
                    _currencyText.text = _initialItemAmount.ToString("n0");
                }
                _currencyText.text = newItemQuantity.ToString("n0");
            }

            if (shouldShowMultiplier)
            {
                _revealCardMultiplierText.gameObject.SetActive(true);
                
                yield return AnimateInRevealCardMultiplier();
            }
            
            yield return WaitForTap();
            yield return AnimateRewardCardShrinkAndDissapear();
            _animationCardHolder.gameObject.SetActive(false);
            // Resets the cat image to full opacity at once if it was left faded.
            if (_animationCardCatImage.color.a < 1)
            {
                _animationCardCatImage.DOFade(1, 0);
            }
            // Reactivates the currency holder because the cat reveal hides it, and the next
            // currency or item reveal expects it visible.
            _currencyHolder.SetActive(true);
        }

        /// <summary>
        /// Chooses one notification after 0.25 seconds: the first time an item is received it is
        /// added to the inventory's discovered list and shown as new; otherwise Legendary or Epic
        /// items get their own text and particles. Each text scales in over 0.25 seconds and out
        /// again after 2 seconds.
        /// </summary>
        private IEnumerator CheckSpecialEffects(CatUpgradeItemData item)
        {
            yield return new WaitForSeconds(0.25f);

            var discoveredItemIDs = _worldManager.GetInventory().DiscoveredItemIDs;

            // New discovery is checked first, so a Legendary or Epic item seen for the first time
            // shows the new-item notice and not its rarity notice.
            if (!discoveredItemIDs.Contains(item.ID))
            {
                discoveredItemIDs.Add(item.ID);
                
                _localizedSpecialText.SetKeyAndUpdate("NEW_ITEM_NOTIFICATION");
                _specialText.gameObject.SetActive(true);
                
                _specialText.color = ColourReference.GetColour(ColourEnum.YellowAccentColour);
                _specialText.transform.DOScale(Vector3.one, 0.25f);
                _newCatParticles.Play();

                _specialText.transform.DOScale(Vector3.zero, 0.25f).SetDelay(2.0f);
            }
            else if (item.Rarity == ItemRarity.Legendary)
            {
                _localizedSpecialText.SetKeyAndUpdate("LEGENDARY_ITEM_NOTIFICATION");
                _specialText.gameObject.SetActive(true);
                
                _specialText.color = ColourReference.GetColour(ColourEnum.LegendaryRarity);
                _specialText.transform.DOScale(Vector3.one, 0.25f);
                _legendaryCatParitcles.Play();

                _specialText.transform.DOScale(Vector3.zero, 0.25f).SetDelay(2.0f);
            }
            else if (item.Rarity == ItemRarity.Epic)
            {
                _localizedSpecialText.SetKeyAndUpdate("EPIC_ITEM_NOTIFICATION");
                _specialText.color = ColourReference.GetColour(ColourEnum.EpicRarity);
                _specialText.gameObject.SetActive(true);
                
                _specialText.transform.DOScale(Vector3.one, 0.25f);
                _epicCatParticles.Play();

                _specialText.transform.DOScale(Vector3.zero, 0.25f).SetDelay(2.0f);
            }
        }

        /// <summary>
        /// Tweens the card's position and scale together over 0.5 seconds and waits the same time
        /// by counting down frame time, so the caller resumes when the tweens finish.
        /// </summary>
        private IEnumerator AnimateRewardCardUpToMiddle()
        {
            float timeToTake = 0.5f;
            Vector2 targetPosition = _deviceManager.IsTallScreen ? TargetAnimationCardPositionIPhoneX : TargetAnimationCardPosition;
            _animationCardHolder.transform.DOLocalMove(targetPosition, timeToTake).SetEase(Ease.OutCirc);
            _animationCardHolder.transform.DOScale(Vector3.one * 1f, timeToTake).SetEase(Ease.OutCirc);
            while (timeToTake > 0)
            {
                timeToTake -= Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Shrinks the card over 0.25 seconds. Any tap made during the shrink is cleared so it does
        /// not skip the next card's WaitForTap.
        /// </summary>
        private IEnumerator AnimateRewardCardShrinkAndDissapear()
        {
            float timeToTake = 0.25f;
            _animationCardHolder.transform.DOScale(new Vector3(0, 0,0), timeToTake).SetEase(Ease.InBack);
            while (timeToTake > 0)
            {
                timeToTake -= Time.deltaTime;
                if (FastForwardCard)
                {
                    FastForwardCard = false;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Waits until FastForwardCard is set. After 2 seconds without a tap it shows the hint and
        /// restarts its text effect, only while the hint is inactive so the effect is not restarted
        /// every frame.
        /// </summary>
        private IEnumerator WaitForTap()
        {
            float timer = 2f;
            while(!FastForwardCard)
            {
                yield return null;
                timer -= Time.deltaTime;
                if (timer < 0 && !_tapToContinue.IsActive())
                {
                    _tapToContinue.gameObject.SetActive(true);
                    TextEffects te = _tapToContinue.GetComponent<TextEffects>();
                    te.RestartEffect();
                }
            }

            _tapToContinue.gameObject.SetActive(false);
        }

        /// <summary>
        /// Same pattern as WaitForTap, but it waits for HandleDrag to set _dragged and shows the
        /// swipe hint.
        /// </summary>
        private IEnumerator WaitForSwipe()
        {
            float timer = 2f;
            while (!_dragged)
            {
                yield return null;
                timer -= Time.deltaTime;
                if (timer < 0 && !_swipeUpToOpen.IsActive())
                {
                    _swipeUpToOpen.gameObject.SetActive(true);
                    TextEffects te = _swipeUpToOpen.GetComponent<TextEffects>();
                    te.RestartEffect();
                }
            }

            _swipeUpToOpen.gameObject.SetActive(false);
        }

        /// <summary>
        /// Receives the drag distance, where negative values pull toward the threshold. Below -200
        /// the swipe counts; between -200 and 0 the closed basket stretches vertically to 1 + 0.25
        /// × |distance| / 200, so -100 gives 1.125. A distance of exactly zero springs it back to
        /// 1, and all of these return without opening.
        /// </summary>
        public void HandleDrag(float distance)
        {
            const float endPoint = -200;
            const float maxBounceSize = 0.25f;
            if (readyForDrag)
            {
                if (!_dragged)
                {
                    if (distance < endPoint)
                    {
                        _dragged = true;
                    }
                    else
                    {
                        if (distance < 0)
                        {
                            float distanceFactor = Mathf.Abs(distance) / Mathf.Abs(endPoint);
                            _basketFull.transform.DOScaleY(((maxBounceSize * distanceFactor) + 1),0);
                        }

                        // Zero distance is treated as a release: running scale tweens are killed
                        // first so the elastic return does not fight the stretch.
                        if (Math.Abs(distance) < Single.Epsilon)
                        {
                            _basketFull.transform.DOKill();                            
                            _basketFull.transform.DOScaleY(1,1).SetEase(Ease.OutElastic);
                        }
                        return;
                    }

                }
                // Opens the basket once the swipe has counted; the check on whether the front is
                // active makes it happen once per run. FullRewardAnimationRun and RunFadeIn hide
                // the front again.
                if (!_basketFront.activeSelf)
                {
                    _light.transform.DOKill();
                    _light.transform.localScale = Vector3.one;
                    _basketFull.SetActive(false);
                    _basketLid.SetActive(true);
                    _basketFront.SetActive(true);
                    // The front starts stretched to 1.25 and springs back to 1, while the hidden
                    // full basket's stretch is reset for the next delivery.
                    _basketFront.transform.localScale = new Vector3(1,1.25f,1);
                    _basketFront.transform.DOScaleY(1,1).SetEase(Ease.OutElastic);
                    _basketFull.transform.DOScaleY(1,0);

                    FastForwardCard = false;
                }
            }

        }


        /// <summary>
        /// Parents the card under this container at unit scale and keeps it inactive until
        /// FullRewardAnimationRun reveals all cards after the fade.
        /// </summary>
        private void MakeNewRewardCard(DeliveryRewardCard card)
        {
            card.transform.SetParent(transform);
            card.transform.localScale = Vector3.one;

            card.gameObject.SetActive(false);
            _deliveryRewardCards.Add(card);
        }

        private void MakeRewardCardFromCurrency(Currency currency, int amount)
        {
            DeliveryRewardCard card = _deliveryRewardCardFactory.Create(currency, amount);
            MakeNewRewardCard(card);
        }

        private void MakeRewardCardFromItem(CatUpgradeItemData item, int amount)
        {
            DeliveryRewardCard card = _deliveryRewardCardFactory.Create(item, amount);
            MakeNewRewardCard(card);
        }

        private void MakeRewardCardFromCat(CatInstance cat)
        {
            DeliveryRewardCard card = _deliveryRewardCardFactory.Create(cat, 1);
            MakeNewRewardCard(card);
        }

        /// <summary>
        /// Destroys the card objects and empties the list, so the next Show starts without stale
        /// cards.
        /// </summary>
        private void DestroyCards()
        { 
            foreach (var card in _deliveryRewardCards)
            {
                Destroy(card.gameObject);
            }
            _deliveryRewardCards.Clear();
        }
        
        /// <summary>
        /// Pops the multiplier badge in from zero scale over 0.5 seconds together with a 15 degree
        /// punch rotation. The punch lasts three times as long and uses
        /// FYBER_PAYOUT_HACK_MIN_DURATION as its vibrato, so it is still wobbling after the
        /// coroutine's 0.5 second wait ends.
        /// </summary>
        private IEnumerator AnimateInRevealCardMultiplier()
        {
            _revealCardMultiplierText.transform.localScale = Vector3.zero;
            float multiplierAnimateInTime = 0.5f;
            _audioManager.PlaySFX(AudioEvent.CollectHearts);
            Sequence sequence = DOTween.Sequence();
            sequence.Join(_revealCardMultiplierText.transform.DOScale(1, multiplierAnimateInTime).SetEase(Ease.OutQuint));
            sequence.Join(_revealCardMultiplierText.transform.DOPunchRotation(new Vector3(0, 0, 15), multiplierAnimateInTime * 3, FYBER_PAYOUT_HACK_MIN_DURATION, 1f).SetEase(Ease.Linear));
            yield return new WaitForSeconds(multiplierAnimateInTime);
        }
    }
}
