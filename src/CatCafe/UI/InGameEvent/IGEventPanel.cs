/*
 * Shows the active in-game event: its title, subtitle and description, up to three featured
 * rewards, a list of every tier reward with claim buttons, the currency total, the next goal, a
 * progress bar and a live countdown. Injection stores the services, subscribes RefreshPanel and
 * two handlers to manager and delivery events, and looks up child objects; Start then does the
 * first refresh and colouring. Each refresh destroys and rebuilds the description and reward rows
 * from the manager's state. A claim click on a row goes through HandleClaimButtonClicked to
 * ItemManager and then triggers another full refresh.
 */
using UnityEngine;
using Zenject;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Runaway.Extensions;
using CatCafe.UI.UIButton;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UIControllers;
using CatCafe.UI.ToolTip;

namespace CatCafe.UI.InGameEvent
{
    public class IGEventPanel : UIBehaviour
    {

        #region VARIABLES
        #region LOCAL REFERENCES
        private Text _eventTitle;
        private Text _eventSubtitle;

        private Transform _descriptionRoot;
        private Text _descriptionSample;

        private Transform _highlightedRewardsRoot;

        private Transform _scoreSection;
        private Text _rewardsLabel;
        private Text _totalLabel;
        private Text _nextLabel;
        private Text _timeLeftLabel;
        private Text _timeLeftNumber;
        private Image _timerIcon;

        private Transform _rewardsSection;
        private Text _currencyCounterValue;
        private Text _goalValue;
        private Transform _rewardListRoot;

        private CustomButton _fakeCloseButton;

        private EventRewardsTooltip _eventRewardsTooltip;
        #endregion

        #region PREFAB REFERENCES
        #endregion

        #region VALUES/SETTINGS
        private const float PROGRESS_BAR_BOTTOM_MARGIN = 65f;
        /// <summary>
        /// Caps the featured area: only the last three entries gathered in RefreshPanel are shown.
        /// </summary>
        private const int _maxHighlightedRewards = 3;
        #endregion
        #region CACHE
        //zenject
        private IGEventManager _igEventManager;
        private IGEventController _igEventController;
        private DeliveryManager _deliveryManager;
        private TooltipController _tooltipController;
        private RewardItem.Factory _rewardItemFactory;
        private HighlightedReward.Factory _highlightedRewardFactory;
        private ResourceManager _resourceManager;
        private DeliveryController _deliveryController;
        private AudioManager _audioManager;
        private LocalizationManager _localizationManager;
        private WorldManager _worldManager; //cache too
        private ItemManager _itemManager;

        //locals
        List<Text> _descriptions = new List<Text>();
        private List<HighlightedReward> _highlighterRewards = new List<HighlightedReward>();
        private List<RewardItem> _rewardItems = new List<RewardItem>();
        #endregion
        #region INSPECTOR
        public float OnScreenScale = 1;
        public float AnimationSpeed = 5;
        public float OffScreenScale = 0;
        /// <summary>
        /// A Vector2 converted to Vector3, so z is 0; it is added to a milestone's world position
        /// to place the rewards tooltip beside it.
        /// </summary>
        private Vector3 _tooltipOffset = new Vector2(-1.52f, 0.5f);


        #endregion
        #endregion

        #region UNITY
        [Inject]
        void Initialize(IGEventManager IGEventManager, IGEventController iGEventController, DeliveryManager deliveryManager, TooltipController tooltipController, RewardItem.Factory rewardItemFactory, HighlightedReward.Factory highlightedRewardFactory,
            ResourceManager resourceManager, DeliveryController deliveryController, AudioManager audioManager, LocalizationManager localizationManager, WorldManager worldManager, ItemManager itemManager)
        {
            _igEventManager = IGEventManager;
            _igEventController = iGEventController;
            _deliveryManager = deliveryManager;
            _tooltipController = tooltipController;
            _rewardItemFactory = rewardItemFactory;
            _highlightedRewardFactory = highlightedRewardFactory;
            _resourceManager = resourceManager;
            _deliveryController = deliveryController;
            _audioManager = audioManager;
            _localizationManager = localizationManager;
            _worldManager = worldManager;
            _itemManager = itemManager;

            // Currency changes and reward-panel closes both lead to RefreshPanel, which does
            // nothing while this object is inactive; a finished event hides the menu.
            _deliveryController.OnRewardPanelClosed += OnRewardPanelClosedHandler;
            _igEventManager.OnEventCurrencyModified += RefreshPanel;
            _igEventManager.OnEventFinished += HandleEventFinished;

            // References are looked up here, before Start's first RefreshPanel uses them.
            GetReferences();
        }

