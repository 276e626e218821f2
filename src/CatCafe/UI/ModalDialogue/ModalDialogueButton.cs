/*
 * Forwards dialogue button presses to the modal manager and the error handler manager.
 */
using UnityEngine;
using Zenject;
using CatCafe.Managers;

namespace CatCafe.UI.ModalDialogue
{
	public class ModalDialogueButton : MonoBehaviour 
	{
		private ModalDialogueManager _modalDialogueManager;
		private ErrorHandlerManager _errorManager;

		[Inject]
		private void Initialise(ModalDialogueManager modalDialogueManager, ErrorHandlerManager errorManager)
		{
			_modalDialogueManager = modalDialogueManager;
			_errorManager = errorManager;
		}

		#region Button Interaction Methods
		public void CloseModal(bool accept)
		{
			_modalDialogueManager.CloseModalDialogue(accept);
		}

		/// <summary>
		/// Displays the error with the given next flag first, then closes the current dialogue as
		/// accepted.
		/// </summary>
		public void GetError(bool next)
		{
			_errorManager.DisplayError(next);
			_modalDialogueManager.CloseModalDialogue(true);
		}
		#endregion
	}
}
