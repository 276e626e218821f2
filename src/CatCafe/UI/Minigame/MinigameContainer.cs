/*
 * Presents one minigame at a time in a scaling popup. A ShowMenu overload picks a factory from the
 * minigame type, places the new minigame under the mask, and starts it only once the open
 * animation finishes. While the popup is open, Update drives the progress circle and the
 * soft-guidance hint from the active minigame's progress. SuccessEffectAndGiveRewardAndHide plays
 * a timed celebration, spawns the currency collectible and then takes the same close path as
 * HideMenu, which destroys the minigame after the popup shrinks. For the compartment minigame,
 * ShowExtraUI, ShowVideoButton and VideoButtonClicked run a bonus panel where the first extra
 * reward can come from a rewarded video and later ones cost HC, reporting back through
 * OnVideoButtonPressed and OnCloseButtonPressed.
 */
namespace CatCafe.UI.Minigame
{
	using System.Linq;
	using CatCafe.AI;
	using CatCafe.Behaviours;
	using CatCafe.Enums;
	using CatCafe.Events;
	using CatCafe.Instances;
	using CatCafe.Localization;
	using CatCafe.Managers;
	using CatCafe.UI.Effects;
	using DG.Tweening;
	using Runaway.Extensions;
	using UnityEngine;
	using UnityEngine.UI;
	using Zenject;

	public class MinigameContainer : UIBehaviour
	{
        public delegate void CloseButtonPressed();
        public delegate void VideoButtonPressed();

        private MinigameBrushCat.Factory _minigameBrushCatFactory;
		private MinigameMakeCoffee.Factory _minigameMakeCoffeeFactory;
		private MinigameCleanPawPrints.Factory _minigamePawPrints;
		private MinigameCleanCoffee.Factory _minigameCleanCoffee;
		private MinigameCleanHairball.Factory _minigameCleanHairball;
		private MinigameOpenCompartments.Factory _minigameOpenCompartments;
		private MinigameMakeSalad.Factory _minigameMakeSaladFactory;
		private MinigameMakeSundae.Factory _minigameMakeSundaeFactory;
		private MinigameMakeSmoothie.Factory _minigameMakeSmoothieFactory;
        private MinigameMakeWaffles.Factory _minigameMakeWaffleFactory;
		private MinigameGiveCatTreat.Factory _minigameGiveCatTreatFactory;
		private GameObject _successLabel;
		private LocalizedText _localizedSuccess;
		private Managers.AudioManager _audioManager;
		private DataManager _dataManager;
		private CollectibleManager _collectibleManager;
		private InputBlockerManager _inputBlockerManager;
		private WorldManager _worldManager;
		private InventoryManager _inventoryManager;
		private MinigameManager _minigameManager;
		private ResourceManager _resourceManager;
		private ItemManager _itemManager;
		public  VideoPlayer _videoPlayer;
		private CurrencyFeedbackManager _feedbackManager;
		private LocalizationManager _localizationManager;
		private MinigameBase _activeMinigame;
		private MinigameType _minigameType;
		private GameObject _minigameMask;
		private ParticleSystem _successParticleEffect1;
        private ParticleSystem _successParticleEffect2;
        private Image _inputBlocker;
		private GameObject _softGuidanceLabel;
		private LocalizedText _localizedSoftGuidance;
        	private GameObject _titleTextLabel;

		private Image _floorImage;

        /// <summary>
        /// World-space offset from the main camera's position at which the success collectible is
        /// spawned.
        /// </summary>
        private Vector3 _collectibleOffset = new Vector3(0, -0.28f, 0);

        private Image _progressCircleFillBacking;
        private Image _progressCircleFill;
		private Image _progressCircleFillGlowEdges;
		private Image _progressCircleFillGlow;

		private Transform _videoMinigameExtraUI;
		private GameObject _watchVideoButton;
		private GameObject _closeMGButton;

		private Image[] _rewardIcons;
		private Image[] _rewardStars;
		private Text[] _rewardAmounts;
		private Text _videoButtonText;
		private Image _videoButtonIcon;

		/// <summary>
		/// Price in HC of the current bonus, stored by ShowVideoButton and reused when a video ends
		/// without reward and the button is shown again.
		/// </summary>
		private int _costOfVideoButton;

		private Text _extraRewardText;

		/// <summary>
		/// Seconds without progress after which Update shows the soft-guidance hint; compared with
		/// the active minigame's GetSecondsSinceLastProgress using a strict greater-than.
		/// </summary>
		private double _timeUntilShowSoftGuidence = 5.0;

		private int _currentExtraRewardButtonCost;

		private FloatyTextBehaviour.Factory _floatyTextFactory;
		private FloatyTextBehaviour _hurryConfirmFloatyText;