        void Awake()
        {

        }
        void Start()
        {
            RefreshPanel();
            SetColors();
        }
        void GetReferences()
        {
            Transform content = transform.SearchForNamedChild("Content");
            _eventTitle = content.SearchForNamedChild<Text>("Title");
            _eventSubtitle = content.SearchForNamedChild<Text>("Subtitle");

            _descriptionRoot = content.SearchForNamedChild("DescriptionRoot");
            _descriptionSample = _descriptionRoot.SearchForNamedChild<Text>("DescriptionText");
            // The description text is kept hidden as a template; RefreshPanel clones it and
            // enables each clone.
            _descriptionSample.gameObject.SetActive(false);

            _highlightedRewardsRoot = content.SearchForNamedChild("HighlightedRewards");

            //score
            _scoreSection = content.SearchForNamedChild("ScoreSection");
            _rewardsLabel = _scoreSection.SearchForNamedChild<Text>("Rewards/RewardsTitle");
            _timeLeftLabel = _scoreSection.SearchForNamedChild<Text>("Rewards/TimeLeftLabel/TimeLeftValue");
            _timeLeftNumber = _scoreSection.SearchForNamedChild<Text>("Rewards/TimeLeft/TimeLeftValue");
            _timerIcon = _scoreSection.SearchForNamedChild<Image>("Rewards/TimeLeft/TimerIcon");

            _totalLabel = _scoreSection.SearchForNamedChild<Text>("CurrencyCounter/TotalText");
            _currencyCounterValue = _scoreSection.SearchForNamedChild<Text>("CurrencyCounter/CurrencyValue");

            _nextLabel = _scoreSection.SearchForNamedChild<Text>("GoalProgress/GoalText");
            _goalValue = _scoreSection.SearchForNamedChild<Text>("GoalProgress/CurrencyValue");

            _rewardsSection = content.SearchForNamedChild("RewardsSection");
            _rewardListRoot = _rewardsSection.SearchForNamedChild("RewardList");

            // Milestone clicks on the bar open the rewards tooltip through
            // HandleProgressBarMilestoneClicked.
            _progressBar = _rewardsSection.SearchForNamedChild<IGEventProgressBar>("ProgressBar");
            _progressBar.OnChildMilestoneClicked += HandleProgressBarMilestoneClicked;

            _fakeCloseButton = this.transform.SearchForNamedChild<CustomButton>("FakeCloseButton");

            _eventRewardsTooltip = content.SearchForNamedChild<EventRewardsTooltip>("EventRewardsTooltip");
            _eventRewardsTooltip.Start();
        }

