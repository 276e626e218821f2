/*
 * Button handler that toggles the settings menu through the injected settings controller.
 */
using UnityEngine;
using Zenject;
using CatCafe.UIControllers;

public class SettingsButton : MonoBehaviour
{
	private SettingsController _settingsController;

	[Inject]
	private void Initialise(SettingsController settingsController)
	{
		_settingsController = settingsController;
	}

	public void ToggleSettingsMenu()
    {
		_settingsController.ToggleSettingsMenu();
	}
}