		/// <summary>
		/// Counts ShowVideoButton calls since ShowExtraUI reset it to 0; the count before each call
		/// decides whether the button offers a video (count 0, if one is ready) or an HC purchase
		/// (count 1 or 2).
		/// </summary>
		private int _compartmentsOpened;

		/// <summary>
		/// True while the bonus button would start a video; VideoButtonClicked branches on it, and
		/// ShowVideoButton clears it whenever it switches the button to an HC price.
		/// </summary>
		private bool _videoMode = true;
		
		/// <summary>
		/// Raised once a bonus reward has been earned, either by a rewarded video that reports
		/// ShouldGiveReward or by a successful HC purchase; the close event is raised from
		/// CloseButtonClicked.
		/// </summary>
		public VideoButtonPressed  OnVideoButtonPressed;
		public CloseButtonPressed  OnCloseButtonPressed;

		/// <summary>
		/// Zenject injection point that stores each factory and manager in its field.
		/// </summary>
		[Inject]
		public void Initialise(
			MinigameBrushCat.Factory minigameBrushCatFactory,
			MinigameMakeCoffee.Factory minigameMakeCoffee,
			MinigameCleanPawPrints.Factory minigamePawPrints,
			MinigameCleanCoffee.Factory minigameCleanCoffee,
			MinigameCleanHairball.Factory minigameCleanHairball,
			AudioManager audioManager,
			DataManager dataManager,
			CollectibleManager collectibleManager,
			InputBlockerManager inputBlockerManager,
			WorldManager worldManager,
			MinigameManager minigameManager,
			MinigameOpenCompartments.Factory minigameOpenCompartments,
			ResourceManager resourceManager,
			ItemManager itemManager,
			VideoPlayer videoPlayer,
			CurrencyFeedbackManager feedbackManager,
			InventoryManager inventoryManager,
			MinigameMakeSalad.Factory minigameMakeSaladFactory,
			MinigameMakeSundae.Factory minigameMakeSundaeFactory,
			MinigameMakeSmoothie.Factory minigameMakeSmoothieFactory,
			FloatyTextBehaviour.Factory floatyTextFactory,
			LocalizationManager localizationManager,
            MinigameMakeWaffles.Factory minigameMakeWafflesFactory,
			MinigameGiveCatTreat.Factory minigameGiveCatTreatFactory)
        {
            _minigameBrushCatFactory = minigameBrushCatFactory;
            _minigameMakeCoffeeFactory = minigameMakeCoffee;
			_minigamePawPrints = minigamePawPrints;
			_minigameCleanCoffee = minigameCleanCoffee;
			_minigameCleanHairball = minigameCleanHairball;
			_minigameOpenCompartments = minigameOpenCompartments;
			_minigameMakeSaladFactory = minigameMakeSaladFactory;
			_minigameMakeSundaeFactory = minigameMakeSundaeFactory;
			_minigameMakeSmoothieFactory = minigameMakeSmoothieFactory;
			_audioManager = audioManager;
			_dataManager = dataManager;
			_worldManager = worldManager;
			_collectibleManager = collectibleManager;
			_inputBlockerManager = inputBlockerManager;
			_minigameManager = minigameManager;
			_resourceManager = resourceManager;
			_itemManager = itemManager;
			_videoPlayer = videoPlayer;
			_feedbackManager = feedbackManager;
			_inventoryManager = inventoryManager;
			_floatyTextFactory = floatyTextFactory;
            _localizationManager = localizationManager;
            _minigameMakeWaffleFactory = minigameMakeWafflesFactory;
			_minigameGiveCatTreatFactory = minigameGiveCatTreatFactory;

            // so we can call this throughout scene
            OnVideoButtonPressed += OnVideoButtonPressedEmpty;
            OnCloseButtonPressed += OnCloseButtonPressedEmpty;

        }

