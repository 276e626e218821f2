/*
 * Gives other code one component holding the Inspector-assigned modal panels: notification, error,
 * level-up, customer and VIP bios, error viewer, goal helper and first-time dialogues, two
 * rate-prompt stages, snapshot sharing and the currency purchase prompt. Start does nothing.
 */
using UnityEngine;
using CatCafe.UI.RatePrompt;

namespace CatCafe.UI.ModalDialogue
{
	public class ModalDialogueContainer : MonoBehaviour
	{
		public ModalDialoguePanel ModalNotificationDialoguePanel;
		public ModalDialoguePanel ModalErrorDialoguePanel;
		public ModalDialoguePanel ModalLevelUpDialoguePanel;
		public ModalDialoguePanel CustomerBioPanel;
		public ModalDialoguePanel VIPCustomerBioPanel;
        public ModalDialoguePanel ModalErrorViewerDialoguePanel;
        public ModalDialoguePanel ModalGoalHelperDialoguePanel;
        public ModalDialoguePanel FirstTimePlayingDialoguePanel;
        public RatePromptDialog RatePromptDialoguePanel;
        public RatePromptDialog RatePromptDialoguePanelStage2;
        public SnapshotShareDialogue SnapshotShareDialogue;
		public PurchaseMoreCurrencyPrompt PurchaseMoreCurrencyDialogue;

		private void Start()
		{
		}
	}
}
