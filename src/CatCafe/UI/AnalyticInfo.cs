/*
 * Shows a fixed "Analytics: Off" label, and only when the analytics manager reports that analytics
 * should not be sent. The Text child is looked up in Awake, so it is ready when Start fills it in.
 */
using CatCafe.Managers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Runaway.Extensions;

namespace CatCafe.UI
{
    public class AnalyticInfo : UIBehaviour
    {
        [Inject]
        private AnalyticsManager _analyticsSettings;

        private Text _analyticText;

        private void Awake()
        {
            _analyticText = gameObject.transform.SearchForNamedChild<Text>("Text");
        }

        void Start()
        {
            // The panel is hidden first, so the early return below leaves it hidden whenever
            // analytics are on.
            HideMenu();

            if (_analyticsSettings.ShouldSendAnalytics())
            {
                return;
            }

            ShowMenu();
            RefreshInfoText();
        }

        private void RefreshInfoText()
        {
            _analyticText.text = GetInfoTextToDisplay();
        }

        private string GetInfoTextToDisplay()
        { 
            return "Analytics: Off";
        }
    }
}
