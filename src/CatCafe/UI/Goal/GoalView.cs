/*
 * Shows three goal card slots filled from GoalManager, plus an "All Goals Complete" bonus panel
 * with a progress bar, reward icon and collect button. Injection subscribes the refresh delegate
 * and looks up the bonus panel's children. Start then finds the card holder, reset timer and
 * tutorial note, registers for game ticks, and builds and fills the cards. Slot i shows
 * GoalManager's goal i. On each tick, while the view is visible and the first card is active, a
 * reset countdown is shown.
 */
using System.Collections.Generic;

using CatCafe.Managers;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Interfaces;
using CatCafe.UI;

using DG.Tweening;

using Runaway.Extensions;

using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Goal
{
    public class GoalView : MonoBehaviour, IGameTickable
    {
        private Transform _cardHolder;
        /// <summary>
        /// Invoking OnGoalsUpdatedHandler re-runs UpdateCards, because Initialise subscribes
        /// OnGoalsUpdatedRefreshCards to it. Other handlers can be added from outside.
        /// </summary>
        public delegate void GoalContainerRefresh();
        public GoalContainerRefresh OnGoalsUpdatedHandler;
        private ItemManager _itemManager;
        private GoalCardBase.Factory _goalCardFactory;
        private GoalManager _goalManager;
        private TimeManager _timeManager;
        private GameObject _resetHolder;
        private Text _resetText;
        private StartableManager _startableManager;
        private ResourceManager _resourceManager;
        private CollectibleManager _collectibleManager;
        private Text _tutorialNote;
        /// <summary>
        /// Three fixed slots. FillAllSlots and UpdateCards index GoalManager's _goalInstances with
        /// the same indices, so that list needs at least three entries.
        /// </summary>
        private GoalCardBase[] _goalCards = new GoalCardBase[3];
        private GameObject _allGoalsCompleteHolder;      // Parent object of “All Goals Complete” UI
        private Image _allGoalsCompleteRewardIcon;       // Reward icon
        private Text _allGoalsCompleteRewardText;        // Reward quantity
        private Text _allGoalsCompleteDescription;       // “All Goals Complete” title
        private Image _allGoalsCompleteFillBar;          // The progress bar fill
        private Image _allGoalsCompleteFullBar;          // The "full bar" overlay
        private Text _allGoalsCompleteAmountText;        // “X/3” text
        private GameObject _allGoalsCompleteCollectButton; // The button prompting the player to collect
        private GameObject _allGoalsCompleteCollectHolder; // The parent of the collect button

        /// <summary>
        /// Only the bonus panel and its children are looked up here. The card holder, reset holder,
        /// reset text and tutorial note are found in Start.
        /// </summary>
        [Inject]
        public void Initialise(GoalCardBase.Factory goalCardFactory,
                               GoalManager goalManager,
                               TimeManager timeManager,
                               StartableManager startableManager,
                               ItemManager itemManager,
                               ResourceManager resourceManager,
                               CollectibleManager collectibleManager)
        {
            _goalCardFactory = goalCardFactory;
            _goalManager = goalManager;
            _timeManager = timeManager;
            _startableManager = startableManager;
            _itemManager = itemManager;
            _resourceManager = resourceManager;
            _collectibleManager = collectibleManager;

            // From here on, any invocation of OnGoalsUpdatedHandler refreshes the cards.
            this.OnGoalsUpdatedHandler += this.OnGoalsUpdatedRefreshCards;

            _allGoalsCompleteHolder = transform.SearchForNamedChild("AllGoalsCompleteHolder").gameObject;
            _allGoalsCompleteRewardIcon = _allGoalsCompleteHolder.transform.SearchForNamedChild<Image>("RewardIcon");
            _allGoalsCompleteDescription = _allGoalsCompleteHolder.transform.SearchForNamedChild<Text>("DescriptionText");
            _allGoalsCompleteRewardText = _allGoalsCompleteHolder.transform.SearchForNamedChild<Text>("RewardNumberText");
            _allGoalsCompleteFillBar = _allGoalsCompleteHolder.transform.SearchForNamedChild<Image>("GoalBarHolder/BarFill");
            _allGoalsCompleteFullBar = _allGoalsCompleteHolder.transform.SearchForNamedChild<Image>("GoalBarHolder/BarFull");
            _allGoalsCompleteAmountText = _allGoalsCompleteHolder.transform.SearchForNamedChild<Text>("GoalBarHolder/AmountCompletedText");
            _allGoalsCompleteCollectButton = _allGoalsCompleteHolder.transform.SearchForNamedChild("GoalCollectButtonHolder/CollectButton").gameObject;
            _allGoalsCompleteCollectHolder = _allGoalsCompleteHolder.transform.SearchForNamedChild("GoalCollectButtonHolder").gameObject;
        }

        /// <summary>
        /// The cards are refreshed even when the view is being hidden, so they are current the next
        /// time it is shown.
        /// </summary>
        public void SetGoalViewActive(bool active)
        {
            this.gameObject.SetActive(active);
            UpdateCards();
        }

        public void OnGoalsUpdatedRefreshCards()
        {
            UpdateCards();
        }

        /// <summary>
        /// Order matters. The lookups must come before FillAllSlots, which parents cards under
        /// _cardHolder, and before UpdateCards, which toggles the tutorial note and bonus panel.
        /// Registering for ticks is what makes Tick run.
        /// </summary>
        private void Start()
        {
            _cardHolder = transform.SearchForNamedChild("CardHolder");

            _resetHolder = transform.SearchForNamedChild("ResetHolder").gameObject;
            _resetText = transform.SearchForNamedChild<Text>("ResetHolder/ResetTextTimer");

            _tutorialNote = transform.SearchForNamedChild<Text>("TutorialNote");

            _allGoalsCompleteHolder = transform.SearchForNamedChild("AllGoalsCompleteHolder").gameObject;
            _allGoalsCompleteRewardIcon = _allGoalsCompleteHolder.transform.SearchForNamedChild<Image>("RewardIcon");
            _allGoalsCompleteDescription = _allGoalsCompleteHolder.transform.SearchForNamedChild<Text>("DescriptionText");
            _allGoalsCompleteFillBar = _allGoalsCompleteHolder.transform.SearchForNamedChild<Image>("GoalBarHolder/BarFill");
            _allGoalsCompleteFullBar = _allGoalsCompleteHolder.transform.SearchForNamedChild<Image>("GoalBarHolder/BarFull");
            _allGoalsCompleteAmountText = _allGoalsCompleteHolder.transform.SearchForNamedChild<Text>("GoalBarHolder/AmountCompletedText");

            _startableManager.RegisterForTickUpdates(this);

            FillAllSlots();
            UpdateCards();
        }

        /// <summary>
        /// Hands the bonus reward to GoalManager, then expands the reward string into collectibles
        /// or items and dims the icon.
        /// </summary>
        public void CollectAllGoalsComplete()
        {
            _goalManager.GiveReward(_goalManager.AllCompleteGoalInstance);
            CheckRewardToGivePlayer(_goalManager.AllCompleteGoalInstance.RewardType);
        }

        /// <summary>
        /// Rebuilds each slot whose goal exists: the old card is destroyed and a new one from the
        /// factory is parented to the holder with unit scale and zero local position. A slot whose
        /// goal is null keeps the card it already had.
        /// </summary>
        public void FillAllSlots()
        {
            for (int i = 0; i < _goalCards.Length; i++)
            {
                if (_goalManager._goalInstances[i] != null)
                {
                    if (_goalCards[i] != null)
                    {
                        Destroy(_goalCards[i].gameObject);
                    }

                    _goalCards[i] = _goalCardFactory.Create(_goalManager._goalInstances[i]);
                    _goalCards[i].transform.SetParent(_cardHolder);
                    _goalCards[i].transform.localScale = Vector3.one;
                    _goalCards[i].transform.localPosition = Vector3.zero;
                }
            }
        }

        /// <summary>
        /// Pushes goal i into card i and redraws it; a slot with no card is skipped. A solo goal in
        /// any slot counts as the tutorial goal and also turns on the tutorial note.
        /// </summary>
        public void UpdateCards()
        {
            bool isTutorialGoalActive = false;
            for (int i = 0; i < _goalCards.Length; i++)
            {
                if (_goalCards[i] != null)
                {
                    // The card is given its goal even when that goal is null, unlike FillAllSlots,
                    // which skips null goals.
                    _goalCards[i].SetCardGoal(_goalManager._goalInstances[i]);
                    _goalCards[i].GetFields();
                    _goalCards[i].UpdateFields();
                    if (_goalManager._goalInstances[i] != null && _goalManager._goalInstances[i].SoloGoal)
                    {
                        isTutorialGoalActive = true;
                    }
                }
            }

            // Show or hide "All Goals Complete" UI (we only show it once the initial tutorial goal is complete).
            if (isTutorialGoalActive)
            {
                _allGoalsCompleteHolder.SetActive(false);
            }
            else
            {
                _allGoalsCompleteHolder.SetActive(true);
                RefreshAllGoalsCompleteUI();
            }

            // _tutorialNote is only assigned in Start, so this step is skipped if the method runs
            // earlier.
            if (_tutorialNote != null)
            {
                _tutorialNote.gameObject.SetActive(isTutorialGoalActive);
            }
        }

        /// <summary>
        /// Updates the “All Goals Complete” UI elements, including the progress bar,
        /// the text, and the reward icon/quantity. It also hides or shows the collect button.
        /// </summary>
        private void RefreshAllGoalsCompleteUI()
        {
            // With no bonus goal instance, the panel is left as it was, although UpdateCards has
            // already made it visible.
            if (_goalManager.AllCompleteGoalInstance == null)
            {
                return;
            }

            // Step 1: Update progress bar based on currentAmount out of 3.
            _allGoalsCompleteFillBar.fillAmount = _goalManager.AllCompleteGoalInstance.currentAmount / 3f;

            // Step 2: Display the reward
            List<ItemInfoInstance> rewardItems = _itemManager.CreateGiftItemInstanceList(_goalManager.AllCompleteGoalInstance.RewardType);

            // Hide full-bar if not completed
            _allGoalsCompleteFullBar.gameObject.SetActive(false);

            // Show the reward icon + quantity
            int quantity = rewardItems[0].Quantity;
            // A quantity of 1 shows no number, while 50 shows "50". Only the first reward item is
            // displayed.
            _allGoalsCompleteRewardText.text = quantity == 1 ? string.Empty : quantity.ToString();
            // currentAmount is shown over a fixed 3, and the bar above fills by the same ratio: 2
            // gives "2/3" and a fill of about 0.67. The check below treats 3 or more as complete.
            _allGoalsCompleteAmountText.text = _goalManager.AllCompleteGoalInstance.currentAmount + "/3";
            // Localized description (e.g. “All Goals Complete”)
            _allGoalsCompleteDescription.text = _goalManager.AllCompleteGoalInstance.Description;

            // A zero-duration fade resets the icon to full opacity on every refresh. The
            // reward-given branch below applies the 0.2 dimming again when needed.
            _allGoalsCompleteRewardIcon.DOFade(1f, 0f);
            _resourceManager.GetSpriteForGiftItemInstanceIntoImage(rewardItems[0], _allGoalsCompleteRewardIcon);

            // Step 3: If the bonus is complete, show the collect button, else hide it.
            if (_goalManager.AllCompleteGoalInstance.currentAmount >= 3f)
            {
                // Show the button - inform the player they can collect
                _allGoalsCompleteFullBar.gameObject.SetActive(true);
                _allGoalsCompleteFullBar.fillAmount = 1f;
                _allGoalsCompleteCollectHolder.SetActive(true);

                // Once the reward is given, the full bar stays, but the collect button is hidden
                // and the icon dimmed, matching what CheckRewardToGivePlayer leaves after a
                // collect.
                if (_goalManager.AllCompleteGoalInstance.RewardGiven)
                {
                    _allGoalsCompleteRewardIcon.DOFade(0.2f, 0f);
                    _allGoalsCompleteCollectHolder.SetActive(false);
                }
            }
            else
            {
                _allGoalsCompleteCollectHolder.SetActive(false);
            }
        }

        /// <summary>
        /// Expands the reward string into items. Currency types spawn collectibles starting at the
        /// bonus icon's position; every other type goes to ItemManager.GiveItem. The icon is then
        /// faded to 0.2 opacity.
        /// </summary>
        private void CheckRewardToGivePlayer(string content)
        {
            var items = _itemManager.CreateGiftItemInstanceList(content);

            for (int i = 0; i < items.Count; i++)
            {
                ItemInfoInstance item = items[i];

                switch (item.ItemType)
                {
                    case ItemType.GenericCurrency:
                    case ItemType.HC:
                    case ItemType.SC:
                    case ItemType.FC:
                        _collectibleManager.CreateCollectible(item.Currency, item.Quantity, _allGoalsCompleteRewardIcon.transform.position, true);
                        break;
                    default:
                        _itemManager.GiveItem(item, true);
                        break;
                }
            }

            _allGoalsCompleteRewardIcon.DOFade(0.2f, 0f);
        }

        /// <summary>
        /// Runs through the tick registration made in Start. When the view is inactive in the
        /// hierarchy it does nothing.
        /// </summary>
        public void Tick()
        {
            if (gameObject.activeInHierarchy)
            {
                bool completedGoals = false;

                // Only the first card's active state decides whether the reset countdown is shown.
                if (_goalCards[0].gameObject.activeSelf)
                {
                    completedGoals = true;
                }

                if (completedGoals)
                {
                    _resetHolder.SetActive(true);

                    var localTime = _timeManager.GetLocalisedTime();
                    // The countdown is the gap between the time returned by Midnight(localTime, 1)
                    // and the current local time, formatted by GetFriendlyTimeString.
                    localTime = _timeManager.Midnight(localTime, 1);
                    var timeToReset = localTime - _timeManager.GetLocalisedTime();

                    var timeString = TimeManager.GetFriendlyTimeString(timeToReset, true);
                    _resetText.text = string.Format("{0}", timeString);
                }
                else
                {
                    _resetHolder.SetActive(false);
                }
            }
        }
    }
}
