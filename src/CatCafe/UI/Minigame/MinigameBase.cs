/*
 * Shared base for the minigame screens. Zenject injection stores the managers, finds the "Window"
 * child, fills six generic success-feedback localization keys, clears the title and guidance text
 * and stamps the progress timer. BeginMinigame shows the title and reads the kitten-currency
 * reward from config, and ExitMinigame tears the minigame down through MinigameManager.
 * GetSecondsSinceLastProgress measures time against the stored stamp.
 */
using CatCafe.AI;
using CatCafe.Behaviours;
using CatCafe.Managers;
using Runaway.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CatCafe.UI.Minigame
{
    public class MinigameBase : MonoBehaviour
    {
        protected MinigameManager _minigameManager;
        private DataManager _dataManager;
        protected TimeManager _timeManager;
        protected StatisticsManager _statsManager;
        protected LocalizationManager _localizationManager;
        protected MinigameContainer _minigameContainer;

        public CustomerAI Customer;
        public CatAI Cat;
        public MinigameInitiator MinigameInitiator;

        public int MinigameReward;
        public List<string> MinigameSuccessText;
        public float CurrentProgress;
        public string SoftGuidenceText;
        public string TitleText;
        public Transform Window;

        /// <summary>
        /// Protected so derived minigames can reset it when progress is made; in this class it is
        /// set only at injection.
        /// </summary>
        protected DateTime _timeSinceLastProgress;

        [Inject]
        public void Initialise(MinigameManager minigameManager, DataManager dataManager, TimeManager timeManager, StatisticsManager statsManager, LocalizationManager localizationManager, MinigameContainer minigameContainer)
        {
            _minigameManager = minigameManager;
            _dataManager = dataManager;
            _timeManager = timeManager;
            _statsManager = statsManager;
            _localizationManager = localizationManager;
            _minigameContainer = minigameContainer;
            // Looks up the "Window" transform, which derived minigames use to reach their layout.
            Window = transform.SearchForNamedChild<Transform>("Window", true);

            // Entries are localization keys, not display text.
            MinigameSuccessText = new List<string>();
            MinigameSuccessText.Add("MINIGAME_GENERIC_FEEDBACK_1");
            MinigameSuccessText.Add("MINIGAME_GENERIC_FEEDBACK_2");
            MinigameSuccessText.Add("MINIGAME_GENERIC_FEEDBACK_3");
            MinigameSuccessText.Add("MINIGAME_GENERIC_FEEDBACK_4");
            MinigameSuccessText.Add("MINIGAME_GENERIC_FEEDBACK_5");
            MinigameSuccessText.Add("MINIGAME_GENERIC_FEEDBACK_6");

            _timeSinceLastProgress = _timeManager.GetTime();

            SoftGuidenceText = string.Empty;
            TitleText = string.Empty;
        }

        public virtual void ExitMinigame()
        {
            // Exit does nothing while the manager reports no active minigame, so repeated exit
            // calls are harmless.
            if (!_minigameManager.IsMinigameActive)
            {
                return;
            }

            _minigameManager.DestroyMinigame(true);
        }

        // Set up properties or anything custom needed to execute a minigame
        public virtual void BeginMinigame()
        {
            _minigameContainer.SetTitleTextActive(true);
            // The reward comes from the first config entry, so an empty Items list makes this
            // index throw.
            MinigameReward = _dataManager.MiscConfigDB.Items[0].KittenCurrencyRewardMinigame;
        }

        // Used to compare time spent not making progress.
        public virtual double GetSecondsSinceLastProgress()
        {
            // A stamp at 10:00:00 and a current time of 10:00:12.5 give 12.5 seconds.
            return (_timeManager.GetTime() - _timeSinceLastProgress).TotalSeconds;
        }
    }
}