		/// <summary>
		/// Resolves every UI element by child name once, so renaming a child in the prefab breaks
		/// the matching lookup here. The soft-guidance label, the title text and the extra-reward
		/// panel start hidden or empty.
		/// </summary>
		void Awake()
		{
			_minigameMask = base.transform.SearchForNamedChild("Mask").gameObject;
			_successLabel = base.transform.SearchForNamedChild("SuccessText").gameObject;
			_localizedSuccess = _successLabel.GetComponent<LocalizedText>();
            _successParticleEffect1 = base.transform.SearchForNamedChild("ParticleEffect1").gameObject.GetComponent<ParticleSystem>();
            _successParticleEffect2 = base.transform.SearchForNamedChild("ParticleEffect2").gameObject.GetComponent<ParticleSystem>();
            _softGuidanceLabel = base.transform.SearchForNamedChild("SoftGuidanceText").gameObject;
			_localizedSoftGuidance = _softGuidanceLabel.GetComponent<LocalizedText>();

			_softGuidanceLabel.SetActive(false);

			_titleTextLabel = base.transform.SearchForNamedChild("TitleText").gameObject;
			_floorImage = base.transform.SearchForNamedChild<Image>("Mask/Image");

			_progressCircleFillBacking = base.transform.SearchForNamedChild<Image>("ProgressCircleFillBacking");
			_progressCircleFill = base.transform.SearchForNamedChild<Image>("ProgressCircleFill");
			_progressCircleFillGlowEdges = base.transform.SearchForNamedChild<Image>("ProgressCircleFillGlowEdges");
			_progressCircleFillGlow = base.transform.SearchForNamedChild<Image>("ProgressCircleFillGlow");

			_inputBlocker = base.transform.SearchForNamedChild<Image>("InputBlocker");

			_videoMinigameExtraUI = base.transform.SearchForNamedChild("VideoMinigameExtraUI");
			_watchVideoButton = _videoMinigameExtraUI.SearchForNamedChild("VideoButtonHolder").gameObject;
			_extraRewardText = _videoMinigameExtraUI.SearchForNamedChild<Text>("VideoButtonHolder/VideoButtonText");
			_videoButtonIcon = _videoMinigameExtraUI.SearchForNamedChild<Image>("VideoButtonHolder/VideoAndPlayImage/Image");
			_videoButtonText = _videoMinigameExtraUI.SearchForNamedChild<Text>("VideoButtonHolder/VideoAndPlayImage/Text");
            _closeMGButton = _videoMinigameExtraUI.SearchForNamedChild("ContinueButtonHolder").gameObject;
			Transform rewardContainer = _videoMinigameExtraUI.SearchForNamedChild("Rewards");
			// The three reward arrays share one length, the child count of Rewards, and index i in
			// each of them refers to the same reward slot.
			_rewardIcons = new Image[_videoMinigameExtraUI.SearchForNamedChild("Rewards").childCount];
			_rewardStars = new Image[_videoMinigameExtraUI.SearchForNamedChild("Rewards").childCount];
			_rewardAmounts = new Text[_videoMinigameExtraUI.SearchForNamedChild("Rewards").childCount];

			for (int i = 0; i < _rewardIcons.Length; i++)
			{
				// this finds the child for the current index by searching for the object name and naming convention... ie "Reward0, 1, 2"... etc, and then looking for "Icon" object
				// child indices currently match list indices
				_rewardIcons[i] = rewardContainer.SearchForNamedChild<Image>("Reward" + i + "/Icon");
				_rewardStars[i] = rewardContainer.SearchForNamedChild<Image>("Reward" + i + "/BG");
				_rewardAmounts[i] = rewardContainer.SearchForNamedChild<Text>("Reward" + i + "/RewardAmount");
			}

			var titleText = _titleTextLabel.GetComponentInChildren<Text>();
			titleText.text = string.Empty;

            _videoMinigameExtraUI.gameObject.SetActive(false);
		}

		/// <summary>
		/// Handles the end of a rewarded video. It unsubscribes itself first, so one subscription
		/// yields one callback. With a reward it raises OnVideoButtonPressed; otherwise it re-shows
		/// the bonus button at the stored cost, and because _compartmentsOpened was already
		/// incremented the button now offers an HC price. Example: ShowExtraUI, then
		/// ShowVideoButton(c) at count 0 with a video ready, a click, and the video ends without
		/// reward, so ShowVideoButton(c) runs at count 1 and shows c with the HC icon.
		/// </summary>
		void _videoPlayer_OnFinish(object sender, VideoEventArgs e)
		{
			_videoPlayer.OnFinish -= _videoPlayer_OnFinish;

			if (e.ShouldGiveReward == true)
			{
				OnVideoButtonPressed();
			}
			else
			{
				ShowVideoButton(_costOfVideoButton);
                ShowCloseButton();
            }
		}

        void OnVideoButtonPressedEmpty()
        {
        }

        void OnCloseButtonPressedEmpty()
        {
        }

