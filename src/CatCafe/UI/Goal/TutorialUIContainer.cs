/*
 * Drives the tutorial goal card, which shows the current goal's description, its progress bar and
 * its reward, and reacts to progress reported through PlayFeedback. A partial update animates the
 * bar. A completion records the goal as an unclaimed reward in WorldManager, waits until all menus
 * are closed, fills the bar, grants the reward, and then PopOutThenIn slides the card off and back
 * on with whatever goal is set at that moment. Unclaimed rewards are granted again in Start. A 15
 * second timer, shared through _guidanceRoutine, pulses a hint on the help button if the goal's
 * progress has not increased.
 */
using System.Collections;
using System.Collections.Generic;
using CatCafe.UIControllers;
using CatCafe.Instances;
using CatCafe.Localization;
using DG.Tweening;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using CatCafe.Managers;
using CatCafe.Enums;

namespace CatCafe.UI.Goal
{
	public class TutorialUIContainer : UIBehaviour
	{
		private Transform _cardHolder;
		private Text _description;
		private LocalizedText _localizedDescription;
		private Transform _barHolder;
		private Image _fillBar;
		private Image _fullBar;
		private Text _barText;
		private Text _rewardText;
		private Image _rewardIcon;
		private GoalHelpButton _goalHelpButton;
		private CollectibleManager _collectableManager;
		private AudioManager _audioManager;
		private GoalManager _goalManager;
		private GoalInstance _goalInstance;
		private TutorialUIController _tutorialController;
		private ResourceManager _resourceManager;
		private MenuManager _menuManager;
		ToDoButton _toDoButton;
		private ItemManager _itemManager;
		private WorldManager _worldManager;
		public const string UpgradePrefix = "I_UP_";

		public float AnimationSpeed = 5f;

		List<GoalInstance> GoalsToUpdate = new List<GoalInstance> ();

		private float _onScreenPosition = 115;
		private float _offScreenPosition = -250;

		private Coroutine _guidanceRoutine;
		private SoftGuidanceHint _tutorialCircleHint;
		private const float SHOW_GUIDANCE_COOLDOWN = 15f;

		private float _tutorialScale = 1f;

		#region Initialisation
		[Inject]
		public void Initialise(CollectibleManager collectibleManager, AudioManager audioManager, GoalManager goalManager, TutorialUIController tutorialController, ResourceManager resourceManager, MenuManager menuManager, ToDoButton toDoButton, ItemManager itemManager, WorldManager worldManager)
		{
			_collectableManager = collectibleManager;
			_audioManager = audioManager;
			_goalManager = goalManager;
			_tutorialController = tutorialController;
			_resourceManager = resourceManager;
			_menuManager = menuManager;
			_toDoButton = toDoButton;
			_itemManager = itemManager;
			_worldManager = worldManager;
		}

		void Awake()
		{
			// To work out how to scale the tutorial in 'closed form'
			// Keeps it at 0->1 scale for full or narrower screen ratios, only scales smaller for screens wider than 16:9
			var nonFlexWidth = 720f;
			// Width is divided by 720 and capped at 1. For example, a parent 900 wide gives 1.25,
			// which is capped to 1, while a parent 576 wide gives 0.8.
			_tutorialScale = ((transform.parent as RectTransform).rect.width / nonFlexWidth );
			if (_tutorialScale > 1)
			{
				_tutorialScale = 1;
			}
		}

		void Start()
		{
			// References must be found first, because FillAllSlots and TriggerReward use the bar,
			// the texts and the reward icon.
			FindAllReferences();
			FillAllSlots();

			_tutorialController.OnTutorialHelpClosed += HandleTutorialHelpClosed;
			_tutorialController.OnTutorialHelpOpened += HandleTutorialHelpOpened;

			// If any rewards aren't claimed (e.g. user leaves/closes while animation is happening), claim them during initialisation
			foreach (GoalInstance goalInstance in _worldManager.GetUnclaimedRewards())
			{
				TriggerReward(goalInstance);
			}
		}

