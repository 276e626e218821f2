using System;
using UPlatform;

namespace CatCafe.Events
{
    /// <summary>
    /// Holds the failed login reply and the step to resume afterwards.
    /// </summary>
    public class LoginErrorEventArgs : EventArgs
    {
        public LoginErrorEventArgs(LoginData loginData, Action interruptedAction)
        {
            LoginData = loginData;
            InterruptedAction = interruptedAction;
        }

        public LoginData LoginData { get; private set; }

        /// <summary>
        /// The action if the login event is ignored
        /// </summary>
		/// <value>The interrupted action.</value>
        public Action InterruptedAction { get; private set; }
    }
}
