/*
 * Shows modal dialogues one at a time from a first-in, first-out queue. AddModalDialogueToQueue
 * enqueues a dialogue and tries to show it. ShowNextModalDialogue picks a panel by the dialogue's
 * ModalType, creates a blocking layer on BlockerLayer.All, lets the panel's buttons through it and
 * animates the panel in. Closing, whether from the back button, the blocker or a caller, runs a
 * coroutine that fires the dismissal callback, undoes the blocking, animates the panel out and
 * shows the next queued dialogue, and currentlyShowing keeps a second dialogue from opening over
 * the first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.ModalDialogue;
using CatCafe.UI.UIButton;
using Zenject;

namespace CatCafe.UIControllers
{
	public class ModalDialogueController : UIMenuController
	{
		ModalDialogueContainer _modalDialogueContainer;
		Queue<ModalDialogueBase> _modalDialogueQueue = new Queue<ModalDialogueBase>();
		ModalDialogueBase _currentModalBase;
		ModalDialoguePanel _currentModalPanel;
		InputBlockerManager _inputBlockerManager;

		/// <summary>
		/// True from the end of ShowNextModalDialogue until the close coroutine clears it; while it
		/// is set, new dialogues stay queued.
		/// </summary>
		bool currentlyShowing;

		public ModalDialogueController()
		{}

		[Inject]
		public void Initialise(ModalDialogueContainer modalDialogueContainer, InputBlockerManager inputBlockerManager,
                               ModalDialogueManager modalDialogueManager, BackButtonManager backButtonManager)
		{
			_modalDialogueContainer = modalDialogueContainer;
			_inputBlockerManager    = inputBlockerManager;
            // The back button closes the current dialogue as not accepted.
            backButtonManager.AddBackButtonAction("ModalDialog", HandleBackButton, 300);
        }

		bool HandleBackButton()
		{
            // Returns true only when a dialogue was actually closed.
            if (currentlyShowing)
			{
				TriggerCloseOfCurrentDialogue(false);
                return true;
			}
            return false;
		}

		/// <summary>
		/// A dialogue that is current but no longer showing, such as one part-way through closing,
		/// is not counted here.
		/// </summary>
		public bool ContainsOrIsShowingDialogueOfType<T>() where T : ModalDialogueBase
		{
			if (_currentModalBase != null && currentlyShowing && _currentModalBase is T)
			{
				return true;
			}

			// Returns if can find any of the required type
			return _modalDialogueQueue.OfType<T>().Any();
		}

		public void AddModalDialogueToQueue(ModalDialogueBase modalDialogue)
		{
			_modalDialogueQueue.Enqueue(modalDialogue);
			// Shown at once if nothing is up; otherwise it waits until the current dialogue
			// closes.
			ShowNextModalDialogue();
		}

		void ShowNextModalDialogue()
		{
			// similar to the case with the tooltip manager, the only way this is null when we try Show is really if
			// the current test-case is unloading the scene, so we need this to avoid needing to null-check all the time
			if (_modalDialogueContainer == null)
			{
				_modalDialogueQueue.Clear();
				return;
			}

			if (_modalDialogueQueue.Count == 0 ||
				currentlyShowing)
			{
				return;
			}

			_currentModalBase = _modalDialogueQueue.Dequeue();

			// Dismissing the blocker calls the parameterless TriggerCloseOfCurrentDialogue, which
			// closes as accepted. LevelUp differs from every other type only in passing false as
			// the third argument.
			if (_currentModalBase.ModalType == ModalDialogueType.LevelUp)
			{
				_inputBlockerManager.CreateBlockingLayer(BlockerLayer.All, true, false, new CatCafe.UI.InputBlocking.OnBlockerDismissedHandler(TriggerCloseOfCurrentDialogue), true);
			}
			else
			{
				_inputBlockerManager.CreateBlockingLayer(BlockerLayer.All, true, true, new CatCafe.UI.InputBlocking.OnBlockerDismissedHandler(TriggerCloseOfCurrentDialogue), true);
			}

			// Any type not listed falls back to the notification panel.
			switch (_currentModalBase.ModalType)
			{
				case ModalDialogueType.Notification:
					_currentModalPanel = _modalDialogueContainer.ModalNotificationDialoguePanel;
					break;
				case ModalDialogueType.Error:
					_currentModalPanel = _modalDialogueContainer.ModalErrorDialoguePanel;
					break;
				case ModalDialogueType.LevelUp:
					_currentModalPanel = _modalDialogueContainer.ModalLevelUpDialoguePanel;
					break;
                case ModalDialogueType.CustomerBio:
                    _currentModalPanel = _modalDialogueContainer.CustomerBioPanel;
					break;
                case ModalDialogueType.VIPCustomerBio:
                    _currentModalPanel = _modalDialogueContainer.VIPCustomerBioPanel;
                    break;
                case ModalDialogueType.ErrorViewer:
                    _currentModalPanel = _modalDialogueContainer.ModalErrorViewerDialoguePanel;
                    break;
                case ModalDialogueType.GoalHelp:
                    _currentModalPanel = _modalDialogueContainer.ModalGoalHelperDialoguePanel;
                    break;
                case ModalDialogueType.FirstTimeNotification:
                    _currentModalPanel = _modalDialogueContainer.FirstTimePlayingDialoguePanel;
                    break;
                case ModalDialogueType.RatePrompt:
                {
                    // RatePrompt dialogues pick between two panels by stage: Start uses the first,
                    // and any other stage uses the second.
                    var ratePromptDialog = (_currentModalBase as CatCafe.UI.RatePrompt.RatePromptDialogBase);
                    if (ratePromptDialog.Stage == RatePromptDialogStage.Start)
                    {
                        _currentModalPanel = _modalDialogueContainer.RatePromptDialoguePanel;
                    }
                    else
                    {
                        _currentModalPanel = _modalDialogueContainer.RatePromptDialoguePanelStage2;
                    }
                    break;
                }
                case ModalDialogueType.SnapshotShare:
                    _currentModalPanel = _modalDialogueContainer.SnapshotShareDialogue;
                    break;
                case ModalDialogueType.PurchaseMoreCurrencyPrompt:
                    _currentModalPanel = _modalDialogueContainer.PurchaseMoreCurrencyDialogue;
                    break;
                default:
					_currentModalPanel = _modalDialogueContainer.ModalNotificationDialoguePanel;
					break;
			}

			// The panel's buttons are let through the blocker that was just created; the panel is
			// still inactive here, so its inactive buttons are included.
			CustomButton[] allGameObjects = _currentModalPanel.GetComponentsInChildren<CustomButton>(true);
			for(int i = 0; i < allGameObjects.Length; i++)
            {
				// could be redundant, but ensures things are working as intended
				_inputBlockerManager.AddGameObjectToUnblockedList(allGameObjects[i].name);
            }

			// Fields are set before activation, and the object is activated before the coroutine
			// starts because Unity won't run a coroutine on an inactive GameObject.
			_currentModalPanel.SetModalDialogueFields(_currentModalBase);
			// Clears anything left over from the panel's previous use, such as its exit animation.
			_currentModalPanel.StopAllCoroutines();
			_currentModalPanel.gameObject.SetActive(true);
			_currentModalPanel.StartCoroutine(_currentModalPanel.AnimateIn());

            // Set last, once the panel is active, so HandleBackButton only acts when a panel is
            // up.
            currentlyShowing = true;
		}

		/// <summary>
		/// Both overloads start the close only while the panel is active and enabled. The close
		/// coroutine runs on the panel itself, so stopping the panel's coroutines first cancels any
		/// AnimateIn still running.
		/// </summary>
		public void TriggerCloseOfCurrentDialogue(bool accepted)
        {
            // can get wiped on Destroy
            if (_currentModalPanel == null)
            {
                return;
            }

            if (_currentModalPanel.isActiveAndEnabled)
            {
                // Stop all coroutines to ensure no more input on this dialog
                _currentModalPanel.StopAllCoroutines();
                _currentModalPanel.StartCoroutine(CloseCurrentlyShownModalDialogue(accepted));
            }
        }

        /// <summary>
        /// Closes as accepted; this is the overload given to the blocking layer as its dismissal
        /// handler.
        /// </summary>
        public void TriggerCloseOfCurrentDialogue()
        {
            // can get wiped on Destroy
            if (_currentModalPanel == null)
            {
                return;
            }

            if (_currentModalPanel.isActiveAndEnabled)
            {
                // Stop all coroutines to ensure no more input on this dialog
                _currentModalPanel.StopAllCoroutines();
                _currentModalPanel.StartCoroutine(CloseCurrentlyShownModalDialogue(true));
            }
        }

        IEnumerator CloseCurrentlyShownModalDialogue(bool accepted)
		{
			// The callback runs first, before the buttons are blocked again or the panel animates
			// out.
			if (_currentModalBase.OnDialogueDismissed != null)
			{
				_currentModalBase.OnDialogueDismissed(accepted);
			}

			CustomButton[] allGameObjects = _currentModalPanel.GetComponentsInChildren<CustomButton>(true);
			for (int i = 0; i < allGameObjects.Length; i++)
			{
				// could be redundant, but ensures things are working as intended
				_inputBlockerManager.RemoveObjectFromUnblockedList(allGameObjects[i].name);
			}

			// The blocking layer is removed over the dialogue's AnimationDuration, alongside the
			// panel's exit animation.
			_inputBlockerManager.RemoveBlockingLayer(BlockerLayer.All, _currentModalBase.AnimationDuration);
            
			_currentModalPanel.StartCoroutine(_currentModalPanel.AnimateOut(this));
			// Must be cleared before ShowNextModalDialogue, which returns early while it is set.
			// If the next dialogue uses the same panel, that call's StopAllCoroutines halts the
			// AnimateOut started just above.
			currentlyShowing = false;

			if (_modalDialogueQueue.Count > 0) {
				ShowNextModalDialogue();
				yield return 0;
			}
		}
	}
}