        /// <summary>
        /// Applies the event's primary colour to the time-left texts, its secondary colour to the
        /// values and timer icon, and the shared brown to the labels and to every active Text under
        /// the description root.
        /// </summary>
        void SetColors()
        {
            //recolour
            Color brownText = ColourReference.GetColour(ColourEnum.BrownColourText);
            // Reads the active event without a null check, so an active event must exist whenever
            // this runs.
            Color primaryColour = _igEventManager.ActiveIGEvent.PrimaryColour;
            Color secondaryColour = _igEventManager.ActiveIGEvent.SecondaryColour;

            _timeLeftLabel.color = _timeLeftNumber.color = primaryColour;

            _goalValue.color = _currencyCounterValue.color = _timerIcon.color = secondaryColour;

            _totalLabel.color = _rewardsLabel.color = _nextLabel.color = _eventSubtitle.color = brownText;

            foreach (Text text in _descriptionRoot.GetComponentsInChildren<Text>())
            {
                text.color = brownText;
            }
        }
        /// <summary>
        /// Returns early while the panel is inactive or no event is active, so a refresh skipped
        /// that way is only made up by the next call.
        /// </summary>
        public override void RefreshPanel()
        {
            if (!gameObject.activeSelf)
                return;

            // Forces full scale wherever AnimateIn or AnimateOut left it; this happens even when
            // the event check below then returns.
            transform.localScale = Vector3.one;
            IGEventData eventData = _igEventManager.ActiveIGEvent;

            if (eventData == null)
                return;

            int tierIndex = _igEventManager.GetCurrentRewardTier();
            Debug.Log("Tier " + tierIndex);
            int currentCurrencyQuantity = _igEventManager.CurrentEventCurrencyQuantity;
            // The goal shown is SumOfTargets for the current tier and completion count, written to
            // the goal label further down.
            int tierTarget = _igEventManager.SumOfTargets(tierIndex, _igEventManager.NumCompletions);
            Debug.Log("TIER TARGET " + tierTarget);

            //Refreshing descriptions//
            //Destroy previous descriptions
            foreach (Text text in _descriptions)
            {
                Destroy(text.gameObject);
            }
            _descriptions.Clear();
            // Runs exactly once, so each refresh leaves a single description clone.
            for (int i = 0; i < 1; i++)
            {
                //Create the description and it's data
                string descriptionString = _localizationManager.GetString(eventData.EventDescription);
                // Passing true keeps the template's world placement when the clone is parented
                // under the description root.
                Text newText = Instantiate(_descriptionSample, _descriptionRoot, true);

                newText.text = descriptionString;
                newText.gameObject.SetActive(true);
                newText.enabled = true;

                _descriptions.Add(newText);
            }


            //refresh highlighted rewards
            //hide current highlighted rewards
            foreach (HighlightedReward highlightedReward in _highlighterRewards)
            {
                // Old featured entries are only deactivated and dropped from the list, while the
                // old reward rows below are destroyed.
                highlightedReward.gameObject.SetActive(false);
            }
            _highlighterRewards.Clear();

            //refresh reward list
            foreach (RewardItem rewardItem in _rewardItems)
            {
                Destroy(rewardItem.gameObject);
            }
            _rewardItems.Clear();

            //Instantiate rewards.
            List<HighlightedRewardInfo> highlightedRewards = new List<HighlightedRewardInfo>();
            // One row per tier reward string, in tier order, so row i matches tier index i in
            // RefreshRewardItems and in claim handling.
            for (int i = 0; i < eventData.TierRewards.Count; i++)
            {
                //Setup the reward item
                string rewardString = eventData.TierRewards[i];
                string properReward = _igEventManager.DetermineProperRewardString(rewardString);
                string highlightedRewardString = _igEventManager.GetHighlightedReward(rewardString);

                RewardItem newRewardItem = _rewardItemFactory.Create(_rewardListRoot);

                newRewardItem.RewardIndex = i;
                newRewardItem.gameObject.SetActive(true);

                // The row label comes from the delivery built for the resolved reward string; the
                // raw string is still what the featured checks below test.
                newRewardItem.SetupWithReward(_deliveryManager.GetInstantBasket(properReward, false));

                //Mark unclaimable before checking completion because if they have completed the event they'll need to have the can be claimed delay.
                newRewardItem.MarkUnclaimable();

                //handles setting a custom height for the final reward.
                if (i == eventData.TierRewards.Count - 1)
                {
                    newRewardItem.SetAsLastReward();
                }

                //hook button click stuff
                newRewardItem.OnClaimButtonClicked += HandleClaimButtonClicked;

                _rewardItems.Add(newRewardItem);

                //Gather oldhighlight
                foreach (string rewardType in _rewardTypesToHighlight)
                {
                    //check each element to see if it contains cat or furn
                    if (rewardString.Contains(rewardType))
                    {
                        // A featured reward shows as earned once its tier is unlocked or the event
                        // has been completed at least once.
                        bool showEarned = _igEventManager.HasPlayerUnlockedReward(i) || _igEventManager.NumCompletions > 0;
                        // A reward string containing both FURN and CAT is added once per match, so
                        // it can fill two featured slots.
                        highlightedRewards.Add(new HighlightedRewardInfo(highlightedRewardString, showEarned));
                    }
                }
            }
            //We only want to show the last X rewards in the highlighted rewards area.
            int numRewardsToUnderHighlight = highlightedRewards.Count - _maxHighlightedRewards;
            //The last X rewards are all that we want to highlight.
            int loopStart = numRewardsToUnderHighlight > 0 ? numRewardsToUnderHighlight : 0;

            // Example: five gathered entries give 5 - 3 = 2, so indices 2, 3 and 4 are shown; two
            // entries give -1, clamped to 0, so both are shown.
            for (int i = loopStart; i < highlightedRewards.Count; i++)
            {
                HighlightedReward newHighlightedReward = _highlightedRewardFactory.Create(_highlightedRewardsRoot);

                string currentHighLightRewardString = highlightedRewards[i].Reward;
                // The featured string is split on underscores: the first part picks the branch and
                // the second is the ID; a string without an underscore makes index 1 throw.
                string[] currentHighlighterRewardStrings = currentHighLightRewardString.Split('_');
                string rewardType = currentHighlighterRewardStrings[0];
                string rewardID = currentHighlighterRewardStrings[1];
                switch (rewardType)
                {
                    case "FURN":
                        // Furniture sprites are set at once from the full string; the cat and
                        // default branches set the sprite later in a callback.
                        newHighlightedReward.SetRewardImage(_resourceManager.GetPreviewOrDefaultSpriteFromFurnitureID(currentHighLightRewardString));
                        break;
                    case "CAT":
                        // The lambda captures this entry, so a late portrait still lands on it
                        // even after the loop has moved on or a later refresh has hidden it.
                        _resourceManager.GetCatPortraitAsync(rewardID, (sprite) =>
                        {
                            newHighlightedReward.SetRewardImage(sprite);
                        });
                        break;
                    default:
                        // Any type other than FURN or CAT is looked up by its full string as a
                        // customisation ID.
                        _resourceManager.GetSpriteFromCustomisationID(currentHighLightRewardString, (sprite) =>
                        {
                            newHighlightedReward.SetRewardImage(sprite);
                        });
                        break;
                }

                //set finished
                newHighlightedReward.SetRewardEarned(highlightedRewards[i].ShowEarned);

                newHighlightedReward.gameObject.SetActive(true);

                _highlighterRewards.Add(newHighlightedReward);
            }

            // Every row was marked unclaimable above; this sets each row's final state.
            RefreshRewardItems();

            _eventTitle.text = _localizationManager.GetString(eventData.EventTitle);
            _eventSubtitle.text = _localizationManager.GetString(eventData.EventSubtitle);

            _goalValue.text = tierTarget.ToString();
            _currencyCounterValue.text = currentCurrencyQuantity.ToString();

            _progressBar.Refresh();

            // Recolours again so the newly cloned description gets the brown text colour.
            SetColors();
        }
        #endregion


