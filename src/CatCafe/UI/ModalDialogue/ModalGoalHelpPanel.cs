/*
 * Modal panel that explains a goal. It finds the help entry for the dialogue's goal type, fills
 * the title and up to four tiles of text and images, and scales its container in and out.
 * References are gathered during injection, before any fields are set. Start reports the opening
 * to statistics, and closing fires the tutorial controller's help-closed event once the panel is
 * hidden.
 */
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Localization;
using CatCafe.Managers;
using CatCafe.UI.UIButton;
using CatCafe.UIControllers;
using DG.Tweening;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
namespace CatCafe.UI.ModalDialogue
{
	public class ModalGoalHelpPanel : ModalDialoguePanel
	{
		private Transform _container;
		/// <summary>
		/// Each array holds four entries, matching the children HelpTile1 to HelpTile4 that are
		/// filled by index below.
		/// </summary>
		private Image[] _helpImages = new Image[4];
		private Text[] _helpText = new Text[4];
		private LocalizedText[] _localizedHelpTexts = new LocalizedText[4];
		private GoalHelpData _goalHelpData;
		private DataManager _dataManager = null;
		private ResourceManager _resourceManager = null;
		private StatisticsManager _statsManager = null;
        private TutorialUIController _tutorialController = null;

		[Inject]
        private void Initialize(DataManager dataManager, ResourceManager resourceManager, StatisticsManager statisticsManager, TutorialUIController tutorialController, BackButtonManager backButtonManager)
        {
			_dataManager = dataManager;
			_resourceManager = resourceManager;
			_statsManager = statisticsManager;
			_tutorialController = tutorialController;
			GetReferencesInternal();
			// Registers this panel with the back button manager under the name "ModalGoalHelp",
			// passing 300 through unchanged.
			InitialiseBackButton(backButtonManager, "ModalGoalHelp", 300);
		}

		private void Start()
		{
			_statsManager.SendEvent(TrackedEvent.GoalHelpOpened, null);
		}
		
		private void GetReferencesInternal()
		{
			_container = Runaway.Extensions.GameObjectExtension.SearchForNamedChild(transform, "Container", true);
			
			// Goal Help local fields:
			_genericDescriptionText = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(_container, "Description");
			_helpImages[0] = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(_container, "HelpTile1/HelpImage");
			_helpImages[1] = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(_container, "HelpTile2/HelpImage");
			_helpImages[2] = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(_container, "HelpTile3/HelpImage");
			_helpImages[3] = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Image>(_container, "HelpTile4/HelpImage");
			_helpText[0] = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(_container, "HelpTile1/HelpText");
			_helpText[1] = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(_container, "HelpTile2/HelpText");
			_helpText[2] = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(_container, "HelpTile3/HelpText");
			_helpText[3] = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<Text>(_container, "HelpTile4/HelpText");
			for (int i = 0; i < _helpText.Length; ++i)
			{
				_localizedHelpTexts[i] = _helpText[i].GetComponent<LocalizedText>();
			}

			// Dismiss buttons
			_dismissButton = Runaway.Extensions.GameObjectExtension.SearchForNamedChild<CustomButton>(_container, "FakeCloseButton");
			// The visible close button is wired to the base dismissal handler.
			_dismissButton.RegisterEvent(HandleCloseDialogue);
		}

		public override void SetModalDialogueFields(ModalDialogueBase modalDialogue)
		{
			ModalGoalHelpBase modalBase = modalDialogue as ModalGoalHelpBase;
			// Takes the first help entry whose Type matches the goal type. The dialogue must be a
			// ModalGoalHelpBase, and a matching entry must exist. Otherwise a null here makes the
			// next line throw.
			_goalHelpData = _dataManager.GoalHelpItemsDB.Items.Where(i => i.Type == modalBase.GoalType).FirstOrDefault();
			_localizedGenericDescriptionText.SetKeyAndUpdate(_goalHelpData.Title);

			// Descriptions or sprites beyond four are skipped. With fewer, the remaining tiles
			// keep their earlier content.
			for (int i = 0; i < _goalHelpData.Descriptions.Length; ++i)
			{
				if(i < _helpText.Length) _localizedHelpTexts[i].SetKeyAndUpdate(_goalHelpData.Descriptions[i]);
			}

			for (int i = 0; i < _goalHelpData.SpriteNames.Length; ++i)
			{
				if (i < _helpImages.Length) _helpImages[i].sprite = _resourceManager.GetSpriteFromGoalHelpSpriteName(_goalHelpData.SpriteNames[i]);
			}
			// This panel offers only a dismiss action, so the deny button is hidden.
			_denyButton.SetActive(false);
		}

		public override IEnumerator AnimateIn()
		{
			_audioManager.PlaySFX(SoundEventIn);
			// Scale is reset to the off-screen value on every open, so the 0.4 second grow always
			// starts from the same size.
			_container.transform.localScale = new Vector3(OffScreenScale, OffScreenScale, OffScreenScale);
			yield return _container.transform.DOScale(new Vector3(OnScreenScale, OnScreenScale, OnScreenScale), 0.4f)
					.SetEase(Ease.OutQuad);
		}

		public override IEnumerator AnimateOut(ModalDialogueController modalDialogueController)
		{
			// Waiting for the shrink's own duration before deactivating lets the animation finish
			// on screen.
			float animateOutDuration = 0.5f;
			_container.transform.DOScale(new Vector3(OffScreenScale, OffScreenScale, OffScreenScale), animateOutDuration).SetEase(Ease.InQuad);
			yield return new WaitForSeconds(animateOutDuration);
			gameObject.SetActive(false);
			// The event is invoked after the object is inactive, so listeners run with the panel
			// already hidden.
			_tutorialController.OnTutorialHelpClosed.Invoke();
		}
	}
}
