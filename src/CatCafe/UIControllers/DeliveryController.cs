/*
 * Controls the delivery container and a separate reward panel. The delivery manager's earned and
 * free delivery-opened events both lead to ShowRewards, which records the delivery instance and
 * shows the reward container. HideRewards hides the panel, clears the record and invokes
 * OnRewardPanelClosed. RewardsShowing is true exactly while a delivery is recorded.
 */
using CatCafe.Hub;
using CatCafe.Managers;
using CatCafe.UI.Delivery;
using UnityEngine;

namespace CatCafe.UIControllers
{
	public class DeliveryController : UIMenuController
	{
		private DeliveryContainer _deliveryContainer;
		private DeliveryManager _deliveryManager;

		private DeliveryRewardContainer _deliveryRewardContainer;
		public Instances.DeliveryInstance CurrentDeliveryReward { get; private set; }
		public bool RewardsShowing { get { return !(CurrentDeliveryReward == null); } }
		public delegate void RewardPanelClosed();
		public RewardPanelClosed OnRewardPanelClosed;

		[Zenject.Inject]
		public void Initialise(DeliveryContainer deliveryContainer, BackButtonManager backButtonManager, DeliveryManager deliveryManager, DeliveryRewardContainer deliveryRewardContainer)
		{
			_deliveryContainer = deliveryContainer;
			SetUIBehaviour(_deliveryContainer);

			_deliveryManager = deliveryManager;

			_deliveryRewardContainer = deliveryRewardContainer;

			// Both delivery kinds share one handler, so the reward panel behaves the same for
			// earned and free deliveries; OnDestroy detaches both.
			_deliveryManager.OnEarnedDeliveryOpened += _deliveryManager_OnDeliveryOpened;
			_deliveryManager.OnFreeDeliveryOpened += _deliveryManager_OnDeliveryOpened;

		}

		void _deliveryManager_OnDeliveryOpened(object sender, Events.DeliveryEventArgs e)
		{
			ShowRewards(e);
		}

        private void OnDestroy()
        {
			_deliveryManager.OnEarnedDeliveryOpened -= _deliveryManager_OnDeliveryOpened;
			_deliveryManager.OnFreeDeliveryOpened -= _deliveryManager_OnDeliveryOpened;
        }

        public override void ShowMenu()
		{
			base.ShowMenu();
			_deliveryContainer.UpdateHappyHint();
			_deliveryContainer.StopAllCoroutines();
			_deliveryContainer.StartCoroutine(_deliveryContainer.AnimateIn());
		}

		public override void HideMenu()
		{
			// Animates out only when showing and active; Hide skips this animation and calls the
			// base hide directly.
			if (this.IsShowing && _deliveryContainer.gameObject.activeSelf)
			{
				_deliveryContainer.StopAllCoroutines();
				_deliveryContainer.StartCoroutine(_deliveryContainer.AnimateOut(this));
			}
		}

		public void ShowRewards(Events.DeliveryEventArgs deliveryArgs)
		{
			this.CurrentDeliveryReward = deliveryArgs.DeliveryInstance;
			_deliveryRewardContainer.Show(deliveryArgs);
		}

		public void HideRewards()
		{
			_deliveryRewardContainer.Hide();
			// Cleared before OnRewardPanelClosed runs, so listeners already see RewardsShowing as
			// false.
			this.CurrentDeliveryReward = null;
			OnRewardPanelClosed();
		}

		public override void Hide()
		{
			base.HideMenu();
		}
	}
}