        #region LOGIC
        /// <summary>
        /// Maps each row to a state by tier index: receivable and already unlocked shows as
        /// claimed, receivable but not unlocked shows the claim button, and anything not receivable
        /// is unclaimable.
        /// </summary>
        void RefreshRewardItems()
        {
            for (int i = 0; i < _rewardItems.Count; i++)
            {

                if (_igEventManager.CanPlayerReceiveReward(i))
                {
                    if (_igEventManager.HasPlayerUnlockedReward(i))
                    {
                        _rewardItems[i].MarkClaimed();
                    }
                    else
                    {
                        _rewardItems[i].MarkClaimable();
                    }
                }
                else
                {
                    _rewardItems[i].MarkUnclaimable();
                }
            }
        }
        /// <summary>
        /// Set in GetReferences and refreshed at the end of RefreshPanel.
        /// </summary>
        private IGEventProgressBar _progressBar;

        /// <summary>
        /// Rewrites the countdown every frame, independent of RefreshPanel.
        /// </summary>
        private void Update()
        {
            //update time left
            _timeLeftNumber.text = CatCafe.Managers.TimeManager.GetFriendlyTimeString(_igEventManager.GetTimeLeftForCurrentEvent(), true);
        }

        public void HandleProgressBarMilestoneClicked(Milestone milestone)
        {

            // The tooltip opens for every milestone; its view changes only for FURN or CAT (item
            // view) and BASK (basket view), and any other reward string leaves the view unchanged.
            _tooltipController.ShowMenu(_eventRewardsTooltip, milestone.transform.position + _tooltipOffset, "UIFrontEffects", 1200);

            string rewardString = milestone.RewardString;

            if (rewardString.Contains("FURN") || rewardString.Contains("CAT"))
            {
                _eventRewardsTooltip.SetToItemView(rewardString);
            }
            else if (rewardString.Contains("BASK"))
            {
                _eventRewardsTooltip.SetToBasketView(rewardString);
            }
        }

