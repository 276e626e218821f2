/*
 * Carries the UserData response of a failed persistence call, typed to this game's WorldInstance
 * and CatCafePublicData, together with the action that the failure interrupted.
 */
using CatCafe.Data;
using CatCafe.Instances;
using System;
using UPlatform;

namespace CatCafe.Events
{
    public class PersistenceErrorEventArgs : EventArgs
    {
        public PersistenceErrorEventArgs(UserData<WorldInstance, CatCafePublicData> userData, Action interruptedAction)
        {
            UserData = userData;
            InterruptedAction = interruptedAction;
        }

        public UserData<WorldInstance, CatCafePublicData> UserData { get; private set; }

        /// <summary>
        /// The action that was interrupted by the persistence error
        /// </summary>
        public Action InterruptedAction { get; private set; }
    }
}
