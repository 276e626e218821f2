using System;
using UPlatform;

namespace CatCafe.Events
{
	public class PlatformSettingsErrorEventArgs : EventArgs
	{
		public PlatformSettingsErrorEventArgs(JsonData data, Action interruptedAction)
		{
			Data = data;
			InterruptedAction = interruptedAction;
		}

		public JsonData Data { get; private set; }

		/// <summary>
		/// The action if the remote error event is ignored
		/// </summary>
		/// <value>The interrupted action.</value>
		public Action InterruptedAction { get; private set; }
	}
}
