using System;

namespace CatCafe.Events
{
	/// <summary>
	/// Passes on the step to perform once the player has accepted; it is not run here.
	/// </summary>
	public class GDPRAcceptanceRequiredEventArgs : EventArgs
	{
		public GDPRAcceptanceRequiredEventArgs(Action onGDPRAcceptance)
		{
			OnGDPRAcceptance = onGDPRAcceptance;
		}

		/// <summary>
		/// If the player accepts the GDPR, perform this action
		/// </summary>
		/// <value>The on GDPR acceptance.</value>
		public Action OnGDPRAcceptance { get; private set; }
	}
}