        /// <summary>
        /// Reads the active minigame every frame, so it expects one to be built while this
        /// component is enabled. Soft guidance shows throughout while no minigame has been
        /// completed yet; after that it appears only once no progress has been made for longer than
        /// _timeUntilShowSoftGuidence and progress is still below 1.
        /// </summary>
        void Update()
		{
			bool hasBeenThreeSecondsSinceUserMadeProgress = _activeMinigame.GetSecondsSinceLastProgress() > _timeUntilShowSoftGuidence && _activeMinigame.CurrentProgress < 1.0f;
			bool showSoftGuidance = false;

			// the first "session" always shows soft guidance
			if (_worldManager.GetNumMinigamesCompleted() == 0)
			{
				showSoftGuidance = true;
			}
			else if (hasBeenThreeSecondsSinceUserMadeProgress)
			{
				showSoftGuidance = true;
			}

			// The label is toggled only when the wanted state differs from the current one, so the
			// localisation key is set once per appearance rather than every frame.
			if (!_softGuidanceLabel.activeSelf && showSoftGuidance)
			{
				_localizedSoftGuidance.SetKeyAndUpdate(_activeMinigame.SoftGuidenceText);
				_softGuidanceLabel.SetActive(true);
			}

			if (_softGuidanceLabel.activeSelf && !showSoftGuidance)
			{
				_softGuidanceLabel.SetActive(false);
			}

			// The fill and its backing split the circle between them: at progress 0.3 the fill is
			// 0.3 and the backing 0.7.
			_progressCircleFill.fillAmount = _activeMinigame.CurrentProgress;
			_progressCircleFillBacking.fillAmount = 1.0f - _activeMinigame.CurrentProgress;
		}	
		
		/// <summary>
		/// Resets the bonus panel for a new compartment session. It asks for a video in advance if
		/// none is ready and restores the arrow icon and watch text of video mode. Every reward
		/// icon becomes fully opaque again, undoing DimCollectedReward. Both buttons stay hidden
		/// until ShowVideoButton or ShowCloseButton reveals them, and the compartment count goes
		/// back to 0.
		/// </summary>
		public void ShowExtraUI()
		{
			if(!_videoPlayer.IsVideoAvailable)
			{
				_videoPlayer.RequestVideo();
			}
			_videoMinigameExtraUI.gameObject.SetActive(true);
			_videoMode = true; // all extra bonuses start as video, unless video becomes unavailable
			_costOfVideoButton = 0;
			foreach (Image rewardIcon in _rewardIcons)
			{
				rewardIcon.DOFade(1.0f, 0.0f);
			}

			_videoButtonIcon.sprite = Resources.Load<Sprite>("Sprites/HUD/MiscHUD/SoftGuidanceArrow");
			_videoButtonIcon.color = ColourReference.GetColour(ColourEnum.BrownColourText);
			// The arrow sprite is rotated 90 degrees here; the HC branches of ShowVideoButton set
			// the rotation back to 0 when they swap in the currency sprite.
			_videoButtonIcon.transform.localEulerAngles = new Vector3(0, 0, 90);
			_videoButtonText.text = _localizationManager.GetString("AD_WATCH");

			_closeMGButton.SetActive(false);
			_watchVideoButton.SetActive(false);
			_extraRewardText.text = _localizationManager.GetString("PLUS_ONE_REWARD");

			_compartmentsOpened = 0;
		}

		public void HideVideoMGExtraUI()
		{
			_videoMinigameExtraUI.gameObject.SetActive(false);
		}

        public void ShowCloseButton()
        {
            _closeMGButton.SetActive(true);
        }

        /// <summary>
        /// Reveals the bonus button and chooses its mode from how many times it has been called
        /// since ShowExtraUI, then increments that count. Cost is compared with the HC balance only
        /// to colour the price red when it is higher; affordability is checked again on click.
        /// </summary>
        public void ShowVideoButton(int cost)
		{
			_watchVideoButton.SetActive(true);
			_costOfVideoButton = cost;

			// First call: keep video mode if a video is ready, otherwise fall back to charging
			// cost in HC.
			if (_compartmentsOpened == 0)
			{
				if(!_videoPlayer.IsVideoAvailable)
				{
					_videoMode = false;
					_videoButtonText.text = cost.ToString();
					if(cost > _inventoryManager.GetCurrency(Currency.HC))
					{
						_videoButtonText.color = ColourReference.GetColour(ColourEnum.UnaffordableRed);
					}
					_resourceManager.GetCurrencySpriteIntoImage(Currency.HC, _videoButtonIcon);
					_videoButtonIcon.color = Color.white;
					_videoButtonIcon.transform.localEulerAngles = new Vector3(0, 0, 0);
				}
				else
				{
					// Removing before adding leaves only one OnFinish subscription from this
					// container if this branch runs more than once.
					_videoPlayer.OnFinish -= _videoPlayer_OnFinish;
					_videoPlayer.OnFinish += _videoPlayer_OnFinish;
				}
			}
			else if (_compartmentsOpened == 1)
			{
				_videoMode = false;
				_videoButtonText.text = cost.ToString();
					if(cost > _inventoryManager.GetCurrency(Currency.HC))
					{
						_videoButtonText.color = ColourReference.GetColour(ColourEnum.UnaffordableRed);
					}
					_resourceManager.GetCurrencySpriteIntoImage(Currency.HC, _videoButtonIcon);
					_videoButtonIcon.color = Color.white;
				_videoButtonIcon.transform.localEulerAngles = new Vector3(0, 0, 0);
			}
			else if (_compartmentsOpened == 2)
			{
				_videoMode = false;
				_videoButtonText.text = cost.ToString();
				if (cost > _inventoryManager.GetCurrency(Currency.HC))
				{
					_videoButtonText.color = ColourReference.GetColour(ColourEnum.UnaffordableRed);
				}
				_resourceManager.GetCurrencySpriteIntoImage(Currency.HC, _videoButtonIcon);
				_videoButtonIcon.color = Color.white;
				_videoButtonIcon.transform.localEulerAngles = new Vector3(0, 0, 0);
			}
			
			_compartmentsOpened += 1;
		}

