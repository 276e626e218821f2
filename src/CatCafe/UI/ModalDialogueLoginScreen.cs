/*
 * A general modal popup used around login. Show activates it, picks the error or normal
 * background, fills the texts, and stores accept and cancel callbacks. The cancel button is shown
 * only on request. Either button hides the popup, clears both callbacks and then runs the chosen
 * one. Button listeners are added in Awake and re-added in OnEnable after a matching remove, so
 * each button keeps a single listener while shown. OnDisable unhooks them.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using Runaway.Extensions;

namespace CatCafe.UI
{
	namespace ModalDialogue
	{
		//Contains controls for the contents of the ModalDialogue popup.
		//It displays different buttons depending on what is needed in the popup.

		public class ModalDialogueLoginScreen : MonoBehaviour
		{
			private Image _errorBackground;
			private Image _modalBackground;

			private Text _titleText;
			private Text _descriptionText;
			private Button _acceptButton;
			private Button _cancelButton;
			
			private Action _onAcceptAction;
			private Action _onCancelAction;

			void Awake ()
			{
				_errorBackground = gameObject.transform.SearchForNamedChild<Image>("ErrorBackground");
				_modalBackground = gameObject.transform.SearchForNamedChild<Image> ("ModalBackground");

				_titleText = gameObject.transform.SearchForNamedChild<Text>("Title");
				_descriptionText = gameObject.transform.SearchForNamedChild<Text>("Description");
				_acceptButton = gameObject.transform.SearchForNamedChild<Button>("AcceptButton");
				_cancelButton = gameObject.transform.SearchForNamedChild<Button>("CancelButton");
				
				_acceptButton.onClick.AddListener(AcceptModalDialogue);
				_cancelButton.onClick.AddListener(CancelModalDialogue);
			}
			
			public void Show(string title, string description, Action onAcceptAction, bool showCancelButton, bool isError)
			{
				// The overload without a cancel callback passes null, so Cancel just hides the
				// popup.
				Show(title, description, onAcceptAction, null, showCancelButton, isError);
			}
			
			public void Show(string title, string description, Action onAcceptAction, Action onCancelAction, bool showCancelButton, bool isError)
			{
				gameObject.SetActive(true);
				// Exactly one of the two backgrounds is visible.
				_errorBackground.gameObject.SetActive(isError);
				_modalBackground.gameObject.SetActive(!isError);

				// Title and description are optional children, so they are set only when found.
				if (_titleText != null)
				{
					_titleText.text = title;
				}

				if (_descriptionText != null)
				{
					_descriptionText.text = description;
				}

				_onAcceptAction = onAcceptAction;
				_onCancelAction = onCancelAction;
				_cancelButton.gameObject.SetActive(showCancelButton);
			}

			public void AcceptModalDialogue()
			{
				gameObject.SetActive(false);
				// Cleared before the call, so a Show made from inside the callback keeps its new
				// callbacks.
				Action acceptAction = _onAcceptAction;
				_onAcceptAction = null;
				_onCancelAction = null;
				if (acceptAction != null)
				{
					acceptAction();
				}
			}

			public void CancelModalDialogue()
			{
				// Hiding first also runs OnDisable, which unhooks the buttons before the callback
				// executes.
				gameObject.SetActive(false);
				Action cancelAction = _onCancelAction;
				_onAcceptAction = null;
				_onCancelAction = null;
				if (cancelAction != null)
				{
					cancelAction();
				}
			}

			void OnEnable()
			{
				// Looks the buttons up again if they haven't been found yet.
				if (_acceptButton == null)
				{
					_acceptButton = gameObject.transform.SearchForNamedChild<Button>("AcceptButton");
					_cancelButton = gameObject.transform.SearchForNamedChild<Button>("CancelButton");
				}
				// Removing before adding keeps a single listener per button even though Awake
				// already added one before the first OnEnable.
				_acceptButton.onClick.RemoveListener(AcceptModalDialogue);
				_cancelButton.onClick.RemoveListener(CancelModalDialogue);
				_acceptButton.onClick.AddListener(AcceptModalDialogue);
				_cancelButton.onClick.AddListener(CancelModalDialogue);
			}

			void OnDisable()
			{
				if (_acceptButton != null)
				{
					_acceptButton.onClick.RemoveListener(AcceptModalDialogue);
				}

				if (_cancelButton != null)
				{
					_cancelButton.onClick.RemoveListener(CancelModalDialogue);
				}
			}
		}
	}
}
