/*
 * Runs the hairball-cleaning minigame: each AddCleanPoints call raises a locked slider, reports
 * the filled fraction as progress and exits once the slider reaches its maximum.
 */
using CatCafe.Enums;
using CatCafe.Instances;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Minigame
{
    public class MinigameCleanHairball : MinigameBase
    {
        private Slider _cleanSlider;
        private float cleanRatio;

        [Inject]
        public void Initialise()
        {
            // Found even if inactive; Start then locks and zeroes it, so only AddCleanPoints moves
            // it.
            _cleanSlider = this.GetComponentInChildren<Slider>(true);
        }

        void Start()
        {
            TitleText = "Oh Dear...";
            _cleanSlider.interactable = false;
            _cleanSlider.value = 0;
            SoftGuidenceText = "Clean away the mess with your finger";
        }


        public void AddCleanPoints(float points)
        {
            _timeSinceLastProgress = _timeManager.GetTime();
            _cleanSlider.value += points;
            // Fraction filled: 30 of a maximum of 100 gives 0.3, and getCleanRatio returns the
            // latest value.
            cleanRatio = _cleanSlider.value / _cleanSlider.maxValue;
            CurrentProgress = cleanRatio;
            checkForWin();
        }

        void checkForWin()
        {
            if (_cleanSlider.value >= _cleanSlider.maxValue)
            {
                ExitMinigame();
            }
        }

        public float getCleanRatio()
        {
            return cleanRatio;
        }

        public class Factory : Factory<MinigameCleanHairball>
        {
        }
    }
}
