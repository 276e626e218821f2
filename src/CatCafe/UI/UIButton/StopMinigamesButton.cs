/*
 * Button action that sets the minigame manager's StopMinigames flag to true. Nothing here ever
 * sets it back to false.
 */
using UnityEngine;
using CatCafe.Managers;
using Zenject;

namespace CatCafe.UI.UIButton
{
    public class StopMinigamesButton : MonoBehaviour 
    {
        private MinigameManager _minigameManager;

        [Inject]
        private void Initialise(MinigameManager minigameManager)
        {
            _minigameManager = minigameManager;
        }

        public void MakeStopMinigames()
        {
            _minigameManager.StopMinigames = true;
        }
    }
}
