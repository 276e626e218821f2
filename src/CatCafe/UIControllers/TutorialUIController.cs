/*
 * Controls the tutorial overlay container and registers with the startable manager. The manager's
 * GameStarted callback attaches empty handlers to the help-opened and help-closed delegates.
 * HideMenu removes the World blocker after 0.2 seconds and starts the container's out animation
 * without calling the base hide. Hide instead shows a localized tutorial-finished notification
 * dialogue and then calls the base hide.
 */
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Interfaces;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.Goal;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UPlatform;
using Zenject;

namespace CatCafe.UIControllers
{
	public class TutorialUIController : UIMenuController, IGameStartable
	{
		private TutorialUIContainer _tutorialContainer;
		private InputBlockerManager _inputBlockerManager;
		private ModalDialogueManager _modalManager;
		private LocalizationManager _localizationManager;
        public delegate void OnTutorialHelpOpenedHandler();
        public OnTutorialHelpOpenedHandler OnTutorialHelpOpened;

        public delegate void OnTutorialHelpClosedHandler();
        public OnTutorialHelpClosedHandler OnTutorialHelpClosed;

		[Inject]
		public void Initialise(TutorialUIContainer tutorialContainer, InputBlockerManager inputBlockerManager, ModalDialogueManager modalManager, LocalizationManager localizationManager, StartableManager startableManager)
		{
			_tutorialContainer = tutorialContainer;
			_inputBlockerManager = inputBlockerManager;
			_modalManager = modalManager;
			_localizationManager = localizationManager;
			startableManager.RegisterForStartup(this);
			SetUIBehaviour(_tutorialContainer);
		}

		public override void ShowMenu()
		{
			base.ShowMenu();
		}

		public override void HideMenu()
		{
			_inputBlockerManager.RemoveBlockingLayer(BlockerLayer.World, 0.2f);
			_tutorialContainer.StartCoroutine(_tutorialContainer.AnimateOut(this));
		}


        public void HideWhileMenuUp(bool show)
        {
            _tutorialContainer.HideWhileMenuUp(show);
        }
        

		public override void Hide()
		{
			// Title and description come from TUTORIAL_FINISHED_TITLE and TUTORIAL_FINISHED_DESC,
			// with TUTORIAL_FINISHED_DESC2 passed as the last argument.
			_modalManager.CreateNotificationDialogue(_localizationManager.GetString("TUTORIAL_FINISHED_TITLE"), _localizationManager.GetString("TUTORIAL_FINISHED_DESC"), false, null, _localizationManager.GetString("TUTORIAL_FINISHED_DESC2"));
			base.HideMenu();
		}

		public void SetGoalsVisible(bool visible)
		{
			// Only the container's active state changes; IsShowing is left as it was.
			_tutorialContainer.gameObject.SetActive(visible);
		}

        public void GameStarted()
        {
            // Until this runs, the delegates hold only what other code has attached to them.
            OnTutorialHelpOpened += OnTutorialHelpOpenedEmpty;
            OnTutorialHelpClosed += OnTutorialHelpClosedEmpty;
        }

        public void OnTutorialHelpOpenedEmpty() { }
        public void OnTutorialHelpClosedEmpty() { }
    }
}
