/*
 * Fetches the player's mailbox through the platform server and handles each Admin item by granting
 * its item, raising OnMailItemReceived and marking it read on the server. Results arrive through
 * callbacks, and failures of the fetch or of any mark-as-read are raised as events rather than
 * thrown.
 */
using System;
using UnityEngine;
using Zenject;
using CatCafe.Events;
using UPlatform;

namespace CatCafe.Managers
{
    public class MailboxManager 
    {
        /// <summary>
        /// An item whose data equals this key grants nothing, but it is still announced and marked
        /// read.
        /// </summary>
        private const string NO_ITEM_KEY = "N";

        public event EventHandler<MailboxItemReceivedEventArgs> OnMailItemReceived;
        public event EventHandler<CheckMailboxErrorEventArgs> OnErrorDuringCheckMail;
        public event EventHandler<RemoteErrorEventArgs<EmptyData>> OnErrorDuringMarkMailAsRead;

        PlatformServer<Instances.WorldInstance, Data.CatCafePublicData> _platformServer;
        ItemManager _itemManager;

        [Inject]
        void Initialize(PlatformServer<Instances.WorldInstance, Data.CatCafePublicData> platformServer, ItemManager itemManager)
        {
            _platformServer = platformServer;
            _itemManager = itemManager;
        }

        public void CheckForMail()
        {
            _platformServer.CheckMailbox(HandleCheckMailboxComplete);
        }

        void HandleCheckMailboxComplete(MailboxData mailboxData)
        {
            // An error aborts the whole batch, so no item is granted or marked read.
            if (mailboxData.HasErrors())
            {
                OnErrorDuringCheckMail?.Invoke(this, new CheckMailboxErrorEventArgs(mailboxData));
                return;
            }

            foreach (MailItem mailItem in mailboxData.mailItems)
            {
                MailTypes mailType = (MailTypes)mailItem.data.mailType;
                // Types other than Admin fall through the switch and are not marked read.
                switch (mailType)
                {
                    case MailTypes.Admin:
                        HandleAdminMailType(mailItem);
                        break;
                }
            }
        }

        void HandleAdminMailType(MailItem mailItem)
        {
            int id = mailItem.id;
            string data = mailItem.data.data;
            int amount = mailItem.data.amount;

            if (data != NO_ITEM_KEY)
            {
                // Grants through a combined string: data "X" with amount 5 becomes "X:5".
                _itemManager.GiveItem(data + ":" + amount);
            }

            OnMailItemReceived?.Invoke(this, new MailboxItemReceivedEventArgs(mailItem));
            // Each item gets its own server call and callback.
            _platformServer.MarkAsRead(id, HandleMarkAsReadComplete);
        }

        void HandleMarkAsReadComplete(EmptyData data)
        {
            if (data.HasErrors())
            {
                Debug.Log("Marking mailbox as read has errors!");
                OnErrorDuringMarkMailAsRead?.Invoke(this, new RemoteErrorEventArgs<EmptyData>(data));
            }
        }
    }
}
