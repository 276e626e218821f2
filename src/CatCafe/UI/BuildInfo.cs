/*
 * Shows the app version from the device manager in a child Text, but only when the global settings
 * enable build information. Awake finds the Text, and Start decides visibility and fills it in.
 */
using CatCafe.Injection;
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Runaway.Extensions;

namespace CatCafe.UI
{
    public class BuildInfo : UIBehaviour
    {
        [Inject]
        private GlobalSettings _globalSettings;

        [Inject]
        private DeviceManager _deviceManager;

        private Text _buildText;

        private void Awake()
        {
            _buildText = gameObject.transform.SearchForNamedChild<Text>("Text");
        }

		void Start ()
		{
		    // The panel is hidden first, so when the setting is off the early return below leaves
		    // it hidden.
		    HideMenu();

		    if (!_globalSettings.ShowBuildInformation)
		    {
		        return;
		    }

		    ShowMenu();
            RefreshInfoText();
		}

        private void RefreshInfoText()
        {
           _buildText.text = GetInfoTextToDisplay();
        }

        private string GetInfoTextToDisplay()
        {
            return "Version: " + _deviceManager.GetVersion();
        }
	}
}
