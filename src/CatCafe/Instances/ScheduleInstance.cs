/*
 * Serializable record of when various timed events last happened, plus an accumulated cheat time
 * span. Each DateTime is NonSerialized and mirrored in a long proxy converted with ToBinary and
 * FromBinary. The TimeSpan is stored as a double of total seconds. OnBeforeSerialize fills every
 * proxy from its runtime field and OnAfterDeserialize rebuilds every runtime field, so a new
 * timestamp needs a field, a proxy and a line in each callback.
 */
using System;
using UnityEngine;

namespace CatCafe.Instances {

    [Serializable]
    public class ScheduleInstance : ISerializationCallbackReceiver {

        /// <summary>
        /// new DateTime() equals DateTime.MinValue, which each timestamp holds until it is set or
        /// loaded.
        /// </summary>
        [NonSerialized]
        public DateTime LastFreeChestTime = new DateTime();

        [NonSerialized]
        public DateTime LastCustomerDueToFinishNotificationTime = new DateTime();

        [NonSerialized]
        public DateTime LastVIPArrivalTime = new DateTime();

        [NonSerialized]
        public DateTime LastVideoMinigamePlayTime = new DateTime();

        [NonSerialized]
        public DateTime LastUniqueCustomerArrivalTime = new DateTime();

        [NonSerialized]
        public DateTime LastTieredIAPStartTime = new DateTime();

        [NonSerialized]
        public DateTime LastSnapshotIncentivisedShareTime = new DateTime();

        [NonSerialized]
        public TimeSpan TimeCheated = new TimeSpan(0);

        /// <summary>
        /// Stored as seconds; for example, 90 s saves as 90.0 and loads back through FromSeconds.
        /// </summary>
        public double TimeCheatedProxy;

        /// <summary>
        /// Proxy names do not all follow their fields' names (see the VIP and video minigame
        /// pairs), so match each pair by the callback lines, not by name.
        /// </summary>
        public long _lastFreeChestTimeProxy;
        public long _lastCustomerDueToFinishNotificationTimeProxy;
        public long _lastVIPCustomerArrivalTimeProxy;
        public long _lastVideoMinigamePlayTime;
        public long _lastUniqueCustomerArrivalTimeProxy;
        public long _lastTieredIAPStartTimeProxy;
        public long _lastSnapshotIncentivisedShareTimeProxy;

        public void OnAfterDeserialize() {
            LastFreeChestTime = DateTime.FromBinary(_lastFreeChestTimeProxy);
            LastVideoMinigamePlayTime = DateTime.FromBinary(_lastVideoMinigamePlayTime);
            TimeCheated = TimeSpan.FromSeconds(TimeCheatedProxy);
            LastCustomerDueToFinishNotificationTime = DateTime.FromBinary(_lastCustomerDueToFinishNotificationTimeProxy);
            LastVIPArrivalTime = DateTime.FromBinary(_lastVIPCustomerArrivalTimeProxy);
            LastUniqueCustomerArrivalTime = DateTime.FromBinary(_lastUniqueCustomerArrivalTimeProxy);
            LastTieredIAPStartTime = DateTime.FromBinary(_lastTieredIAPStartTimeProxy);
            LastSnapshotIncentivisedShareTime = DateTime.FromBinary(_lastSnapshotIncentivisedShareTimeProxy);
        }

        public void OnBeforeSerialize() {
            _lastFreeChestTimeProxy = LastFreeChestTime.ToBinary();
            _lastVideoMinigamePlayTime = LastVideoMinigamePlayTime.ToBinary();
            TimeCheatedProxy = TimeCheated.TotalSeconds;
            _lastCustomerDueToFinishNotificationTimeProxy = LastCustomerDueToFinishNotificationTime.ToBinary();
            _lastVIPCustomerArrivalTimeProxy = LastVIPArrivalTime.ToBinary();
            _lastUniqueCustomerArrivalTimeProxy = LastUniqueCustomerArrivalTime.ToBinary();
            _lastTieredIAPStartTimeProxy = LastTieredIAPStartTime.ToBinary();
            _lastSnapshotIncentivisedShareTimeProxy = LastSnapshotIncentivisedShareTime.ToBinary();
        }
    }
}
