/*
 * Shows one goal on a card: its description, a progress bar clamped to the target, the first
 * reward's icon and quantity, and a collect button once the target is reached. The goal comes from
 * the factory or SetCardGoal, and Start then finds the child widgets by name before filling them.
 * A goal set after Start only appears once UpdateFields is called again. Collecting runs through
 * GiveReward, which asks GoalManager for the updated goal, hands out the reward items and repaints
 * the card.
 */
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using CatCafe.UIControllers;
using CatCafe.UI.UIButton;
using DG.Tweening;
using Runaway.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Goal
{
    public class GoalCardBase : UIBehaviour
    {
        public class Factory : Factory<GoalCardBase>
        {
            /// <summary>
            /// Stores the goal on the new card before returning it, so the goal is already set when
            /// Start runs and GetFields can pass its type to the help button.
            /// </summary>
            public GoalCardBase Create(GoalInstance goalInstnace)
            {
                GoalCardBase card = base.Create();
                card._goalInstance = goalInstnace;
                return card;
            }
        }
 
        /// <summary>
        /// Null until the factory or SetCardGoal sets it; while null, UpdateFields hides the card
        /// and FillFields does nothing.
        /// </summary>
        protected GoalInstance _goalInstance;
        private Image _rewardIcon;
        private Text _description;
        private Text _rewardText;
        private GoalCollectButton _goalCollectButton;
        private GameObject _goalCollectButtonHolder;
        private GameObject _goalBarHolder;
        private Text _goalAmountText;
        private Image _goalAmountBar;
        private Image _goalAmountBarFull;
        private Image _goalAmountBarGlow;
        private GoalHelpButton _goalHelpButton;

        private CollectibleManager _collectableManager;
        private ResourceManager _resourceManager;
        private GoalManager _goalManager;
        private ItemManager _itemManager;

        public const string UpgradePrefix = "I_UP_";

        [Inject]
        public void Initialise(
            ResourceManager resourceManager,
            GoalManager goalManager,
            CollectibleManager collectableManager,
            ItemManager itemManager)
        {
            _resourceManager = resourceManager;
            _goalManager = goalManager;
            _collectableManager = collectableManager;
            _itemManager = itemManager;
        }

        /// <summary>
        /// GetFields must run before UpdateFields, because UpdateFields and FillFields use the
        /// widget references it fills in.
        /// </summary>
        protected virtual void Start()
        {
            GetFields();
            UpdateFields();
        }

        /// <summary>
        /// Sets a goal to be used when filling the card fields.
        /// </summary>
        /// <param name="goalInstance">The goal instance to use.</param>
        public void SetCardGoal(GoalInstance goalInstance)
        {
            _goalInstance = goalInstance;
        }

        /// <summary>
        /// Collects the required fields to populate a goal card.
        /// </summary>
        public void GetFields()
        {
            _rewardIcon = transform.SearchForNamedChild<Image>("RewardIcon");
            _rewardText = transform.SearchForNamedChild<Text>("RewardNumberText");
            _description = transform.SearchForNamedChild<Text>("DescriptionText");
            _goalCollectButtonHolder = transform.SearchForNamedChild("GoalCollectButtonHolder").gameObject;
            _goalCollectButton = transform.SearchForNamedChild<GoalCollectButton>("GoalCollectButtonHolder/CollectButton");
            _goalBarHolder = transform.SearchForNamedChild("GoalBarHolder").gameObject;
            _goalAmountText = transform.SearchForNamedChild<Text>("GoalBarHolder/AmountCompletedText");
            _goalAmountBar = transform.SearchForNamedChild<Image>("GoalBarHolder/BarFill");
            _goalAmountBarFull = transform.SearchForNamedChild<Image>("GoalBarHolder/BarFull");
            _goalAmountBarGlow = transform.SearchForNamedChild<Image>("GoalBarHolder/BarGlow");
            _goalHelpButton = transform.SearchForNamedChild<GoalHelpButton>("HelpIcon");
            // The help button only gets a goal type if a goal is already set at this point; a
            // later SetCardGoal does not update it.
            if (_goalInstance != null) { _goalHelpButton.SetGoalType(_goalInstance.Type); }
        }

        /// <summary>
        /// Populates a goal card with data about the currently set goal instance.
        /// </summary>
        public void UpdateFields()
        {
            if (_goalInstance == null)
            {
                gameObject.SetActive(false);
                return;
            }
            // A solo goal's card is hidden, but the rest of the method still runs and fills its
            // widgets.
            if (_goalInstance.SoloGoal)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
            _goalCollectButton.SetGoalCard(this);
            FillFields();

            // Target reached: once the reward has been given, the collect button and glow are
            // hidden and the icon is dimmed to 0.2 alpha at once (duration 0); before that, the
            // collect button shows. Target not reached: the bar shows and the collect button is
            // hidden.
            if (_goalInstance.currentAmount >= _goalInstance.Amount)
            {
                if (_goalInstance.RewardGiven)
                {
                    _goalCollectButtonHolder.SetActive(false);
                    _goalAmountBarGlow.gameObject.SetActive(false);
                    _rewardIcon.DOFade(0.2f, 0);
                }
                else
                {
                    _goalCollectButtonHolder.SetActive(true);
                }
            }
            else
            {
                _goalBarHolder.SetActive(true);
                _goalCollectButtonHolder.SetActive(false);
            }
        }

        /// <summary>
        /// Give this goal's reward.
        /// </summary>
        public void GiveReward()
        {
            // The goal held before the call is kept so its RewardGiven flag can be read after
            // GoalManager.GiveReward returns. Items are handed out only when that flag is true,
            // and they come from the RewardType of the goal GoalManager returned.
            GoalInstance oldGoal = _goalInstance;
            _goalInstance = _goalManager.GiveReward(_goalInstance);
            if (oldGoal.RewardGiven == true)
            {
                CheckRewardToGivePlayer(_goalInstance.RewardType);
            }
            UpdateFields();
        }

        /// <summary>
        /// Gives a reward to the player.
        /// </summary>
        /// <param name="content">A string describing the reward, like "C_1_H_50".</param>
        private void CheckRewardToGivePlayer(string content)
        {
            // ItemManager turns the reward string into item instances. Currency kinds spawn a
            // collectible at the reward icon's position; every other kind is given directly
            // through ItemManager.
            List<ItemInfoInstance> rewards = _itemManager.CreateGiftItemInstanceList(content);

            foreach (ItemInfoInstance reward in rewards)
            {
                switch (reward.ItemType)
                {
                    case ItemType.GenericCurrency:
                    case ItemType.HC:
                    case ItemType.SC:
                    case ItemType.FC:
                        _collectableManager.CreateCollectible(reward.Currency, reward.Quantity, _rewardIcon.transform.position, true);
                        break;
                    default:
                        _itemManager.GiveItem(reward, true);
                        break;
                }
            }

            // Dims the icon to 0.2 alpha instantly, the same look UpdateFields gives an already
            // collected reward.
            _rewardIcon.DOFade(0.2f, 0);
        }

        /// <summary>
        /// Sets the visible image, text and indication fields on the card.
        /// </summary>
        private void FillFields()
        {
            if (_goalInstance != null)
            {
                _description.text = _goalInstance.Description;
                // Progress is clamped to the target in the text, e.g. currentAmount 7 and Amount 5
                // show "5/5".
                _goalAmountText.text = Mathf.Min(_goalInstance.currentAmount, _goalInstance.Amount).ToString() + "/" + _goalInstance.Amount;
                _goalAmountBar.fillAmount = Mathf.Min(_goalInstance.currentAmount, _goalInstance.Amount) / _goalInstance.Amount;
                // The full bar and glow appear when the ratio reaches 1; UpdateFields hides the
                // glow again afterwards once the reward has been given.
                if (_goalInstance.currentAmount / _goalInstance.Amount >= 1f)
                {
                    _goalAmountBarFull.gameObject.SetActive(true);
                    _goalAmountBarGlow.gameObject.SetActive(true);
                }
                else
                {
                    _goalAmountBarFull.gameObject.SetActive(false);
                    _goalAmountBarGlow.gameObject.SetActive(false);
                }

                // Only the first reward in the list sets the shown quantity and icon, so the list
                // needs at least one entry or the index throws. A quantity of 1 shows empty text,
                // while 50 shows "50".
                List<ItemInfoInstance> rewards = _itemManager.CreateGiftItemInstanceList(_goalInstance.RewardType);
                int rewardQuantity = rewards[0].Quantity;
                _rewardText.text = rewardQuantity == 1 ? string.Empty : rewardQuantity.ToString();
                // The icon goes back to full alpha only while the reward is uncollected, so a
                // collected reward keeps its dimmed look.
                if (_goalInstance.RewardGiven == false)
                {
                    _rewardIcon.DOFade(1, 0);
                }
                _resourceManager.GetSpriteForGiftItemInstanceIntoImage(rewards[0], _rewardIcon);
            }
        }
    }
}