		public void FindAllReferences()
		{
			_cardHolder = gameObject.transform.SearchForNamedChild("Card");
			_description = _cardHolder.SearchForNamedChild<Text>("Description");
			_localizedDescription = _description.GetComponent<LocalizedText>();
			_barHolder = _cardHolder.SearchForNamedChild("BarHolder");
			_fillBar = _barHolder.SearchForNamedChild<Image>("Fill");
			_fullBar = _barHolder.SearchForNamedChild<Image>("Full");
			_barText = _barHolder.SearchForNamedChild<Text>("BarText");
			_rewardText = _cardHolder.SearchForNamedChild<Text>("RewardHolder/RewardNumber");
			_rewardIcon = _cardHolder.SearchForNamedChild<Image>("RewardHolder/RewardIcon");
			_goalHelpButton = _cardHolder.SearchForNamedChild<GoalHelpButton>("HelpIcon");
			// The help button takes its goal type from _goalInstance when one has been set through
			// SetGoalInstance.
			if (_goalInstance != null)
				_goalHelpButton.SetGoalType(_goalInstance.Type);
			_tutorialCircleHint = _goalHelpButton.transform.SearchForNamedChild<SoftGuidanceHint>("TutorialHint");
		}
		#endregion

		public bool CheckOnGoalInstance()
		{
			if (_goalInstance == null)
				return false;

			return true;
		}

		public void FillAllSlots()
		{
			if (_goalInstance == null)
			{
				// With no goal set, the whole tutorial controller is hidden instead of this card.
				_tutorialController.HideMenu();
				return;
			}

			// Unity cannot start a coroutine on an inactive GameObject, so this guard appears
			// before each StartCoroutine in this class.
			if (gameObject.activeInHierarchy)
				StartCoroutine(PopOutThenIn());
		}

		private IEnumerator WaitToShowGuidance()
		{
			// Progress is captured now so it can be compared after the cooldown. For example, if
			// it is 3 now and still 3 after 15 seconds, the hint pulses.
			var currentGoalProgress = _goalInstance.currentAmount;

			yield return new WaitForSeconds(SHOW_GUIDANCE_COOLDOWN);

			if (_goalInstance != null && _goalInstance.currentAmount <= currentGoalProgress)
			{
				// Player hasn't progressed towards the goal - show the guidance circle
				SetTutorialGuidanceActive(true);
			}
		}

		IEnumerator PopOutThenIn()
		{
			if (_guidanceRoutine != null || _goalInstance == null)
			{
				StopCoroutine(_guidanceRoutine);
			}

			if (!gameObject.activeInHierarchy)
			{
				yield return null;
			}

			// The card slides off over 0.75 seconds, and the 1.5 second wait keeps the contents
			// from changing while it is still visible.
			AnimateMovement (new Vector2 (0, _offScreenPosition), 0.75f);
			yield return new WaitForSeconds(1.5f);

			if (_goalInstance != null)
			{
				_localizedDescription.SetKeyAndUpdate(_goalInstance.Description);

				float fillAmount = _goalInstance.currentAmount/ _goalInstance.Amount;
                _fillBar.fillAmount = fillAmount;
                _barText.text = _goalInstance.currentAmount + "/" + _goalInstance.Amount;

                if (fillAmount >= 1)
                {
                    _fullBar.fillAmount = 1;
                }
                else
                {
                    _fullBar.fillAmount = 0;
                }

				TriggerWaitToShowGuidance();

				List<ItemInfoInstance> rewardInstance = _itemManager.CreateGiftItemInstanceList(_goalInstance.RewardType);
				// Only the first gift in the list sets the shown quantity and icon. A quantity of
				// 1 shows no number.
				var quantity = rewardInstance[0].Quantity;
				_rewardText.text = quantity == 1 ? string.Empty : quantity.ToString();
                _goalHelpButton.SetGoalType(_goalInstance.Type);

				// A duration of 0 makes the fade instant, restoring full alpha after TriggerReward
				// dimmed the icon to 0.2.
				_rewardIcon.DOFade(1, 0);
				_resourceManager.GetSpriteForGiftItemInstanceIntoImage(rewardInstance[0], _rewardIcon);
				_goalHelpButton.SetGoalType(_goalInstance.Type);

				// If a menu is open, the card stays off screen until WaitForWindowsClose slides it
				// back on.
				if (_menuManager.allMenusClosed)
				{
                    transform.localScale = Vector3.one * _tutorialScale;
                    AnimateMovement(new Vector2(0, _onScreenPosition), 0.75f);
                }

				_goalManager.GiveReward(_goalInstance);
			}
		}

