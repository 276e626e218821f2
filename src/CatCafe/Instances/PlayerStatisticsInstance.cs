/*
 * Serializable per-event counters stored as a list of event/count pairs and searched linearly by
 * event type. Reading and incrementing both go through a lookup that creates a zero-count entry on
 * first use. Entries are therefore created lazily, and even a read of an unseen event adds one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CatCafe.Instances {

    [Serializable]
    public class PlayerStatisticsInstance {

        public List<TrackedStatisticInstance> TrackedStatistics = new List<TrackedStatisticInstance>();

        public PlayerStatisticsInstance()
        {

        }

        private TrackedStatisticInstance GetTrackedStatisticInstanceForEvent(Enums.TrackedEvent trackedEvent)
        {
            // Returns the first entry for the event in list order, or null if there is none.
            TrackedStatisticInstance trackedStatisticInstance = TrackedStatistics.Where(i => i.TrackedEvent == trackedEvent).FirstOrDefault();

            if (trackedStatisticInstance == null)
            {
                trackedStatisticInstance = new TrackedStatisticInstance(trackedEvent);
                TrackedStatistics.Add(trackedStatisticInstance);
            }

            return trackedStatisticInstance;
        }

        public void IncrementStatistic(Enums.TrackedEvent trackedEvent)
        {
            TrackedStatisticInstance trackedStatisticInstance = GetTrackedStatisticInstanceForEvent(trackedEvent);
            trackedStatisticInstance.IncrementEventCount();
        }

        public int GetStatistic(Enums.TrackedEvent trackedEvent)
        {
            TrackedStatisticInstance trackedStatisticInstance = GetTrackedStatisticInstanceForEvent(trackedEvent);
            // An event that was never incremented reports 0, because the new entry's count starts
            // at the int default.
            return trackedStatisticInstance.EventCount;
        }
    }

    [Serializable]
    public class TrackedStatisticInstance
    {
        public Enums.TrackedEvent TrackedEvent;
        public int EventCount;

        public TrackedStatisticInstance(Enums.TrackedEvent trackedEvent)
        {
            TrackedEvent = trackedEvent;
        }

        /// <summary>
        /// There is no upper bound; past int.MaxValue the count wraps under C#'s default unchecked
        /// arithmetic.
        /// </summary>
        public void IncrementEventCount()
        {
            EventCount++;
        }
    }
}
