/*
 * Toggles the settings container, registered with the back button as "Settings" with value 100.
 * Showing sets IsShowing and shows the container. If the container became active, it is animated
 * in and a HUD-and-world blocker is added whose tap calls ToggleSettingsMenu and so hides the
 * menu. HideMenu reverses this and removes the blocker after 0.2 seconds.
 */
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.InputBlocking;
using CatCafe.UI.Settings;
using UnityEngine;

namespace CatCafe.UIControllers
{
	public class SettingsController : UIMenuController
	{
		private SettingsContainer _settingsContainer;
		private InputBlockerManager _inputBlockerManager;

		[Zenject.Inject]
		public void Initialise(SettingsContainer settingsContainer, InputBlockerManager inputBlockerManager, BackButtonManager backButtonManager)
		{
			_settingsContainer = settingsContainer;
			_inputBlockerManager = inputBlockerManager;

			InitialiseBackButton(backButtonManager, "Settings", 100);
		}

		public void ToggleSettingsMenu()
		{
			// The container object's active state, not IsShowing, decides which way the toggle
			// goes.
			if (_settingsContainer.gameObject.activeSelf)
			{
				HideMenu();
			}
			else
			{
				ShowSettingsContainer();
			}
		}

		public void ShowSettingsContainer()
		{
			IsShowing = true;
			_settingsContainer.ShowMenu();

			// Checked after the container's own ShowMenu, so the animation and blocker are skipped
			// if the container did not activate.
			if(_settingsContainer.gameObject.activeSelf)
			{
				_settingsContainer.StopAllCoroutines();
				_settingsContainer.StartCoroutine(_settingsContainer.AnimateIn());
				_inputBlockerManager.CreateBlockingLayer(BlockerLayer.HUDandWorld, true, true, ToggleSettingsMenu, true);
			}
		}

		public override void HideMenu()
		{
			IsShowing = false;
			if(_settingsContainer.gameObject.activeSelf)
			{
				_settingsContainer.StopAllCoroutines();
				_settingsContainer.StartCoroutine(_settingsContainer.AnimateOut(this));
				_inputBlockerManager.RemoveBlockingLayer(BlockerLayer.HUDandWorld, 0.2f);
			}

		}

		public void HideSettingsMenu()
		{
			_settingsContainer.HideMenu();
		}
	}
}