		public void TriggerReward(GoalInstance goal)
		{
			// Removing the goal before granting it keeps the next Start from granting the same
			// reward again.
			_worldManager.RemoveUnclaimedReward(goal);
			CheckRewardToGivePlayer(goal.RewardType);
			_rewardIcon.DOFade(.2f, 0);
		}

		public void HideWhileMenuUp(bool show)
		{
			if (gameObject.activeInHierarchy)
			{
				// Passing true slides the card on, and passing false slides it off.
				if (show)
					StartCoroutine(AnimateShow());
				else
					StartCoroutine(AnimateHide());
			}
		}

		void CheckRewardToGivePlayer(string content)
		{
            var giftInstanceList = _itemManager.CreateGiftItemInstanceList(content);
			foreach (var giftInstance in giftInstanceList)
			{
				switch (giftInstance.ItemType)
				{
					// Currency gifts spawn a collectible at the reward icon's screen position.
					case ItemType.GenericCurrency:
					case ItemType.HC:
					case ItemType.SC:
					case ItemType.FC:
						_collectableManager.CreateCollectible(giftInstance.Currency, giftInstance.Quantity, _rewardIcon.transform.position, true);
						break;
					case ItemType.Furniture:
                        // The furniture sprite is delivered through a callback, so the collectible
                        // is created inside it. GiveItem runs straight away without waiting for
                        // that callback.
                        _resourceManager.GetSpriteFromCustomisationID(giftInstance.ItemID, (sprite) => {
                            var collectible = _collectableManager.CreateRewardCollectible(giftInstance.ItemID, sprite, _rewardIcon.transform.position, giftInstance.Quantity, true);
                            collectible.UpdateContents(sprite);
                            collectible.IconLock = true;
                        });
                        _itemManager.GiveItem(giftInstance, true);
						break;
				}
			}
			_rewardIcon.DOFade(.2f, 0);
		}

		public override void ShowMenu()
		{
			base.ShowMenu();
			FindAllReferences();
			// This also stops any guidance timer or pending completion sequence that is running on
			// this component.
			StopAllCoroutines ();
			if (gameObject.activeInHierarchy)
				StartCoroutine(AnimateIn());
		}

		public void SetGoalInstance(GoalInstance goalInstance)
		{
			_goalInstance = goalInstance;
		}

		public void PlayFeedback(GoalInstance goalInstance)
		{
			// RewardDoubleCheck ensures each goal's completion is handled once. When this object
			// is inactive, the goal is only flagged and listed, and no completion sequence starts.
			if (goalInstance.currentAmount >= goalInstance.Amount && !goalInstance.RewardDoubleCheck)
			{
				goalInstance.RewardDoubleCheck = true;
				GoalsToUpdate.Add(goalInstance);
				if (gameObject.activeInHierarchy)
					StartCoroutine(RunComplete(goalInstance));
			}
			else if (goalInstance.currentAmount < goalInstance.Amount && gameObject.activeInHierarchy)
			{
				StartCoroutine(RunUpdated(goalInstance));
			}
		}

