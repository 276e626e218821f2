/*
 * A privacy-consent dialog. ShowGDPRWindow activates it and stores a completion callback. Each
 * activation triggers OnEnable, which hooks up the Privacy and Submit buttons and refreshes the
 * localized text. Submit runs the callback, hides the dialog and logs an analytics event.
 * Deactivating removes the button listeners and forgets the callback, so each showing needs a
 * fresh ShowGDPRWindow call.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Zenject;
using Runaway.Extensions;
using CatCafe.Managers;
using CatCafe.Enums;

namespace CatCafe.UI
{
	namespace ModalDialogue
	{
		public class ModalDialogueGDPR:MonoBehaviour
		{
			private Action _onCompleteAction;
			
			Button _submitButton;
			Text _submitText;
			Button _privacyButton;
			Text _privacyButtonText;

			Text _titleText;
			Text _descriptionText;
			Text _acceptText;

			[Inject]
			LocalizationManager _localizationManager;

			[Inject]
			AnalyticsManager _analyticsManager;

			private void Awake ()
			{
				_submitButton = transform.SearchForNamedChild<Button> ("Submit");
				_submitText = transform.SearchForNamedChild<Text> ("Submit/Text");
				_privacyButton = transform.SearchForNamedChild<Button> ("Privacy");
				_privacyButtonText = transform.SearchForNamedChild<Text> ("Privacy/Text");

				_titleText = transform.SearchForNamedChild<Text> ("Title");
				_descriptionText = transform.SearchForNamedChild<Text> ("Description");
				_acceptText = transform.SearchForNamedChild<Text> ("Toggle/Label");
			}

			private void Start()
			{
				SetColours ();
			}

			private void SetColours()
			{
				Color brownColor = ColourReference.GetColour (ColourEnum.BrownColourText);
				// Colours are applied once in Start, while text is reapplied on every enable.
				_submitText.color = _acceptText.color = _descriptionText.color = brownColor;
			}

			private void ShowPrivacyPage()
			{
				Application.OpenURL ("http://www.gamestudio.example/privacypolicy/");
			}

			private void SubmitGDPRInfo()
			{
				// The callback runs before the object is hidden; deactivation then clears it in
				// OnDisable.
				if (_onCompleteAction != null)
					_onCompleteAction ();
				
				gameObject.SetActive (false);
				_analyticsManager.LogAnalytic (TrackedEvent.PostGDPR, null);
			}

			public void ShowGDPRWindow (Action OnCompleteAction)
			{
				// Activation comes first, so OnEnable has already registered listeners when the
				// callback is stored.
				gameObject.SetActive (true);
				_onCompleteAction = OnCompleteAction;
			}
				
			void OnEnable()
			{
				RegisterListeners ();
				SetLocalizedText ();
			}

			private void SetLocalizedText()
			{
				//Localizations
				_titleText.text = _localizationManager.GetString("GDPR_PRIVACY_POLICY_TITLE");
				// The privacy button reuses the localized title, in upper case.
				_privacyButtonText.text = _titleText.text.ToUpper();

				_descriptionText.text = _localizationManager.GetString("GDPR_PRIVACY_POLICY_DESC");

				_submitText.text = _localizationManager.GetString ("GDPR_SUBMIT").ToUpper ();
				_acceptText.text = _localizationManager.GetString ("GDPR_ACCEPT");
			}

			private void RegisterListeners()
			{
				_privacyButton.onClick.AddListener (ShowPrivacyPage);
				_submitButton.onClick.AddListener (SubmitGDPRInfo);
			}

			public void OnDisable()
			{
				// Removes every listener on both buttons, which keeps OnEnable's registrations
				// from piling up across showings.
				_submitButton.onClick.RemoveAllListeners ();
				_privacyButton.onClick.RemoveAllListeners ();
				_onCompleteAction = null;
			}
		}
	}
}
