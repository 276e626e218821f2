/*
 * Keeps the on-screen currency, level and XP readouts in step with the inventory. Initialise
 * caches managers, subscribes to their events and finds its child widgets by name; GameStarted
 * then seeds a per-currency displayed value and the initial, update and complete delegates that
 * the rest of the class looks up by Currency. Each currency change tweens the displayed value
 * toward the inventory amount, redrawing text on every tween step and running the complete
 * delegate at the end. XP bar fills queue one level-up dialogue per level gained, and snapshot
 * mode slides the whole panel off and back on screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UI.Effects;
using DG.Tweening;
using Runaway;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Panel
{
    public class StatusPanel : UIBehaviour, Interfaces.IGameStartable
    {

        public Transform HC
        {
            get;
            private set;
        }

        public Transform SC
        {
            get;
            private set;
        }

        public Transform Hearts
        {
            get;
            private set;
        }

        /// <summary>
        /// Bound in Initialise to the child named "Tokens", so this readout and FurnitureText show
        /// the Tokens currency.
        /// </summary>
        public Transform Furniture
        {
            get;
            private set;
        }

        public Transform XP
        {
            get;
            private set;
        }

        private Text _hcText;

        private Text _scText;

        /// <summary>
        /// Public, but Initialise overwrites it with the text found under the Hearts child, so any
        /// value set beforehand is replaced.
        /// </summary>
        public Text HeartsText;

        public Text FurnitureText;

        private Text _levelText;

        private Text _xpText;

        /// <summary>
        /// Found on the "XP" child; its fill is the fraction of XP earned toward the next level.
        /// </summary>
        private AnimatedProgressBar _playerXPBar;

        /// <summary>
        /// Displayed amount per currency. It lags behind the inventory while a tween runs, and the
        /// update delegates format this value rather than the inventory's.
        /// </summary>
        private Dictionary<Currency, long> _currencyIncrementers;

        /// <summary>
        /// Called with (delta, animate). RefreshFields passes (0, false) for every currency; XP
        /// transactions pass the real delta with animation on.
        /// </summary>
        private Dictionary<Currency, currencyInitialFunction> _currencyInitialFunctions;

        /// <summary>
        /// Run on every tween step in ChangeCurrency to redraw that currency's text.
        /// </summary>
        private Dictionary<Currency, currencyUpdateFunction> _currencyUpdateFunctions;

        /// <summary>
        /// Holds entries only for Hearts and XP, which is why fireOnComplete checks for the key
        /// first.
        /// </summary>
        private Dictionary<Currency, currencyCompleteFunction> _currencyCompleteFunctions;

        public float timeToUpdate;

        /// <summary>
        /// OffscreenPosition and OnscreenPosition are anchored positions for the parent
        /// RectTransform, used by ShiftDown and ShiftUp.
        /// </summary>
        public Vector2 OffscreenPosition;

        public Vector2 OnscreenPosition;
        private RectTransform _rootRect;

        private InventoryManager _inventoryManager;
        private WorldManager _worldManager;
        private DeliveryManager _deliveryManager;
        private CurrencyFeedbackManager _currencyFeedbackManager;
        private ModalDialogueManager _modalDialogueManager;
        private ResourceManager _resourceManager;
        private DeliveryFeedback _deliveryFeedback;
        private DataManager _dataManager;
        private LocalizationManager _localizationManager;
        private SnapshotModeManager _snapshotModeManager;
        private FCMManager _fcmManager;

        /// <summary>
        /// The resting backing colour that a currency backing fades back to after its flash in
        /// ChangeCurrency.
        /// </summary>
        Color backingColor = new Color(0.3843f, 0.2235f, 0.1725f);

        /// <summary>
        /// Slide time in seconds for snapshot mode transitions.
        /// </summary>
        private const float ANIMATION_DURATION = 0.3f;

        /// <summary>
        /// Runs on injection before the game starts. Every child name searched for here must exist
        /// under this transform, because the later lookups dereference the earlier results.
        /// </summary>
        [Inject]
        public void Initialise(InventoryManager inventoryManager, WorldManager worldManager
            , DeliveryManager deliveryManager, CurrencyFeedbackManager currencyFeedbackManager
            , ModalDialogueManager modalDialogueManager, ResourceManager resourceManager, DeliveryFeedback deliveryFeedback, StartableManager startableManager, DataManager dataManager, LocalizationManager localizationManager, SnapshotModeManager snapshotModeManager, FCMManager fcmManager)
        {
            _inventoryManager = inventoryManager;
            _worldManager = worldManager;
            _deliveryManager = deliveryManager;
            _currencyFeedbackManager = currencyFeedbackManager;
            _modalDialogueManager = modalDialogueManager;
            _resourceManager = resourceManager;
            _deliveryFeedback = deliveryFeedback;
            _dataManager = dataManager;
            _localizationManager = localizationManager;
            _snapshotModeManager = snapshotModeManager;
            _fcmManager = fcmManager;

            // OnCurrencyModified and OnCurrencyFeedback both lead to ChangeCurrency. Their
            // WaitForFeedback filters are exact complements, so each receipt is animated by only
            // one of the two.
            _inventoryManager.OnCurrencyModified += HandleCurrencyModified;
            _currencyFeedbackManager.OnCurrencyFeedback += HandleCurrencyFeedback;
            _currencyFeedbackManager.OnNewDeliveryFeedbackComplete += HandleNewDeliveryFeedback;
            _snapshotModeManager.OnSnapshotModeEntered += ShiftDown;
            _snapshotModeManager.OnSnapshotModeExited += ShiftUp;
            _deliveryManager.OnEarnedDeliveryOpened += _deliveryManager_OnEarnedDeliveryOpened;
            _fcmManager.OnFCMStatusChanged += _fcmManager_OnFCMStatusChanged;


            HC = transform.SearchForNamedChild("HC");
            SC = transform.SearchForNamedChild("SC");
            Hearts = transform.SearchForNamedChild("Hearts");
            Furniture = transform.SearchForNamedChild("Tokens");
            XP = transform.SearchForNamedChild("XP");

            _hcText = HC.SearchForNamedChild<Text>("HCText");
            _scText = SC.SearchForNamedChild<Text>("SCText");
            HeartsText = Hearts.SearchForNamedChild<Text>("HeartsText");
            FurnitureText = Furniture.SearchForNamedChild<Text>("TokensText");

            // The search accepts a slash path, which reaches LevelText under LevelIcon.
            _levelText = transform.SearchForNamedChild<Text>("LevelIcon/LevelText");
            _playerXPBar = transform.SearchForNamedChild<AnimatedProgressBar>("XP");
            _xpText = _playerXPBar.transform.SearchForNamedChild<Text>("XPText");
            // The XP number text starts hidden, but intialXPBarSetup still keeps its contents
            // current.
            _xpText.gameObject.SetActive(false);

            // The parent, not this panel, is what ShiftDown and ShiftUp move.
            _rootRect = transform.parent.GetComponent<RectTransform>();

            // Created empty here and filled only in GameStarted, so currency events handled before
            // startup find no entries.
            _currencyIncrementers = new Dictionary<Currency, long>();
            _currencyInitialFunctions = new Dictionary<Currency, currencyInitialFunction>();
            _currencyUpdateFunctions = new Dictionary<Currency, currencyUpdateFunction>();
            _currencyCompleteFunctions = new Dictionary<Currency, currencyCompleteFunction>();

            // Defers GameStarted until the StartableManager signals the game start.
            startableManager.RegisterForStartup(this);
        }

        /// <summary>
        /// Incrementers must be seeded before RefreshFields, because the Hearts setup reads the
        /// displayed Hearts value from _currencyIncrementers.
        /// </summary>
        public void GameStarted()
        {
            InitaliseIncrementers();
            RefreshFields();
        }

        /// <summary>
        /// Uses Dictionary.Add, so a second call throws on the duplicate keys; it is meant to run
        /// once per panel.
        /// </summary>
        void InitaliseIncrementers()
        {
            //setup the currency incrementers
            _currencyIncrementers.Add(Currency.Hearts, _worldManager.GetInventory().Hearts);
            _currencyIncrementers.Add(Currency.Tokens, _worldManager.GetInventory().Tokens);
            _currencyIncrementers.Add(Currency.HC, _worldManager.GetInventory().HC);
            _currencyIncrementers.Add(Currency.SC, _worldManager.GetInventory().SC);
            _currencyIncrementers.Add(Currency.XP, _worldManager.GetInventory().XP);

            _currencyInitialFunctions.Add(Currency.Hearts, InitialHeartsSetup);
            _currencyInitialFunctions.Add(Currency.Tokens, InitialTokenSetup);
            _currencyInitialFunctions.Add(Currency.HC, InitialHCSetup);
            _currencyInitialFunctions.Add(Currency.SC, InitialSCSetup);
            _currencyInitialFunctions.Add(Currency.XP, intialXPBarSetup);

            _currencyUpdateFunctions.Add(Currency.Hearts, updateHUDHearts);
            _currencyUpdateFunctions.Add(Currency.Tokens, updateHUDTokens);
            _currencyUpdateFunctions.Add(Currency.HC, updateHUDHC);
            _currencyUpdateFunctions.Add(Currency.SC, updateHUDSC);
            _currencyUpdateFunctions.Add(Currency.XP, updateHUDXP);

            // Tokens, HC and SC get no complete delegate, so their tweens end without further
            // action.
            _currencyCompleteFunctions.Add(Currency.Hearts, CompleteHeartsBar);
            _currencyCompleteFunctions.Add(Currency.XP, completeXPBar);
        }

        /// <summary>
        /// Draws every readout straight from current data without animation.
        /// </summary>
        void RefreshFields()
        {
            UpdateCurrency(Currency.HC);
            UpdateCurrency(Currency.SC);
            UpdateCurrency(Currency.Tokens);
            UpdateCurrency(Currency.XP);
            UpdateCurrency(Currency.Hearts);

            _levelText.text = _worldManager.GetInventory().Level.ToString();
        }

        void HandleCurrencyModified(TransactionReceiptInstance transactionReceipt)
        {
            // Applies the change at once unless the receipt asks to wait for feedback, in which
            // case HandleCurrencyFeedback applies it later.
            if (transactionReceipt.TransactionFeedbackInstance == null || !transactionReceipt.TransactionFeedbackInstance.WaitForFeedback)
            {
                ChangeCurrency(transactionReceipt);
            }
        }

        void HandleCurrencyFeedback(TransactionReceiptInstance transactionReceipt)
        {
            if (transactionReceipt.TransactionFeedbackInstance != null && transactionReceipt.TransactionFeedbackInstance.WaitForFeedback)
            {
                ChangeCurrency(transactionReceipt);
            }
        }

        /// <summary>
        /// After a new delivery's feedback ends, redraws the hearts counter with wrapping allowed
        /// and no receipt, giving "displayed/needed".
        /// </summary>
        void HandleNewDeliveryFeedback()
        {
            RecalculateHeartsCounter(null, true);
        }

        void updateHUDHearts(TransactionReceiptInstance receipt)
        {
            RecalculateHeartsCounter(receipt, false);
        }

        /// <summary>
        /// Both this handler and the FCM handler only redraw the hearts text from current values.
        /// </summary>
        void _deliveryManager_OnEarnedDeliveryOpened(object sender, DeliveryEventArgs e)
        {
            UpdateHeartsCounter();
        }

        void _fcmManager_OnFCMStatusChanged(FCMState newState)
        {
            UpdateHeartsCounter();
        }

        /// <summary>
        /// Shows the localized "MAX" string once the earned-delivery limit is reached, otherwise
        /// "displayed/needed", e.g. "12/40".
        /// </summary>
        public void UpdateHeartsCounter()
        {
            if (_deliveryManager.EarnedDeliveryLimitReached())
            {
                HeartsText.text = _localizationManager.GetString("MAX");
                return;
            }

            HeartsText.text = _currencyIncrementers[Currency.Hearts].ToString() + "/" + _inventoryManager.GetHeartsNeeded().ToString();
        }

        /// <summary>
        /// Chooses the hearts text during and after a tween. With a receipt whose BarFills is above
        /// zero and allowWrap false, it shows the GetHeartsNeeded(-1) value on both sides, e.g.
        /// "30/30", so the bar reads full. In every other case it shows displayed/needed.
        /// </summary>
        void RecalculateHeartsCounter(TransactionReceiptInstance receipt, bool allowWrap)
        {
            if (_deliveryManager.EarnedDeliveryLimitReached())
            {
                HeartsText.text = _localizationManager.GetString("MAX");
                return;
            }

            bool barWillFill = false;
            if (receipt != null)
            {
                barWillFill = receipt.BarFills > 0;
            }
            long alteredHeartsNeeded = -1;

            if (barWillFill)
            {
                alteredHeartsNeeded = _inventoryManager.GetHeartsNeeded(-1);
            }

            var initialValue = _currencyIncrementers[Currency.Hearts];
            // The needed amount is cast to int for the "current/needed" text.
            int endResult = (int)_inventoryManager.GetHeartsNeeded();
            if (allowWrap == false && barWillFill == true)
            {
                HeartsText.text = alteredHeartsNeeded + "/" + alteredHeartsNeeded;
            }
            else
            {
                HeartsText.text = initialValue + "/" + endResult;
            }
        }

        /// <summary>
        /// "n0" adds group separators and no decimals, e.g. 12345 becomes "12,345" under an English
        /// culture; the separator follows the current culture.
        /// </summary>
        void updateHUDTokens(TransactionReceiptInstance receipt)
        {
            FurnitureText.text = _currencyIncrementers[Currency.Tokens].ToString("n0");
        }

        void updateHUDHC(TransactionReceiptInstance receipt)
        {
            _hcText.text = _currencyIncrementers[Currency.HC].ToString("n0");
        }

        void updateHUDSC(TransactionReceiptInstance receipt)
        {
            _scText.text = _currencyIncrementers[Currency.SC].ToString("n0");
        }

        /// <summary>
        /// A negative requirement means there is no next level: the text shows "MAX" and the bar
        /// jumps to full. Otherwise, with XP 150, needed 200 and delta 50, the bar animates from
        /// 0.5 to 0.75 over one second.
        /// </summary>
        void intialXPBarSetup(long delta, bool animate)
        {
            // Reads XP from the inventory, not the displayed value, so the bar reflects the final
            // total right away.
            long XPValue = _worldManager.GetInventory().XP;
            long XPNeeded = _inventoryManager.GetXPRequiredForNextLevel();

            if (XPNeeded < 0)
            {
                _xpText.text = _localizationManager.GetString("MAX");
                _playerXPBar.SkipAnimation(1f);
            }
            else
            {
                _xpText.text = XPValue + "/" + XPNeeded;
                float endResult = (float)XPValue / (float)XPNeeded;
                if (animate)
                {
                    float initialValue = ((float)(XPValue - delta) / (float)XPNeeded);
                    StartCoroutine(_playerXPBar.AnimateProgressBarOverTime(initialValue, endResult, 1f));
                }
                else
                {
                    _playerXPBar.SkipAnimation(endResult);
                }
            }

            _levelText.text = _worldManager.GetInventory().Level.ToString();
        }

        /// <summary>
        /// The SC, HC and Token setups ignore delta and animate and print the inventory amount
        /// directly.
        /// </summary>
        void InitialSCSetup(long delta, bool animate)
        {
            _scText.text = _inventoryManager.GetCurrency(Currency.SC).ToString("n0");
        }

        void InitialHCSetup(long delta, bool animate)
        {
            _hcText.text = _inventoryManager.GetCurrency(Currency.HC).ToString("n0");
        }

        /// <summary>
        /// Hearts differ: they go through RecalculateHeartsCounter, which uses the displayed hearts
        /// value.
        /// </summary>
        void InitialHeartsSetup(long delta, bool animate)
        {
            RecalculateHeartsCounter(null, true);
        }
        void InitialTokenSetup(long delta, bool animate)
        {
            FurnitureText.text = _inventoryManager.GetCurrency(Currency.Tokens).ToString("n0");
        }

        /// <summary>
        /// XP needs no per-step redraw, since ChangeCurrency already started the bar animation
        /// through intialXPBarSetup.
        /// </summary>
        void updateHUDXP(TransactionReceiptInstance receipt)
        {
            // Do nothing right now.
        }

        /// <summary>
        /// A hearts bar that filled hands off to delivery feedback. Otherwise the feedback's
        /// RunningFeedback flag is cleared.
        /// </summary>
        void CompleteHeartsBar(TransactionReceiptInstance transactionReceipt)
        {
            if (transactionReceipt.BarFills > 0)
            {
                _deliveryFeedback.WaitToPlayDeliveryFeedback();
            }
            else
            {
                _deliveryFeedback.RunningFeedback = false;
            }
        }

        /// <summary>
        /// Queues one dialogue per level gained. With player level 7 and BarFills 2,
        /// firstPlayerLevel is 5, and dialogues show for levels 6 and 7.
        /// </summary>
        void completeXPBar(TransactionReceiptInstance transactionReceipt)
        {
            if (transactionReceipt.BarFills > 0)
            {
                int lastPlayerLevel = (int)_inventoryManager.GetPlayerLevel();
                int firstPlayerLevel = lastPlayerLevel - transactionReceipt.BarFills;
                //display number of level-up dialogues equivalent to number of newly-created levels
                for (int i = 1; i <= transactionReceipt.BarFills; i++)
                {
                    ShowLevelUpDialogue(firstPlayerLevel + i);
                }

            }
        }

        /// <summary>
        /// Runs the currency's complete delegate when one is registered. Otherwise the tween ends
        /// without further action.
        /// </summary>
        void fireOnComplete(TransactionReceiptInstance transactionReceipt)
        {
            if (_currencyCompleteFunctions.ContainsKey(transactionReceipt.TransactionInstance.Currency))
            {
                _currencyCompleteFunctions[transactionReceipt.TransactionInstance.Currency](transactionReceipt);
            }
        }

        void UpdateCurrency(Currency currency)
        {
            _currencyInitialFunctions[currency](0, false);
        }

        /// <summary>
        /// Per currency it picks the log base for the tween duration, the icon to pulse, the
        /// backing to flash and the flash colour. XP has no backing and starts its bar animation
        /// immediately.
        /// </summary>
        void ChangeCurrency(TransactionReceiptInstance receipt)
        {
            Color updatedBackingColor = new Color(179.0f / 255.0f, 108.0f / 255.0f, 83.0f / 255.0f);
            // Log base for the tween duration; larger bases give shorter tweens for the same
            // change.
            float currencyLimit = 10f;

            string targetImage = null;
            string targetCurrencyBacking = null;
            switch (receipt.TransactionInstance.Currency)
            {
                case Currency.Hearts:
                    targetImage = "HeartsImage";
                    targetCurrencyBacking = "HeartsCurrencyBacking";
                    updatedBackingColor = new Color(0.6364f, 0.3435f, 0.2579f);
                    break;
                case Currency.Tokens:
                    currencyLimit = 50f;
                    targetImage = "TokensImage";
                    targetCurrencyBacking = "TokensBacking";
                    updatedBackingColor = new Color(83.0f / 255.0f, 151.0f / 255.0f, 179.0f / 255.0f);
                    break;
                case Currency.HC:
                    currencyLimit = 25f;
                    targetImage = "HCImage";
                    targetCurrencyBacking = "HCCurrencyBacking";
                    updatedBackingColor = new Color(154.0f / 255.0f, 179.0f / 255.0f, 83.0f / 255.0f);
                    break;
                case Currency.SC:
                    currencyLimit = 50f;
                    targetImage = "SCImage";
                    targetCurrencyBacking = "SCCurrencyBacking";
                    updatedBackingColor = new Color(179.0f / 255.0f, 147.0f / 255.0f, 83.0f / 255.0f);
                    break;
                case Currency.XP:
                    targetImage = "LevelIcon";
                    _currencyInitialFunctions[receipt.TransactionInstance.Currency](receipt.TransactionInstance.Delta, true);
                    break;
            }

            // This local hides the public timeToUpdate field. 0.1 seconds is kept for a zero
            // delta, where the logarithm would be negative infinity.
            float timeToUpdate = 0.1f;

            if (receipt.TransactionInstance.Delta != 0)
            {
                // The duration is log base currencyLimit of the size of the change. Tokens +2500
                // with base 50 gives 2 seconds, and Hearts +5 with base 10 gives about 0.7. A
                // delta of 1 gives 0 and is raised to the 0.1 floor.
                timeToUpdate = (float)Math.Log(Math.Abs(receipt.TransactionInstance.Delta), currencyLimit);
                timeToUpdate = Math.Max(timeToUpdate, 0.1f);
            }

            // Tweens the displayed value from where it currently is to the inventory amount read
            // at call time. A tween started during another one continues from the mid-tween value.
            DOTween.To(() => _currencyIncrementers[receipt.TransactionInstance.Currency], x => _currencyIncrementers[receipt.TransactionInstance.Currency] = x, _inventoryManager.GetCurrency(receipt.TransactionInstance.Currency), timeToUpdate).OnUpdate(
                () =>
                {
                    //update text on HUD
                    _currencyUpdateFunctions[receipt.TransactionInstance.Currency](receipt);
                }).OnComplete(
                    () =>
                    {
                        fireOnComplete(receipt);
                    });

            // Only gains get the pulse and flash; losses just count down.
            if (receipt.TransactionInstance.Delta > 0)
            {
                //if the transaction is positive, visually indicate that some currency has been updated
                if (targetImage != null)
                {
                    // GameObject.Find searches the scene by name, not just under this panel.
                    Transform transformToAnimate = GameObject.Find(targetImage).transform;

                    Sequence resizeCurrencyImageSequence = DOTween.Sequence();
                    // The icon scales up to 1.5 and back to 1, taking 0.25 seconds each way.
                    resizeCurrencyImageSequence.Append(transformToAnimate.DOScale(1.5f, 0.25f).SetEase<Tweener>(Ease.InSine));
                    resizeCurrencyImageSequence.Append(transformToAnimate.DOScale(1f, 0.25f).SetEase<Tweener>(Ease.OutSine));
                }

                if (targetCurrencyBacking != null)
                {
                    Image imageToAnimate = GameObject.Find(targetCurrencyBacking).GetComponentInChildren<Image>();

                    Sequence colorizeCurrencyImageSequence = DOTween.Sequence();
                    // The backing snaps to the currency colour in 0.1 seconds, then fades to
                    // backingColor over 0.7 seconds.
                    colorizeCurrencyImageSequence.Append(imageToAnimate.DOColor(updatedBackingColor, 0.1f));
                    colorizeCurrencyImageSequence.Append(imageToAnimate.DOColor(backingColor, 0.7f).SetEase<Tweener>(Ease.OutQuad));
                }
            }
        }

        // This code chucks a celebration onto the screen when the player hits a new player level.
        void ShowLevelUpDialogue(int newLevel)
        {
            // Runs as a coroutine so the dialogue can wait for reward images to load.
            StartCoroutine(WaitToDisplayLevelUpDialogue(newLevel));

        }
        /// <summary>
        /// Matches the reward row by comparing its Level string with the level number as text. It
        /// builds three reward displayables with slots 0 to 2 and prefixes quantities above 1, so
        /// "Hearts" becomes "20 Hearts".
        /// </summary>
        public IEnumerator WaitToDisplayLevelUpDialogue(int newLevel)
        {
            string titleString = newLevel.ToString();
            string descriptionString = "You've leveled up!";

            // Get the "Level Up Rewards" data that matches the current player level
            PlayerLevelUpRewardsData rewards = _dataManager.PlayerLevelUpRewardsDB.Items.Where(i => i.Level == newLevel.ToString()).FirstOrDefault();

            // Instantiate a "PlayerLevelUpRewardDisplayable" version of each reward
            PlayerLevelUpRewardDisplayable reward1 = new PlayerLevelUpRewardDisplayable(0, _resourceManager, _dataManager);
            reward1.SetRewardString(rewards.Reward1);
            PlayerLevelUpRewardDisplayable reward2 = new PlayerLevelUpRewardDisplayable(1, _resourceManager, _dataManager);
            reward2.SetRewardString(rewards.Reward2);
            PlayerLevelUpRewardDisplayable reward3 = new PlayerLevelUpRewardDisplayable(2, _resourceManager, _dataManager);
            reward3.SetRewardString(rewards.Reward3);

            // Create lists of "PlayerLevelUpRewardDisplayables" and their descriptions
            List<PlayerLevelUpRewardDisplayable> rewardList = new List<PlayerLevelUpRewardDisplayable> { reward1, reward2, reward3 };
            List<string> rewardDescriptions = new List<string> { _localizationManager.GetString(reward1.itemDescription), _localizationManager.GetString(reward2.itemDescription), _localizationManager.GetString(reward3.itemDescription) };

            // Rewrite the contents of the reward descriptions for any rewards with quantity greater than 1 to add the 'QUANTITY' to the beginning of 
            // the string. i.e. Hearts becomes 20 Hearts.
            for (int i = 0; i < rewardDescriptions.Count; i++)
            {
                if (rewardList[i].itemQuantity > 1)
                {
                    rewardDescriptions[i] = rewardList[i].itemQuantity.ToString() + " " + rewardDescriptions[i];

                }
            }

            // Wait until all elements of the rewards are ready
            int timeout = 2000;
            // Each yield waits one frame, so this waits at most 2000 frames. After that the
            // dialogue opens even if an image has not loaded.
            while ((reward1.HasLoadedImage == false || reward2.HasLoadedImage == false || reward3.HasLoadedImage == false) && timeout > 0)
            {
                timeout--;
                yield return 0;
            }

            // The title is only the level number, while the description is a fixed English
            // sentence rather than a localized one.
            _modalDialogueManager.CreateLevelUpDialogue(titleString, descriptionString, reward1.itemSprite, rewardDescriptions[0], reward2.itemSprite, rewardDescriptions[1], reward3.itemSprite, rewardDescriptions[2], ModalDialogueType.LevelUp, null);

        }

        /// <summary>
        /// Fired on entering snapshot mode; ShiftUp reverses it on exit, and both take
        /// ANIMATION_DURATION.
        /// </summary>
        void ShiftDown()
        {
            _rootRect.DOAnchorPos(OffscreenPosition, ANIMATION_DURATION);
        }

        void ShiftUp()
        {
            _rootRect.DOAnchorPos(OnscreenPosition, ANIMATION_DURATION);
        }

        /// <summary>
        /// These delegate signatures match the method groups stored in the three dictionaries.
        /// </summary>
        private delegate void currencyUpdateFunction(TransactionReceiptInstance receipt);

        private delegate void currencyInitialFunction(long delta, bool animate);

        private delegate void currencyCompleteFunction(TransactionReceiptInstance transactionReceipt);
    }
}