		IEnumerator RunUpdated(GoalInstance goalInstance)
		{
			// Currently unlocking or recently updated a goal - prevent the circle from showing
			SetTutorialGuidanceActive(false);
			TriggerWaitToShowGuidance();

			yield return WaitForWindowsClose();
			// The bar tweens to currentAmount / Amount over 0.5 seconds, and the text is set once
			// that time has passed, for example to "3/10".
			_fillBar.DOFillAmount(goalInstance.currentAmount / goalInstance.Amount, .5f);
			yield return new WaitForSeconds(0.5f);

			_barText.text = string.Format("{0}{1}{2}", goalInstance.currentAmount, "/", goalInstance.Amount);
		}

		IEnumerator WaitForWindowsClose ()
		{
			// Polls once per frame until no menu is open, then slides the card back on.
			while (!_menuManager.allMenusClosed)
			{
				yield return null;
			}

			HideWhileMenuUp(true);
		}

		public IEnumerator RunComplete(GoalInstance goalInstance)
		{
			// Add to unclaimed rewards
			_worldManager.AddUnclaimedReward(goalInstance);

			yield return WaitForWindowsClose();
			_fillBar.DOFillAmount(1, .5f);
			yield return new WaitForSeconds(0.5f);

			_barText.text = string.Format("{0}{1}{2}", goalInstance.currentAmount, "/", goalInstance.Amount);
			_fullBar.fillAmount = 1;

			TriggerReward(goalInstance);
			yield return new WaitForSeconds(1f);
			// After one second the card is refilled from the current _goalInstance, which is why
			// the next goal must already be set.
			FillAllSlots();
		}

		public IEnumerator AnimateIn()
		{
			if (_goalInstance != null)
			{
				_goalHelpButton.SetGoalType(_goalInstance.Type);
				yield return new WaitForSeconds(0.5f);
			}
			yield return 0;
		}

		public IEnumerator AnimateOut(TutorialUIController tutorialController)
		{
			_audioManager.PlaySFX (AudioEvent.SlideOutLong);

			AnimateMovement(new Vector2(0, _offScreenPosition), 0.5f);
			yield return new WaitForSeconds(0.5f);

			_toDoButton.SetButtonAlertStatus(true);
			_toDoButton.FirstTimeClicked = true;
			tutorialController.Hide();
		}

		public IEnumerator AnimateHide()
		{
			AnimateMovement(new Vector2(0, _offScreenPosition), 0.5f);
			yield return new WaitForSeconds(0.5f);
		}

		public IEnumerator AnimateShow()
		{
            // Scale is reapplied before sliding on, in case the card was hidden at another scale.
            transform.localScale = Vector3.one * _tutorialScale;
            AnimateMovement(new Vector2(0, _onScreenPosition), 0.5f);
			yield return new WaitForSeconds(0.5f);
		}

		public void HandleTutorialHelpOpened()
		{
			// The hint stays off, with no timer running, while the tutorial help is open. Closing
			// the help starts the 15 second wait again.
			if (_guidanceRoutine != null)
			{
				StopCoroutine(_guidanceRoutine);
			}

			SetTutorialGuidanceActive(false);
		}

		public void HandleTutorialHelpClosed()
		{
			TriggerWaitToShowGuidance();
		}

		private void TriggerWaitToShowGuidance()
		{
			// Stopping the previous timer keeps only one guidance countdown running at a time.
			if (_guidanceRoutine != null)
			{
				StopCoroutine(_guidanceRoutine);
			}

			if (gameObject.activeInHierarchy)
			{
				_guidanceRoutine = StartCoroutine(this.WaitToShowGuidance());
			}
		}

		public void SetTutorialGuidanceActive(bool active, float delay = 0f)
		{
			// A request to show the hint on an inactive object stops it instead.
			if (active && gameObject.activeInHierarchy)
			{
				_tutorialCircleHint.StartPulse(delay);
			}
			else
			{
				_tutorialCircleHint.Stop();
			}
		}
	}
}