		/// <summary>
		/// In video mode it hides both buttons and starts the video, leaving the outcome to
		/// _videoPlayer_OnFinish. Otherwise it charges _costOfVideoButton HC when the balance
		/// covers it; a balance equal to the cost is enough, so 5 against a cost of 5 leaves 0. It
		/// then reports the transaction to the feedback manager and raises OnVideoButtonPressed.
		/// When the balance is too low, a NEED_HC floaty text appears 0.5 units above the button
		/// for 2.5 seconds.
		/// </summary>
		public void VideoButtonClicked()
		{
			if(_videoMode)
			{
				// show video, enable buttons again
				_watchVideoButton.SetActive(false);
                _closeMGButton.SetActive(false);
				_videoMode = false;
                _videoPlayer.ShowVideo();
			}
			else
			{
				if (_inventoryManager.GetCurrency(Currency.HC) >= _costOfVideoButton)
				{
					TransactionReceiptInstance updatedCurrencyTransaction = _inventoryManager.ModifyCurrency(Currency.HC, -_costOfVideoButton, true);
					_feedbackManager.OnCurrencyFeedback(updatedCurrencyTransaction);
					_watchVideoButton.SetActive(false);
					_closeMGButton.SetActive(false);
					OnVideoButtonPressed();
				}
				else
				{
					float timeToDisplay = 2.5f;
					_hurryConfirmFloatyText = _floatyTextFactory.Create("NEED_HC", _watchVideoButton.transform.position + new Vector3(0, 0.5f), timeToDisplay, null, true);
				}
				
			}
		}

        public void CloseButtonClicked()
		{
			// Drops the video subscription so a video that finishes after the panel is closed
			// cannot re-show the buttons.
			_videoPlayer.OnFinish -= _videoPlayer_OnFinish;
			OnCloseButtonPressed();
		}

		public void DimCollectedReward(int index)
		{
			// Indexes past the last reward slot are ignored. A dimmed icon fades to 30 percent
			// opacity over half a second and stays that way until ShowExtraUI restores it.
			if (index < _rewardIcons.Length)
			{
				_rewardIcons[index].DOFade(0.3f, 0.5f);
			}
		}

		/// <summary>
		/// Fills reward slots from compartment data, placing each one by its UIIndex rather than
		/// its position in the array, so slots that no compartment names keep their old content.
		/// </summary>
		public void SetupExtraUIRewards(MGCompartment[] mgCompartment)
		{
			for (int i = 0; i < mgCompartment.Length; i++)
			{
				var infoInstance = mgCompartment[i].RewardInstance;
				Image rewardImage = _rewardIcons[mgCompartment[i].UIIndex];

				// The sprite arrives through a callback; because rewardImage is a local declared
				// inside the loop, each callback writes to its own slot even if it runs after the
				// loop has ended.
				_resourceManager.GetSpriteForInfoItemInstanceAsync(infoInstance, (sprite) => {
					rewardImage.sprite = sprite;
				});

				_rewardAmounts[mgCompartment[i].UIIndex].text = infoInstance.Quantity.ToString();

				// Special rewards get the highlight colour on their background star, and all
				// others get the plain text colour.
				if (mgCompartment[i].Special == true)
				{
					_rewardStars[mgCompartment[i].UIIndex].color = ColourReference.GetColour(ColourEnum.ChestItemHighlight);
				}
				else
				{ 
					_rewardStars[mgCompartment[i].UIIndex].color = ColourReference.GetColour(ColourEnum.SecondLightColourText);
				}
			}
		}

