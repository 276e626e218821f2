/*
 * Creates input blockers through the injected factory, forwarding every argument unchanged and in
 * order.
 */
using CatCafe.Managers;
using CatCafe.UI.InputBlocking;
using CatCafe.UI.UIButton;
using Zenject;

namespace CatCafe.UIControllers
{
	public class InputBlockerController
	{
		InputBlocker.Factory _inputBlockerFactory;

		public InputBlockerController()
		{
		}
		[Inject]
		public void Initialise(InputBlocker.Factory inputBlockerFactory)
		{
			_inputBlockerFactory = inputBlockerFactory;
		}

		/// <summary>
		/// By default the blocker blocks everything behind its layer and is visible, does not fade,
		/// is not closed by a tap, and has no dismissal handler.
		/// </summary>
		public InputBlocker CreateInputBlocker(string sortingLayer, int sortOrder, bool blockAllBehindLayer = true, bool fade = false, bool tapToClose = false, OnBlockerDismissedHandler handle = null, bool visible = true)
		{
			return _inputBlockerFactory.Create(sortingLayer, sortOrder, blockAllBehindLayer, fade, tapToClose, handle, visible);
		}
	}
}
