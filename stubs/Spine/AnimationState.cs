// Stand-in for the Spine runtime (namespace Spine): AnimationState, its tracks of queued TrackEntry objects and their Complete/End events, timed by the animations' durations.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get; private set; }

        /// <summary>Held only: mixes are not played (no pose), a queued entry starts when its delay is reached.</summary>
        public float DefaultMix { get; set; }
    }

    public class TrackEntry
    {
        internal readonly int trackIndex;
        internal readonly Animation animation;
        internal bool loop;
        internal float delay;
        internal TrackEntry next;
        internal bool completeFired;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            this.trackIndex = trackIndex;
            this.animation = animation;
            this.loop = loop;
        }

        public Animation Animation
        {
            get { return animation; }
        }

        public int TrackIndex
        {
            get { return trackIndex; }
        }

        /// <summary>Seconds this entry has played (after its delay).</summary>
        public float TrackTime { get; set; }

        /// <summary>Fired each time the animation reaches its end (every loop when looping).</summary>
        public event AnimationState.TrackEntryDelegate Complete;

        /// <summary>Fired when the entry is replaced or the next queued entry starts.</summary>
        public event AnimationState.TrackEntryDelegate End;

        internal void OnComplete()
        {
            if (Complete != null)
            {
                Complete(this);
            }
        }

        internal void OnEnd()
        {
            if (End != null)
            {
                End(this);
            }
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        readonly AnimationStateData _data;
        readonly List<TrackEntry> _tracks = new List<TrackEntry>();
        readonly List<KeyValuePair<TrackEntry, bool>> _events = new List<KeyValuePair<TrackEntry, bool>>();
        bool _draining;

        public AnimationState(AnimationStateData data)
        {
            _data = data;
            TimeScale = 1f;
        }

        public AnimationStateData Data
        {
            get { return _data; }
        }

        public float TimeScale { get; set; }

        public event TrackEntryDelegate Complete;

        public event TrackEntryDelegate End;

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        /// <summary>Plays an animation on a track at once: the current entry ends and the queue is dropped.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(trackIndex, _data.SkeletonData.FindAnimation(animationName), loop);
            TrackEntry current = GetCurrent(trackIndex);
            SetCurrent(trackIndex, entry);
            if (current != null)
            {
                current.next = null;
                _events.Add(new KeyValuePair<TrackEntry, bool>(current, false));
                Drain();
            }
            return entry;
        }

        /// <summary>
        /// Queues an animation after the last entry of a track. A delay above 0 is counted from the start of the
        /// entry before it; 0 or less means when that entry ends (its duration, or the end of its current loop)
        /// plus the delay. On an empty track it starts after the delay.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry(trackIndex, _data.SkeletonData.FindAnimation(animationName), loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                entry.delay = delay;
                return entry;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            last.next = entry;
            if (delay <= 0f)
            {
                float duration = last.animation.Duration;
                if (duration > 0f)
                {
                    delay += last.loop ? duration * (1 + (int)(last.TrackTime / duration)) : System.Math.Max(duration, last.TrackTime);
                }
                else
                {
                    delay = last.TrackTime;
                }
            }
            entry.delay = delay;
            return entry;
        }

        /// <summary>Plays every track on by delta seconds (times TimeScale), firing Complete and End as entries finish.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < _tracks.Count; i++)
            {
                TrackEntry current = _tracks[i];
                if (current == null)
                {
                    continue;
                }
                float step = delta;
                if (current.delay > 0f)
                {
                    current.delay -= step;
                    if (current.delay > 0f)
                    {
                        continue;
                    }
                    step = -current.delay;
                    current.delay = 0f;
                }
                Advance(i, current, step);
            }
            Drain();
        }

        void Advance(int trackIndex, TrackEntry entry, float step)
        {
            while (true)
            {
                float before = entry.TrackTime;
                entry.TrackTime += step;
                float duration = entry.animation.Duration;
                bool complete = entry.loop
                    ? duration > 0f && (int)(entry.TrackTime / duration) > (int)(before / duration)
                    : !entry.completeFired && entry.TrackTime >= duration;
                if (complete)
                {
                    entry.completeFired = true;
                    _events.Add(new KeyValuePair<TrackEntry, bool>(entry, true));
                }
                TrackEntry next = entry.next;
                if (next == null || entry.TrackTime < next.delay)
                {
                    return;
                }
                step = entry.TrackTime - next.delay;
                next.delay = 0f;
                SetCurrent(trackIndex, next);
                _events.Add(new KeyValuePair<TrackEntry, bool>(entry, false));
                entry = next;
            }
        }

        void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (_tracks.Count <= trackIndex)
            {
                _tracks.Add(null);
            }
            _tracks[trackIndex] = entry;
        }

        /// <summary>
        /// Fires the queued Complete/End events in order, each to the entry's listeners and then the state's, as Spine
        /// does after an update; events that listeners cause (by setting animations) are fired after them.
        /// </summary>
        void Drain()
        {
            if (_draining)
            {
                return;
            }
            _draining = true;
            try
            {
                for (int i = 0; i < _events.Count; i++)
                {
                    TrackEntry entry = _events[i].Key;
                    if (_events[i].Value)
                    {
                        entry.OnComplete();
                        if (Complete != null)
                        {
                            Complete(entry);
                        }
                    }
                    else
                    {
                        entry.OnEnd();
                        if (End != null)
                        {
                            End(entry);
                        }
                    }
                }
            }
            finally
            {
                _events.Clear();
                _draining = false;
            }
        }
    }
}
