/*
 * Shows the club membership panel behind a HUD-and-world input blocker whose tap dismisses it.
 * Hiding removes the blocker after 0.2 seconds and notifies the panel through OnDismissedHandler.
 */
using CatCafe.Enums;
using CatCafe.Managers;
using CatCafe.UI;
using CatCafe.UI.InputBlocking;
using UnityEngine;
using Zenject;

namespace CatCafe.UIControllers
{
	public class FuristasClubMemberController : UIMenuController
	{
		private FuristasClubMembershipPanel _fcmPanel;
		private InputBlockerManager _inputBlockerManager;

		[Inject]
		private void Initialize(FuristasClubMembershipPanel fcmPanel, InputBlockerManager inputBlockerManager)
		{
			_fcmPanel = fcmPanel;
			_inputBlockerManager = inputBlockerManager;

			SetUIBehaviour(_fcmPanel);
		}

		public override void ShowMenu()
		{
			base.ShowMenu();

			_inputBlockerManager.CreateBlockingLayer(BlockerLayer.HUDandWorld, true, true, this.DismissPanel, true);
		}

		public void DismissPanel()
		{
			this.HideMenu();
		}

		public override void HideMenu()
		{
			// This override has no IsShowing check of its own, so blocker removal and the panel's
			// dismissal handler run on every call.
			base.HideMenu();

			_inputBlockerManager.RemoveBlockingLayer(BlockerLayer.HUDandWorld, 0.2f);
			_fcmPanel.OnDismissedHandler();
		}
	}
}
