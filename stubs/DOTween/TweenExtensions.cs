// Stand-in for DOTween (DG.Tweening): the settings, sequence-building and control methods on tweens.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.easeType = ease;
            t.easeOvershoot = overshoot;
            return t;
        }

        /// <summary>Sets what DOKill and DOTween.Kill look for on this tween.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>Number of plays; -1 repeats forever. Each loop restarts from the beginning.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Adds a tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.DoInsert(s.Duration, t);
            return s;
        }

        /// <summary>Adds a tween at the start time of the last tween or interval added.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.DoInsert(s.lastTweenInsertTime, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.DoInsert(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.DoAppendInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.DoAppendCallback(callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens play by themselves from their creation; this only returns the tween.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        /// <summary>Stops the tween (first jumping to its end and firing OnComplete when <paramref name="complete"/>).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            // A tween that was never made is ignored, as DOTween does.
            if (t == null || !t.active)
            {
                return;
            }
            if (complete)
            {
                t.Complete();
            }
            t.active = false;
            Sequence s = t as Sequence;
            if (s != null)
            {
                s.KillChildren();
            }
        }

        /// <summary>For a coroutine: waits until the tween is complete or killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return DOTween.Runner.StartCoroutine(DOTween.Runner.WaitWhile(() => t.active && !t.isComplete));
        }

        /// <summary>For a coroutine: waits until the tween has played this many seconds (loops included, delay excluded), or is killed.</summary>
        public static YieldInstruction WaitForPosition(this Tween t, float position)
        {
            return DOTween.Runner.StartCoroutine(DOTween.Runner.WaitWhile(() => t.active && t.elapsed < position));
        }
    }
}
