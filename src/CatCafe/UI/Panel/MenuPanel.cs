/*
 * Drives the menu's delivery and shop buttons from delivery, world and daily-gift state, and
 * slides the menu's parent off or on screen for snapshot mode. Injection registers the panel for
 * GameStarted and subscribes to delivery, snapshot and FCM events. Awake finds the two buttons and
 * the parent RectTransform. Earned-delivery changes and openings recompute the delivery button
 * state from the world's earned deliveries, and every such recompute also refreshes the shop
 * attention icon. Free-delivery changes, free openings and daily-reward updates refresh only the
 * shop icon.
 */
using CatCafe.Enums;
using CatCafe.Events;
using CatCafe.Interfaces;
using CatCafe.Managers;
using CatCafe.Instances;
using DG.Tweening;
using Runaway.Extensions;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI.Panel
{
	public class MenuPanel : UIBehaviour, IGameStartable
	{
		private DeliveryManager _deliveryManager;
		private WorldManager _worldManager;
		private SnapshotModeManager _snapshotModeManager;
		private FCMManager _fcmManager;

		private DeliveryButton _deliveryButton;
		private ShopButton _shopButton;

		/// <summary>
		/// This acts as a per-call snapshot. ApplyDeliveryInstanceModifiedFeedback fills it when
		/// null and sets it back to null on every path through the loop, so each call reads fresh
		/// data from the world.
		/// </summary>
		private DeliveryInstance[] _lastDeliveryInstancesModified;

		/// <summary>
		/// This is the parent's RectTransform, so ShiftDown and ShiftUp move the whole parent
		/// group, not just this panel.
		/// </summary>
		private RectTransform _rootRect;
		public Vector2 OffscreenPosition;
		public Vector2 OnscreenPosition;
		private const float ANIMATION_DURATION = 0.3f;

		[Inject]
		public void Initialise(DeliveryManager deliveryManager, WorldManager worldManager, StartableManager startableManager, SnapshotModeManager snapshotModeManager, FCMManager fcmManager)
		{
			_deliveryManager = deliveryManager;
			_worldManager = worldManager;
			// Registering here lets the startable manager call GameStarted, which sets the initial
			// delivery and shop icon state.
			startableManager.RegisterForStartup(this);

			_snapshotModeManager = snapshotModeManager;
			_fcmManager = fcmManager;
			
			_deliveryManager.OnEarnedDeliveryStatusModified += ApplyDeliveryInstanceModifiedFeedback;
			_deliveryManager.OnEarnedDeliveryOpened += HandleDeliveryOpened;

			_deliveryManager.OnFreeDeliveryStatusModified += CheckAndUpdateShopIconForDeliveryStatus;
			_deliveryManager.OnFreeDeliveryOpened += HandleFreeDeliveryOpened;

			_snapshotModeManager.OnSnapshotModeEntered += ShiftDown;
			_snapshotModeManager.OnSnapshotModeExited += ShiftUp;

			_fcmManager.OnCurrencyRewardStatusUpdated += HandleFCMCurrencyRewardStatusUpdated;
		}

		private void Awake()
		{
			_deliveryButton = transform.SearchForNamedChild<DeliveryButton>("DeliveryButton");
			_shopButton = transform.SearchForNamedChild<ShopButton>("ShopButton");

			_rootRect = transform.parent.GetComponent<RectTransform>();
		}

		public void GameStarted()
		{
			ApplyDeliveryInstanceModifiedFeedback();

		}

		private void HandleNewDeliveryFeedback()
		{
			ApplyDeliveryInstanceModifiedFeedback();
		}


		public void RefreshDeliveryIcon()
		{
			HandleHeartsModified(null);
		}

		/// <summary>
		/// Picks one button state by priority. The first openable delivery wins and shows arrived.
		/// No deliveries shows queue empty. No timer counting down shows start opening. Otherwise
		/// it shows running. Example: two deliveries, neither openable and one counting down, shows
		/// running. The receipt argument is not read, so RefreshDeliveryIcon can pass null.
		/// </summary>
		private void HandleHeartsModified(TransactionReceiptInstance receipt)
		{
			var deliveries = _worldManager.GetAllEarnedDeliveries().ToArray();
			var atLeastOneTimerRunning = false;
			var allTimersDone = true;
			var allDeliveriesEmpty = true;
			foreach (var delivery in deliveries)
			{
				allDeliveriesEmpty = false;
				if (delivery.IsOpenable)
				{
					_deliveryButton.ShowDeliveryArrived();
					return;
				}

				if (delivery.TimerIsCountingDown)
				{
					atLeastOneTimerRunning = true;
					allTimersDone = false;
				}
			}

			if (allDeliveriesEmpty) // Not sure if this is possible, but feels like a return safeguard.
			{
				_deliveryButton.ShowDeliveryQueueEmpty();
				return;
			}

			if (allTimersDone)
			{
				_deliveryButton.ShowDeliveryStartOpening();
				return;
			}

			if (atLeastOneTimerRunning)
			{
				_deliveryButton.ShowDeliveryRunning();
				return;
			}

			_deliveryButton.ShowDeliveryQueueEmpty();
		}

		public void HandleDeliveryOpened(object sender, DeliveryEventArgs e)
		{
			ApplyDeliveryInstanceModifiedFeedback();
		}

		public void HandleFreeDeliveryOpened(object sender, DeliveryEventArgs e)
		{
			CheckAndUpdateShopIconForDeliveryStatus();
		}

		/// <summary>
		/// Uses the same priority as HandleHeartsModified, with one difference: null entries are
		/// skipped and do not count as deliveries.
		/// </summary>
		private void ApplyDeliveryInstanceModifiedFeedback()
		{
			if (_lastDeliveryInstancesModified == null)
			{
				_lastDeliveryInstancesModified = _worldManager.GetAllEarnedDeliveries().ToArray();
			}

			var atLeastOneTimerRunning = false;
			var allTimersDone = true;
			var allDeliveriesEmpty = true;

			// This runs before any early return, so every delivery recompute also refreshes the
			// shop icon.
			CheckAndUpdateShopIconForDeliveryStatus();

			foreach (var delivery in _lastDeliveryInstancesModified)
			{
				if (delivery == null)
				{
					continue;
				}

				allDeliveriesEmpty = false;

				if (delivery.IsOpenable)
				{
					// If we manage to find a delivery that's openable, we can exit early.
					_lastDeliveryInstancesModified = null;
					_deliveryButton.ShowDeliveryArrived();
					return;
				}

				if (delivery.TimerIsCountingDown)
				{
					atLeastOneTimerRunning = true;
					allTimersDone = false;
				}
			}

			_lastDeliveryInstancesModified = null;

			if (allDeliveriesEmpty) // Not sure if this is possible, but feels like a return safeguard.
			{
				_deliveryButton.ShowDeliveryQueueEmpty();
				return;
			}

			if (allTimersDone)
			{
				_deliveryButton.ShowDeliveryStartOpening();
				return;
			}

			if (atLeastOneTimerRunning)
			{
				_deliveryButton.ShowDeliveryRunning();
				return;
			}

			_deliveryButton.ShowDeliveryQueueEmpty();
		}

		public void HandleFCMCurrencyRewardStatusUpdated(List<ItemInfoInstance> giftItems)
		{
			CheckAndUpdateShopIconForDeliveryStatus();
		}

		private void CheckAndUpdateShopIconForDeliveryStatus()
		{
			bool isPlayerEligible = _deliveryManager.IsPlayerEligibleForFreeDeliveries;
			bool hasGiftDelivery = _deliveryManager.FreeDeliveries.Any();
			bool hasReadyDailyGift = _fcmManager.DailyCurrencyIsAvailable();
			// The && binds tighter than the ||, so the icon shows for an eligible player with at
			// least one free delivery, or whenever the daily currency is ready. Example: not
			// eligible, one free delivery and no daily gift hides the icon.
			_shopButton.ShowDeliveryAttentionIcon(hasGiftDelivery && isPlayerEligible || hasReadyDailyGift);
		}

		private void ShiftDown()
		{
			// Tweens the parent to OffscreenPosition over 0.3 s when snapshot mode starts, and
			// ShiftUp reverses this on exit.
			_rootRect.DOAnchorPos(OffscreenPosition, ANIMATION_DURATION);
		}

		private void ShiftUp()
		{
			_rootRect.DOAnchorPos(OnscreenPosition, ANIMATION_DURATION);
		}
	}
}
