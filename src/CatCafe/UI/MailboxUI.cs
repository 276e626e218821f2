/*
 * Listens for received mail and shows a notification dialogue containing the item's message.
 */
using Zenject;
using CatCafe.Managers;
using CatCafe.Events;

namespace CatCafe.UI
{
    public class MailboxUI 
    {
        const string MAIL_ITEM_RECEIVED_TITLE_KEY = "MAIL_RECEIVED_TITLE";

        MailboxManager _mailboxManager;
        ModalDialogueManager _modalDialogueManager;

        [Inject]
        void Initialize(MailboxManager mailboxManager, ModalDialogueManager modalDialogueManager)
        {
            this._mailboxManager = mailboxManager;
            this._modalDialogueManager = modalDialogueManager;
            // Subscribed at injection, and this class never unsubscribes.
            mailboxManager.OnMailItemReceived += _mailboxManager_OnMailItemReceived;
        }

        void _mailboxManager_OnMailItemReceived(object sender, MailboxItemReceivedEventArgs e)
        {
            // Only Admin mail produces a dialogue, and it uses the Notification type.
            if(e.MailType == (int)MailTypes.Admin)
            {
                _modalDialogueManager.CreateModalDialogueWithTitleAndDescriptionAndDeniability("You've got mail!", e.Message, false, Enums.ModalDialogueType.Notification, null, string.Empty, 0.2f);
            }
        }
    }
}
