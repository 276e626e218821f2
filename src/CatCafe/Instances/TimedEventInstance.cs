/*
 * Stores a timed event's type, active flag, start time and duration so they survive serialization.
 * The DateTime and TimeSpan fields are skipped; their long and double proxies are written before
 * saving and converted back after loading.
 */
using System;
using CatCafe.Enums;

namespace CatCafe.Instances
{
    [Serializable]
    public class TimedEventInstance : ItemInstance
    {
        public TimedEventType EventType;

        public bool IsEventActive;

        [NonSerialized]
        public DateTime EventStartTime;
        public long EventStartTimeProxy;
        
        [NonSerialized]
        public TimeSpan EventDuration;
        public double EventDurationProxy;

        public TimedEventInstance(TimedEventType eventType)
        {
            EventType = eventType;
        }
        
        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            EventStartTime = DateTime.FromBinary(EventStartTimeProxy);
            EventDuration = TimeSpan.FromSeconds(EventDurationProxy);
        }

        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();
            // ToBinary keeps the DateTime's Kind along with its ticks, so a local or UTC start
            // time comes back as the same kind.
            EventStartTimeProxy = EventStartTime.ToBinary();
            // The whole duration is stored in seconds; for example, 90 minutes is saved as 5400.
            EventDurationProxy = EventDuration.TotalSeconds;
        }
    }
}
