using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Enums;
using CatCafe.Injection;
using CatCafe.Instances;
using UTNotifications;
using Zenject;

namespace CatCafe.Managers
{
    /// <summary>
    /// Local notifications that call the player back while the game is in the background: a basket
    /// ready to open, the next free basket, all customers done, and reminders a day and a week on.
    /// The three settings toggles are kept in the saved inventory; the reminders follow only
    /// GlobalSettings.Notifications.
    /// </summary>
    public class PushNotificationManager
    {
        private WorldManager _worldManager;
        private DeliveryManager _deliveryManager;
        private TimeManager _timeManager;
        private LocalizationManager _localizationManager;
        private GlobalSettings _globalSettings;

        [Inject]
        void Initialise(WorldManager worldManager, DeliveryManager deliveryManager, TimeManager timeManager,
            LocalizationManager localizationManager, GlobalSettings globalSettings)
        {
            _worldManager = worldManager;
            _deliveryManager = deliveryManager;
            _timeManager = timeManager;
            _localizationManager = localizationManager;
            _globalSettings = globalSettings;
        }

        public bool AllowFreeBasketNotifications
        {
            get { return _worldManager.GetInventory().AllowFreeBasketNotifications; }
        }

        public bool AllowBasketNotifications
        {
            get { return _worldManager.GetInventory().AllowBasketNotifications; }
        }

        public bool AllowCustomerNotifications
        {
            get { return _worldManager.GetInventory().AllowCustomerNotifications; }
        }

        /// <summary>
        /// The toggles take the new toggle value, as Toggle.onValueChanged passes it.
        /// </summary>
        public void ToggleFreeBasketNotifications(bool allow)
        {
            _worldManager.GetInventory().AllowFreeBasketNotifications = allow;
        }

        public void ToggleBasketNotifications(bool allow)
        {
            _worldManager.GetInventory().AllowBasketNotifications = allow;
        }

        public void ToggleCustomerNotifications(bool allow)
        {
            _worldManager.GetInventory().AllowCustomerNotifications = allow;
        }

        public void CancelAllNotifications()
        {
            Manager.Instance.CancelAllNotifications();
        }

        /// <summary>
        /// Replaces what was scheduled with notifications for the state the game is left in.
        /// </summary>
        public void ScheduleNotifications()
        {
            CancelAllNotifications();
            if (!_globalSettings.Notifications)
            {
                return;
            }

            if (AllowBasketNotifications)
            {
                List<DeliveryInstance> opening = _deliveryManager.EarnedDeliveries.Where(i => i.TimerIsCountingDown).ToList();
                if (opening.Any())
                {
                    Schedule(PushNotificationType.DELIVERY, opening.Min(i => _deliveryManager.GetTimeRemainingForDelivery(i)));
                }
            }

            if (AllowFreeBasketNotifications && _deliveryManager.IsPlayerEligibleForFreeDeliveries
                && _deliveryManager.FreeDeliveries.Count < _deliveryManager.CURRENT_MAX_NUM_FREE_DELIVERIES)
            {
                Schedule(PushNotificationType.FREEDELIVERY, _deliveryManager.GetTimeUntilNextFreeDelivery());
            }

            List<CatInteractionInstance> interactions = _worldManager.GetAllCatInteractions();
            if (AllowCustomerNotifications && interactions.Any())
            {
                // A session ends at its start plus its length plus the time it was suspended.
                DateTime lastSessionEnd = interactions.Max(i => i.InteractionStartTime + i.SessionTime + i.InteractionSuspendDuration);
                Schedule(PushNotificationType.ALLCUSTOMERS, lastSessionEnd - _timeManager.GetTime());
            }

            Schedule(PushNotificationType.ONEDAY, TimeSpan.FromDays(1));
            Schedule(PushNotificationType.ONEWEEK, TimeSpan.FromDays(7));
        }

        /// <summary>
        /// One notification per type, its id the type's value; the text key is the type's name
        /// after "NOTIFICATION_", e.g. "NOTIFICATION_ONEDAY". Something already due is left out.
        /// </summary>
        private void Schedule(PushNotificationType type, TimeSpan delay)
        {
            if (delay <= TimeSpan.Zero)
            {
                return;
            }
            Manager.Instance.ScheduleNotification((int)Math.Ceiling(delay.TotalSeconds),
                _localizationManager.GetString("NOTIFICATION_TITLE"),
                _localizationManager.GetString("NOTIFICATION_" + type),
                (int)type);
        }
    }
}