		/// <summary>
		/// The extra-reward panel is left as it is only for the compartment minigame; every other
		/// customer minigame hides it first.
		/// </summary>
		public void ShowMenu(CustomerInstance customerInstance, MinigameType type)
		{
			base.ShowMenu();

			if (type != MinigameType.OpenCompartments)
			{
				_videoMinigameExtraUI.gameObject.SetActive(false);
			}
			
			InstantiateMinigame(customerInstance, type);
			DoShowMenuEffect();
		}

		public void ShowMenu(CatInstance catInstance, MinigameType type)
		{
			base.ShowMenu();
			InstantiateMinigame(catInstance, type);
			DoShowMenuEffect();
		}

		public void ShowMenu(MinigameInitiatorInstance minigameInitiatorInstance)
		{
			base.ShowMenu();
			InstantiateMinigame(minigameInitiatorInstance);
			DoShowMenuEffect();
		}

		/// <summary>
		/// Hands this container to the compartment minigame so it can drive the bonus panel; it
		/// only applies while the active minigame is a MinigameOpenCompartments.
		/// </summary>
		public void GiveMinigameAccessToContainer()
		{
			(_activeMinigame as MinigameOpenCompartments).MGContainer = this;
		}

		/// <summary>
		/// Closing is animated: base.HideMenu runs only when the shrink tween in DoHideMenuEffect
		/// completes, followed by destruction of the minigame.
		/// </summary>
		public override void HideMenu()
		{
			DoHideMenuEffect();
		}

		/// <summary>
		/// Blocks input and clears leftovers from a previous success: the glow images go off, the
		/// success label is hidden and the title turns transparent. It loads the current world
		/// floor sprite behind the minigame and scales the popup from 0.1 to 1 over 0.5 seconds.
		/// Only when that scale finishes does the minigame begin, the title fade in over 0.1
		/// seconds and the input blocker turn off, so the player cannot interact during the
		/// animation.
		/// </summary>
		private void DoShowMenuEffect()
		{
			_inputBlocker.gameObject.SetActive(true);
			_progressCircleFillGlowEdges.gameObject.SetActive(false);
			_progressCircleFillGlow.gameObject.SetActive(false);

			var titleText = _titleTextLabel.GetComponentInChildren<Text>(true);
			string floorFurnitureCustomID = _worldManager.GetCustomisationID(FurnitureType.WorldFloor);
			_resourceManager.GetFurnitureSpriteIntoImage(floorFurnitureCustomID, _floorImage);
			titleText.DOFade(0.0f, 0.0f);
			_successLabel.SetActive(false);

			gameObject.transform.localScale = new Vector3(0.1f, 0.1f);

			_audioManager.PlaySFX(AudioEvent.SwooshIn);

			Sequence showSequence = DOTween.Sequence();
			showSequence.Append(gameObject.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack));
			showSequence.OnComplete(() => 
			{
				_activeMinigame.BeginMinigame();
				titleText.text = _activeMinigame.TitleText;
				titleText.DOFade(1.0f, 0.1f);
				_inputBlocker.gameObject.SetActive(false);
			});
			showSequence.SetEase(Ease.InOutSine);
		}

		/// <summary>
		/// Hides the hint at once, then shrinks the popup to zero over 0.5 seconds; the base hide
		/// and the minigame destruction wait for the tween to complete.
		/// </summary>
		private void DoHideMenuEffect()
		{
			_softGuidanceLabel.SetActive(false);

			_audioManager.PlaySFX(AudioEvent.SwooshOut);

			Sequence hideSequence = DOTween.Sequence();
			hideSequence.Append(gameObject.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack));

