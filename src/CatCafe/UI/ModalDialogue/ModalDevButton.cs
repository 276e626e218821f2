/*
 * Test helper that opens a given number of notification dialogues in a row, each logging whether
 * it was accepted.
 */
using CatCafe.Events;
using CatCafe.Managers;
using UnityEngine;
using Zenject;

namespace CatCafe.UI.ModalDialogue
{
    public class ModalDevButton : MonoBehaviour
    {
        [Inject]
        private ModalDialogueManager _modalDialogueManager = null;

        private void HandleTest(bool accepted)
        {
            Debug.Log(accepted);
        }

        public void MakeMultipleModalDialogues(int amountOfModalDialogues)
        {
            // Dialogue a gets the title "Title: a". A count of zero or less opens none.
            for (int a = 0; a < amountOfModalDialogues; ++a)
            {
                _modalDialogueManager.CreateNotificationDialogue("Title: " + a, "Description: " + a, false, HandleTest, string.Empty);
            }
        }
    }
}