        public void HandleClaimButtonClicked(RewardItem unlockItem, bool isSuccessivePlaythrough)
        {
            int rewardIndex = unlockItem.RewardIndex;
            // Both checks must pass: the tier must be receivable and not yet unlocked, so further
            // clicks on a claimed tier give nothing.
            if (_igEventManager.CanPlayerReceiveReward(rewardIndex))
            {
                if (!_igEventManager.HasPlayerUnlockedReward(rewardIndex))
                {
                    _itemManager.GiveEventReward(rewardIndex, isSuccessivePlaythrough, true);

                    // The refresh destroys every row, including unlockItem, so nothing should use
                    // it after this call.
                    RefreshPanel();
                }
            }
        }

        public void HandleEventFinished(IGEventData igEvent)
        {
            // The finished event passed in is ignored; the menu is hidden whichever event ended.
            _igEventController.HideMenu();
        }

        public void OnRewardPanelClosedHandler()
        {
            Debug.Log("Event panel handle delivery closed.");
            // The manager is notified before RefreshPanel reads its state again.
            _igEventManager.HandlePlayerClaimedReward();
            RefreshPanel();
        }

        private void HandleCloseEventPanel()
        {
            _igEventController.HideMenu();
        }
        #endregion

        #region HELPER CLASS

        /// <summary>
        /// Pairs a featured reward string with whether it should show as earned; entries are
        /// collected during the row loop before the featured entries are built.
        /// </summary>
        public class HighlightedRewardInfo
        {
            public string Reward;
            public bool ShowEarned;

            public HighlightedRewardInfo(string reward, bool showEarned)
            {
                Reward = reward;
                ShowEarned = showEarned;
            }
        }

        #endregion

        #region ANIMATION
        public override IEnumerator AnimateIn(UIMenuController igEventController)
        {
            _audioManager.PlaySFX(AudioEvent.SwooshIn);

            // Starting from the off-screen scale means the tween always grows from the same size
            // to OnScreenScale over 0.3 seconds.
            transform.localScale = new Vector3(OffScreenScale, OffScreenScale, OffScreenScale);

            yield return transform.DOScale(new Vector3(OnScreenScale, OnScreenScale, OnScreenScale), 0.3f).SetEase(Ease.OutQuad);
        }
        /// <summary>
        /// The controller passed in must be an IGEventController; otherwise the cast gives null and
        /// hiding the menu fails.
        /// </summary>
        public override IEnumerator AnimateOut(UIMenuController igEventController)
        {
            _audioManager.PlaySFX(AudioEvent.SwooshOut);
            // The shrink tween is not awaited; the fixed 0.6-second wait outlasts its 0.3-second
            // duration before the menu is hidden.
            transform.DOScale(new Vector3(OffScreenScale, OffScreenScale, OffScreenScale), 0.3f).SetEase(Ease.InQuad);

            yield return new WaitForSeconds(0.6f);

            (igEventController as IGEventController).HideEventMenu();
        }
        #endregion
        #region STATIC
        /// <summary>
        /// Substrings that mark a tier reward for the featured area, tested against each raw reward
        /// string.
        /// </summary>
        static List<string> _rewardTypesToHighlight = new List<string>() { "FURN", "CAT" };
        #endregion
    }
}
