/*
 * Runs scrubbing minigames in which paw prints, or a coffee spill in the subclass, are wiped away.
 * Callers add clean points, which sum into a ratio shown as progress. Once the ratio reaches one,
 * the leftover mess fades, a stats event is sent and the minigame exits, and the _gameOver guard
 * lets this happen only once. Each factory looks up the triggering cat's data and stores its name,
 * which Start turns into the title; without a name the plain title stays.
 */
using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Minigame
{
    public class MinigameCleanPawPrints : MinigameBase
    {
        private PawPrintsMGPaws _pawPrints;
        /// <summary>
        /// Set by the factory only when the cat is found in the database; Start treats it as a
        /// localization key.
        /// </summary>
        public string CatName;

        private float _cleanRatio;
        /// <summary>
        /// Running sum of every point added; only Initialise zeroes it.
        /// </summary>
        private float _totalPoints;

        /// <summary>
        /// Protected so that MinigameCleanCoffee's Start can reset it too.
        /// </summary>
        protected bool _gameOver = false;

        [Inject]
        public void Initialise()
        {
            _pawPrints = GetComponentInChildren<PawPrintsMGPaws>();
            _totalPoints = 0;
        }

        void Start()
        {
            _gameOver = false;
            SoftGuidenceText = "MINIGAME_SCRUB_EXPLANATION";
            TitleText = "Oh Dear!";
            if (CatName != null)
            {
                var title = _localizationManager.GetString("MINIGAME_SCRUB_TITLE");
                var catName = _localizationManager.GetString(CatName);
                TitleText = string.Format(title, catName);
            }

            MinigameSuccessText.Add("MINIGAME_SCRUB_FEEDBACK_1");
            MinigameSuccessText.Add("MINIGAME_SCRUB_FEEDBACK_2");
            MinigameSuccessText.Add("MINIGAME_SCRUB_FEEDBACK_3");
        }


        public virtual void AddCleanPoints(float points)
        {
            _timeSinceLastProgress = _timeManager.GetTime();
            _totalPoints += points;
            // The ratio is the raw point total, so the added points must sum to 1 for a full
            // clean: four adds of 0.25 give 1.
            _cleanRatio = _totalPoints / 1f;
            CurrentProgress = _cleanRatio;

            checkForWin();
        }

        public virtual void checkForWin()
        {
            const float epsilon = float.Epsilon;
            // float.Epsilon is the smallest positive float, so in effect this holds only once the
            // ratio is 1 or more; _gameOver stops later points from repeating the win.
            if (!_gameOver && (1f - _cleanRatio) < epsilon)
            {
                _gameOver = true;
                // The remaining mess fades over 0.5 seconds, then the event is sent and the
                // minigame exits.
                _pawPrints.FadeOutRemainingMess(0.5f);

                var data = new Dictionary<string, string>
                {
                    { "MinigameType", MinigameType.CleanPawPrints.ToString() }
                };
                _statsManager.SendEvent(TrackedEvent.Minigame, data);

                ExitMinigame();
            }
        }

        public float getCleanRatio()
        {
            return _cleanRatio;
        }

        public new class Factory : Factory<MinigameCleanPawPrints>
        {
            private DataManager _dataManager;

            [Inject]
            public void Initialise(DataManager dataManager)
            {
                _dataManager = dataManager;
            }

            public MinigameCleanPawPrints Create(CatInstance ReferenceCat)
            {
                var newMinigame = base.Create();
                // A cat missing from the database leaves CatName null, so Start keeps the fallback
                // title.
                var catItemData = _dataManager.CatsDB.GetByID(ReferenceCat.ItemID);
                if (catItemData != null)
                {
                    newMinigame.CatName = catItemData.Name;
                }

                return newMinigame;
            }
        }
    }

    /// <summary>
    /// Same scrubbing rules with a spill title; CatName only decides whether the spill title is
    /// used and is not inserted into it.
    /// </summary>
    public class MinigameCleanCoffee : MinigameCleanPawPrints
    {
        void Start()
        {
            _gameOver = false;
            SoftGuidenceText = "MINIGAME_SCRUB_EXPLANATION";
            TitleText = "Oh Dear!";
            if (CatName != null)
            {
                var title = _localizationManager.GetString("MINIGAME_SCRUB_TITLE_SPILL");
                TitleText = string.Format(title);
            }


            MinigameSuccessText.Add("MINIGAME_SCRUB_FEEDBACK_1");
            MinigameSuccessText.Add("MINIGAME_SCRUB_FEEDBACK_2");
            MinigameSuccessText.Add("MINIGAME_SCRUB_FEEDBACK_3");
        }

        /// <summary>
        /// Hides the base factory so that creation builds a MinigameCleanCoffee, with the same
        /// cat-name lookup.
        /// </summary>
        public new class Factory : Factory<MinigameCleanCoffee>
        {
            private DataManager _dataManager;

            [Inject]
            public void Initialise(DataManager dataManager)
            {
                _dataManager = dataManager;
            }

            public MinigameCleanCoffee Create(CatInstance ReferenceCat)
            {
                var newMinigame = base.Create();
                var catItemData = _dataManager.CatsDB.GetByID(ReferenceCat.ItemID);
                if (catItemData != null)
                {
                    newMinigame.CatName = catItemData.Name;
                }

                return newMinigame;
            }
        }
    }
}
