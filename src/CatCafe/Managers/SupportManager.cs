using System;
using CatCafe.Interfaces;
using UnityEngine;
using Helpshift;
using Zenject;


namespace CatCafe.Managers
{
    //! The support manager handles everything consumer support related like showing the faq page, listening for new messages, etc.
    //! This class is for Android and the API is kept consistent with the iOS class it's based on
    public class SupportManager : MonoBehaviour, IGameStartable
    {
        private StartableManager _startableManager;
        //! The active Helpshift interface
        HelpshiftSdk _help;

        // The URL to the FAQ page
        const string _faqUrl = @"https://helpdesk.example/a/faq";

        //! A delegate definition for the event raised when the number of unread messages is available or has changed    
        public delegate void OnUnreadMessageCountUpdatedHandler(int count);
        //! The event raised when the number of unread messages is available or has changed
        public OnUnreadMessageCountUpdatedHandler OnUnreadMessageCountUpdated;

        // --------------
        // Initialization
        //---------------                
        [Inject]
        void Initialise(StartableManager startableManager)
        {
            _startableManager = startableManager;
            _startableManager.RegisterForStartup(this);
            // An empty handler keeps the delegate non-null so it can be invoked without a null
            // check.
            OnUnreadMessageCountUpdated += HandleUnreadMessageCountUpdatedEmpty;
        }

        void HandleUnreadMessageCountUpdatedEmpty(int count)
        {

        }

        public void LoginPlayer(string playerID)
        {
            Debug.LogWarning("No login on Android yet");
        }

        public void LogoutPlayer()
        {
            Debug.LogWarning("No logout on Android yet");
        }

        //! Opens the FAQ page in the browser.
        public void OpenFAQ()
        {
            Debug.LogWarning("Cannot open Helpshift native FAQ on Android yet, opening in browser instead");

            // Opens in the device browser rather than inside the game.
            Application.OpenURL(_faqUrl);

            // Just drop the unread count notification since we're taking them off to a browser
            OnUnreadMessageCountUpdated(0);
        }

        //! A callback when the unread message count arrives
        /**
        \param count the value of the unread mail count
        */
        public void didReceiveUnreadMessagesCount(string count)
        {
            // Int32.Parse throws on text that is not a whole number, so the event then is not
            // raised.
            var value = Int32.Parse(count);
            OnUnreadMessageCountUpdated(value);
        }

        //! Called when the game is started which we use to check for messages    
        public void GameStarted()
        {
            // start checking for messages.
            CheckForMessages();
        }

        public void CheckForMessages()
        {
            Debug.LogWarning("Cannot check for messages on Android yet");
        }

        public void NotifyQuit()
        {
            Debug.LogWarning("No need to close down helpshift on Android yet");
        }
    }
}
