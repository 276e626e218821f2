/*
 * Decides when to ask the player to rate the game, based on the number of adopted cats. Each
 * adoption checks whether the count is exactly a milestone and whether prompting is allowed. If
 * so, the milestone is recorded in inventory and the dialogue waits until MenuManager reports all
 * menus closed. The dialogue has stages: the answer at Start leads to Like or Dislike, and
 * accepting either of those marks the prompt as accepted, which stops all future prompts, then
 * opens the store page or the FAQ.
 */
using CatCafe.Enums;
using CatCafe.Injection;
using CatCafe.UI;
using UnityEngine;

namespace CatCafe.Managers
{
    public class RatePromptManager
    {
        InventoryManager _inventoryManager;
        ModalDialogueManager _modalDialogueManager;
        CatManager _catManager;
        SupportManager _supportManager;
        GlobalSettings _globalSettings;
        MenuManager _menuManager;

        /// <summary>
        /// Adoption counts that can trigger the prompt. Only exact matches count: 4 triggers, 5
        /// does not.
        /// </summary>
        int[] _catMilestones = new int[]
        {
            4,
            10,
            20
        };

        /// <summary>
        /// Set when a milestone is reached and cleared when the dialogue opens, so the prompt never
        /// opens over menus.
        /// </summary>
        bool shouldShowPromptWhenMenusClosed = false;

        [Zenject.Inject]
        void Initialise(InventoryManager inventoryManager, ModalDialogueManager modalDialogueManager, CatManager catManager, SupportManager supportManager, GlobalSettings globalSettings, MenuManager menuManager)
        {
            _inventoryManager = inventoryManager;
            _modalDialogueManager = modalDialogueManager;
            _catManager = catManager;
            _supportManager = supportManager;
            _globalSettings = globalSettings;
            _menuManager = menuManager;

            _menuManager.AllMenusClosed += OnAllMenusClosedHandler;
            _catManager.OnNewCatAdoptedHandler += OnNewCatAdoptedHandler;

        }

        void OnNewCatAdoptedHandler()
        {
            CheckToShowRatePrompt();
        }


        /// <summary>
        /// Skips every check and the menu deferral, and opens the Start stage at once.
        /// </summary>
        public void DebugForceShowRatePrompt()
        {
            _modalDialogueManager.CreateRatePromptDialogue(RatePromptDialogStage.Start, HandleStartDialogueCallback);
        }

        public void CheckToShowRatePrompt()
        {
            int numberOfCats = _catManager.GetAllAdoptedCats().Count;

            if (ShouldShowRatePrompt(numberOfCats))
            {
                ShowRatePrompt(numberOfCats);
            }
        }

        void ShowRatePrompt(int milestone)
        {
            // Recording the milestone stops the same count from triggering twice. After showing at
            // 10, a later check at 10 is rejected, but reaching 20 still triggers.
            _inventoryManager.SetRatePromptProgress(milestone);
            shouldShowPromptWhenMenusClosed = true;
        }

        bool ShouldShowRatePrompt(int numberOfCats)
        {
            //Dont show if its accepted
            if (_inventoryManager.HasAcceptedRatePrompt()) return false;

            //Don't show if the global settings don't want it
            if (_globalSettings.DisableRateGamePopup) return false;

            //Check milestone
            if (IsCatAmountMiletone(numberOfCats) == false) return false;

            //Check if it has shown already
            int alreadyShowedForCat = _inventoryManager.GetRatePromptProgress();
            // Only the latest shown milestone is stored, so a plain equality test is enough.
            if (numberOfCats == alreadyShowedForCat) return false;

            return true;
        }

        void OnAllMenusClosedHandler()
        {
            if (shouldShowPromptWhenMenusClosed)
            {
                _modalDialogueManager.CreateRatePromptDialogue(RatePromptDialogStage.Start, HandleStartDialogueCallback);
                shouldShowPromptWhenMenusClosed = false;
            }
        }

        bool IsCatAmountMiletone(int catAmount)
        {
            foreach (int catMilestone in _catMilestones)
            {
                if (catAmount == catMilestone)
                    return true;
            }

            return false;
        }

        void HandleStartDialogueCallback(bool accepted)
        {
            // Accepting at Start goes to the Like stage; declining goes to Dislike.
            if (accepted)
            {
                _modalDialogueManager.CreateRatePromptDialogue(RatePromptDialogStage.Like, HandleLikeDialogueCallback);
            }
            else
            {
                _modalDialogueManager.CreateRatePromptDialogue(RatePromptDialogStage.Dislike, HandleDislikeDialogueCallback);
            }
        }

        void HandleLikeDialogueCallback(bool accepted)
        {
            if (accepted)
            {
                _inventoryManager.SetHasAcceptedRatePrompt();
                // Opens a store listing built from Application.identifier.
                Application.OpenURL(string.Format("http://market.android.com/details?id={0}", Application.identifier));
            }
        }

        void HandleDislikeDialogueCallback(bool accepted)
        {
            // Declining at either follow-up stage leaves the prompt not accepted, so the next
            // milestone can show it again.
            if (accepted)
            {
                _inventoryManager.SetHasAcceptedRatePrompt();
                _supportManager.OpenFAQ();
            }
        }
    }
}
