// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, the timelines that the frame loop plays.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    /// <summary>
    /// A tween's state. Time is counted in seconds played (loops included, delay excluded); tweens start
    /// on their first update after creation (start values are read then), play by themselves and are
    /// killed once complete, as with DOTween's defaults.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal Ease easeType;
        internal float easeOvershoot = 1.70158f;
        internal float delay;
        internal int loops = 1;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal Sequence sequenceParent;
        internal bool active = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal float elapsedDelay;
        internal float elapsed;

        /// <summary>The length of one loop.</summary>
        internal abstract float Duration { get; }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : Duration * loops; }
        }

        /// <summary>True when the target is an engine object that has been destroyed (DOTween's safe mode kills such tweens).</summary>
        internal bool TargetGone
        {
            get
            {
                UnityEngine.Object o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        /// <summary>Reads the start values.</summary>
        internal abstract void Startup();

        /// <summary>Moves the tween's values from time <paramref name="from"/> to time <paramref name="to"/>.</summary>
        internal abstract void Render(float from, float to);

        /// <summary>Puts the values back where they were at the start (a sequence's restart loop).</summary>
        internal abstract void Rewind();

        /// <summary>The position inside the current loop at a time.</summary>
        internal float LoopPosition(float time)
        {
            float d = Duration;
            if (loops >= 0 && time >= FullDuration)
            {
                return d;
            }
            return d > 0f ? time % d : 0f;
        }

        internal float Eased(float position)
        {
            float d = Duration;
            return d > 0f ? EaseManager.Evaluate(easeType, position / d, easeOvershoot) : 1f;
        }

        /// <summary>Plays a top-level tween on by dt seconds: delay, start, values, OnUpdate, completion.</summary>
        internal void Advance(float dt)
        {
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                {
                    return;
                }
                dt = elapsedDelay - delay;
            }
            StartIfNeeded();
            if (!active)
            {
                return;
            }
            float to = elapsed + dt;
            if (to > FullDuration)
            {
                to = FullDuration;
            }
            Render(elapsed, to);
            elapsed = to;
            if (!active)
            {
                return;
            }
            DOTween.Fire(onUpdate);
            if (active && elapsed >= FullDuration)
            {
                isComplete = true;
                DOTween.Fire(onComplete);
                active = false;
            }
        }

        internal void StartIfNeeded()
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            if (!playedOnce)
            {
                playedOnce = true;
                DOTween.Fire(onStart);
            }
        }

        /// <summary>Jumps to the end (loops included) and fires OnComplete; infinite loops are just stopped.</summary>
        internal void Complete()
        {
            if (!active || loops < 0)
            {
                return;
            }
            StartIfNeeded();
            Render(elapsed, FullDuration);
            elapsed = FullDuration;
            isComplete = true;
            DOTween.Fire(onComplete);
        }
    }

    /// <summary>A tween of one value: it reads the start value on startup and sets the eased value each update.</summary>
    public class Tweener : Tween
    {
        readonly float _duration;
        readonly Func<Action<float>> _startup;
        Action<float> _apply;

        /// <summary><paramref name="startup"/> reads the start value and returns the setter for an eased progress (0 = start, 1 = end).</summary>
        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            _duration = duration;
            _startup = startup;
            easeType = Ease.OutQuad;
        }

        internal override float Duration
        {
            get { return _duration; }
        }

        internal override void Startup()
        {
            _apply = _startup();
        }

        internal override void Render(float from, float to)
        {
            if (_apply != null && !TargetGone)
            {
                _apply(Eased(LoopPosition(to)));
            }
        }

        internal override void Rewind()
        {
            if (_apply != null && !TargetGone)
            {
                _apply(0f);
            }
            elapsed = 0f;
        }
    }

    /// <summary>Tweens, intervals and callbacks placed on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Done;
        }

        readonly List<Item> _items = new List<Item>();
        float _duration;
        internal float lastTweenInsertTime;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal override float Duration
        {
            get { return _duration; }
        }

        internal void DoInsert(float at, Tween t)
        {
            DOTween.Detach(t);
            t.sequenceParent = this;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            lastTweenInsertTime = at;
            _items.Add(new Item { At = at + t.delay, Tween = t });
            _duration = Math.Max(_duration, at + t.delay + t.FullDuration);
        }

        internal void DoAppendInterval(float interval)
        {
            lastTweenInsertTime = _duration;
            _duration += interval;
        }

        internal void DoAppendCallback(TweenCallback callback)
        {
            _items.Add(new Item { At = _duration, Callback = callback });
        }

        internal override void Startup()
        {
        }

        internal override void Render(float from, float to)
        {
            float d = _duration;
            if (d <= 0f)
            {
                RenderAt(0f);
                return;
            }
            int fromLoop = (int)(from / d);
            int toLoop = loops >= 0 && to >= FullDuration ? loops - 1 : (int)(to / d);
            for (; fromLoop < toLoop && active; fromLoop++)
            {
                RenderAt(d);
                Rewind();
            }
            if (active)
            {
                RenderAt(LoopPosition(to));
            }
        }

        /// <summary>Brings every item up to a position of the current loop, in the order they were added.</summary>
        void RenderAt(float position)
        {
            float at = _duration > 0f ? Mathf.Clamp(_duration * Eased(position), 0f, _duration) : 0f;
            for (int i = 0; i < _items.Count && active; i++)
            {
                Item item = _items[i];
                if (item.Done || at < item.At)
                {
                    continue;
                }
                if (item.Callback != null)
                {
                    item.Done = true;
                    DOTween.Fire(item.Callback);
                    continue;
                }
                Tween t = item.Tween;
                if (!t.active)
                {
                    item.Done = true;
                    continue;
                }
                t.StartIfNeeded();
                float local = at - item.At;
                if (local >= t.FullDuration)
                {
                    local = t.FullDuration;
                    item.Done = true;
                }
                t.Render(t.elapsed, local);
                t.elapsed = local;
                DOTween.Fire(t.onUpdate);
                if (item.Done)
                {
                    t.isComplete = true;
                    DOTween.Fire(t.onComplete);
                }
            }
        }

        internal override void Rewind()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                Item item = _items[i];
                item.Done = false;
                if (item.Tween != null && item.Tween.startupDone)
                {
                    item.Tween.isComplete = false;
                    item.Tween.Rewind();
                }
            }
            elapsed = 0f;
        }

        internal void KillChildren()
        {
            foreach (Item item in _items)
            {
                if (item.Tween != null)
                {
                    item.Tween.active = false;
                    Sequence nested = item.Tween as Sequence;
                    if (nested != null)
                    {
                        nested.KillChildren();
                    }
                }
            }
        }
    }
}