			hideSequence.OnComplete(() =>
			{
				base.HideMenu();
				DestroyMinigame();
			});
			hideSequence.SetEase(Ease.InOutSine);
		}

		/// <summary>
		/// Leaves destruction to the minigame manager, passing false; this container's popup is not
		/// animated here.
		/// </summary>
		public void KillMinigame()
		{
			_minigameManager.DestroyMinigame(false);
		}

		/// <summary>
		/// Closes without a reward, using the same shrink-and-destroy path as HideMenu, and also
		/// removes the HUDandWorld input blocking layer with a 0.2 argument.
		/// </summary>
		public void ExitMinigame()
		{
			DoHideMenuEffect();
			_inputBlockerManager.RemoveBlockingLayer(BlockerLayer.HUDandWorld, 0.2f);
		}

		/// <summary>
		/// Plays the success timeline, pays the minigame reward and then closes. The glow edges
		/// fade in and the title fades out from 0 to 0.5 s. The inner glow is up by 0.7 s, when the
		/// particles fire, and down again by 1.1 s. The success label scales from 5 to 1 and fades
		/// in until 1.6 s, when the collectible spawns. The label shrinks from 2.1 to 2.6 s and the
		/// sequence ends at 3.1 s. The glow-edge fade-out inserted at 1.5 s overlaps this and
		/// finishes at 3.0 s.
		/// </summary>
		public void SuccessEffectAndGiveRewardAndHide()
		{
			// this ensures the UI ends on 100 percent, even if they don't ever hit 100 progress
			_activeMinigame.CurrentProgress = 1.0f;

			var successText = _successLabel.GetComponentInChildren<Text>(true);
			var color = successText.color;
			color.a = 0;
			successText.color = color;
			// The label starts five times too large and fully transparent, with a random tilt
			// between -3 and 3 degrees, so each success looks slightly different as it scales in.
			_successLabel.transform.localScale = new Vector3(5f, 5f);
			_successLabel.transform.eulerAngles = new Vector3(0, 0, Random.Range(-3f, 3f));
			// Random.Range with int arguments excludes the upper bound, so this picks an index
			// from 0 to Count - 1.
			var rndSuccessText = _activeMinigame.MinigameSuccessText[Random.Range(0, _activeMinigame.MinigameSuccessText.Count())];
			_localizedSuccess.SetKeyAndUpdate(rndSuccessText);

			_progressCircleFillGlowEdges.gameObject.SetActive(true);
			_progressCircleFillGlow.gameObject.SetActive(true);

			_progressCircleFillGlowEdges.color = new Color(1, 1, 1, 0);
			_progressCircleFillGlow.color = new Color(1, 1, 1, 0);

			var titleText = _titleTextLabel.GetComponentInChildren<Text>(true);

			Sequence successSequence = DOTween.Sequence();

			successSequence.OnStart(() => 
			{ 
				_audioManager.PlaySFX(AudioEvent.MinigameSuccess);
			});
			successSequence.Append(_progressCircleFillGlowEdges.DOFade(1.0f, 0.5f));
			successSequence.Join(titleText.DOFade(0.0f, 0.5f));
			successSequence.Append(_progressCircleFillGlow.DOFade(1.0f, 0.2f).SetEase(Ease.InSine));
			successSequence.AppendCallback(() =>
			{
				_successParticleEffect1.Play();
                _successParticleEffect2.Play();
            });
			successSequence.Append(_progressCircleFillGlow.DOFade(0.0f, 0.4f).SetEase(Ease.OutSine));
			successSequence.AppendInterval(0f);
			successSequence.AppendCallback(() =>
			{
				_successLabel.SetActive(true);
				titleText.text = string.Empty;
			});
			successSequence.Append(_successLabel.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack, 1.05f));
			successSequence.Join(successText.DOFade(1f, 0.5f));
			successSequence.AppendInterval(0f);
			successSequence.AppendCallback(() =>
					{
						Camera cam = Camera.main;
						Vector3 pos = cam.transform.position + _collectibleOffset;

						// The first MiscConfigDB row decides the reward currency: KittenCurrency when
						// KittenModeEnabled is 1, HC otherwise.
						Currency currencyToUse = _dataManager.MiscConfigDB.Items[0].KittenModeEnabled == 1
							? Currency.KittenCurrency
							: Currency.HC;

						CollectibleBehaviour collectible = _collectibleManager.CreateCollectible(currencyToUse,
							_activeMinigame.MinigameReward, pos, true);

						// Both renderers of the collectible are moved to the UIFrontEffects
						// sorting layer, so it is sorted there rather than in its default layer.
						collectible.gameObject.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "UIFrontEffects";
						collectible.gameObject.GetComponentInChildren<ParticleSystemRenderer>().sortingLayerName = "UIFrontEffects";
                    });
			successSequence.AppendInterval(0.5f);
			successSequence.Append(_successLabel.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack, 1.05f));
			successSequence.AppendInterval(0.5f);
			successSequence.Insert(1.5f, _progressCircleFillGlowEdges.DOFade(0.0f, 1.5f));
			// Closing waits for the whole timeline, so the reward collectible exists before the
			// popup starts to shrink.
			successSequence.OnComplete(() =>
			{
				DoHideMenuEffect();
				_inputBlockerManager.RemoveBlockingLayer(BlockerLayer.HUDandWorld, 0.2f);
			});
		}
		
		/// <summary>
		/// Only one minigame is built at a time: while _activeMinigame still refers to a minigame,
		/// further requests are ignored and the existing one stays.
		/// </summary>
		private void InstantiateMinigame(CustomerInstance customerInstance, MinigameType type)
		{
			if (_activeMinigame != null)
			{
				return;
			}

			BuildMinigame(customerInstance, type);
		}

		private void InstantiateMinigame(CatInstance catInstance, MinigameType type)
		{
			if (_activeMinigame != null)
			{
				return;
			}

			BuildMinigame(catInstance, type);
		}

		private void InstantiateMinigame(MinigameInitiatorInstance minigameInitiatorInstance)
		{
			if (_activeMinigame != null)
			{
				return;
			}

			BuildMinigame(minigameInitiatorInstance);
		}

		/// <summary>
		/// Builds a cat minigame from the factory that matches the type and records the type. It
		/// places the minigame under the mask object at local origin with unit scale, undoing any
		/// offset or scale from instantiation, and hands it the cat's AI.
		/// </summary>
		private void BuildMinigame(CatInstance catInstance, MinigameType minigameType)
		{
			_minigameType = minigameType;

			switch (_minigameType)
			{
				case MinigameType.Brush:
					_activeMinigame = _minigameBrushCatFactory.Create(catInstance);
					break;
				case MinigameType.GiveCatTreat:
					_activeMinigame = _minigameGiveCatTreatFactory.Create(catInstance);
					break;
			}

			_activeMinigame.transform.SetParent(_minigameMask.transform);
			_activeMinigame.transform.localPosition = Vector3.zero;
			_activeMinigame.transform.localScale = new Vector3(1f, 1f, 1f);
			_activeMinigame.Cat = catInstance.Behaviour.AI as CatAI;
		}

		/// <summary>
		/// Uses the same placement as the cat overload; these factories take no arguments, and the
		/// customer's AI is assigned after creation.
		/// </summary>
		private void BuildMinigame(CustomerInstance customerInstance, MinigameType minigameType)
		{
			_minigameType = minigameType;

			switch (_minigameType)
			{
				case MinigameType.Coffee:
					_activeMinigame = _minigameMakeCoffeeFactory.Create();
					break;
				case MinigameType.MakeSalad:
					_activeMinigame = _minigameMakeSaladFactory.Create();
					break;
				case MinigameType.MakeSundae:
					_activeMinigame = _minigameMakeSundaeFactory.Create();
					break;
				case MinigameType.MakeSmoothie:
					_activeMinigame = _minigameMakeSmoothieFactory.Create();
					break;
                case MinigameType.MakeWaffles:
                    _activeMinigame = _minigameMakeWaffleFactory.Create();
                    break;
			}

			_activeMinigame.transform.SetParent(_minigameMask.transform);
			_activeMinigame.transform.localPosition = Vector3.zero;
			_activeMinigame.transform.localScale = new Vector3(1f, 1f, 1f);
			_activeMinigame.Customer = customerInstance.Behaviour.AI as CustomerAI;
		}

		/// <summary>
		/// The type comes from the initiator rather than a parameter, and _minigameType is left as
		/// it was. Paw-print cleaning is split again by the initiator's CleaningMGType, and both
		/// variants receive the initiator's reference instance as a CatInstance.
		/// </summary>
		private void BuildMinigame(MinigameInitiatorInstance minigameInitiatorInstance)
		{
			switch (minigameInitiatorInstance.MinigameType)
			{
				case MinigameType.CleanPawPrints:
					switch ((minigameInitiatorInstance.Behaviour as MinigameInitiator).CleaningMGType)
					{
						case CleaningMGType.Paws:
							_activeMinigame = _minigamePawPrints.Create((minigameInitiatorInstance.Behaviour as MinigameInitiator).ReferenceInstance as CatInstance);
							break;
						case CleaningMGType.CoffeeSpill:
							_activeMinigame = _minigameCleanCoffee.Create((minigameInitiatorInstance.Behaviour as MinigameInitiator).ReferenceInstance as CatInstance);
							break;
					}

					break;
				case MinigameType.ScrubHairball:
					_activeMinigame = _minigameCleanHairball.Create();
					break;
				case MinigameType.OpenCompartments:
					_activeMinigame = _minigameOpenCompartments.Create();
					break;
			}

			_activeMinigame.transform.SetParent(_minigameMask.transform);
			_activeMinigame.transform.localPosition = Vector3.zero;
			_activeMinigame.transform.localScale = new Vector3(1f, 1f, 1f);
		}

		/// <summary>
		/// Called at the end of the hide tween, after base.HideMenu, to remove the minigame's
		/// GameObject.
		/// </summary>
		private void DestroyMinigame()
		{
			Destroy(_activeMinigame.gameObject);
		}

		public void SetTitleTextActive(bool active)
        {
            _titleTextLabel.gameObject.SetActive(active);
        }

		/// <summary>
		/// Sets the hint's localisation key directly; Update replaces it with the minigame's own
		/// SoftGuidenceText the next time it turns the label on.
		/// </summary>
		public void UpdateSoftGuidanceText(string text)
		{
			_localizedSoftGuidance.SetKeyAndUpdate(text);
		}
    }
}
