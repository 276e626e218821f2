// Stand-in for DOTween (DG.Tweening): the DOTween entry points and the hidden component whose Update plays every tween.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Lives on a DontDestroyOnLoad object named [DOTween]; plays the tweens each frame.</summary>
    sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }

        internal IEnumerator WaitWhile(Func<bool> keepWaiting)
        {
            while (keepWaiting())
            {
                yield return null;
            }
        }
    }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static DOTweenComponent _runner;

        /// <summary>The component that plays the tweens, made again if the engine was reset.</summary>
        internal static DOTweenComponent Runner
        {
            get
            {
                EnsureRunner();
                return _runner;
            }
        }

        static void EnsureRunner()
        {
            if (_runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<DOTweenComponent>();
                _tweens.Clear();
            }
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Create(null, duration, () =>
            {
                float start = getter();
                return p => setter(start + (endValue - start) * p);
            });
        }

        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return Create(null, duration, () =>
            {
                long start = getter();
                return p => setter((long)Math.Round(start + (endValue - start) * (double)p));
            });
        }

        /// <summary>Kills the playing tweens that have this target; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int killed = 0;
            foreach (Tween t in _tweens.ToArray())
            {
                if (t.active && t.sequenceParent == null && ReferenceEquals(t.target, targetOrId))
                {
                    t.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }

        internal static Tweener Create(object target, float duration, Func<Action<float>> startup)
        {
            Tweener t = new Tweener(target, duration, startup);
            Add(t);
            return t;
        }

        static void Add(Tween t)
        {
            EnsureRunner();
            _tweens.Add(t);
        }

        /// <summary>A tween placed in a sequence is played by the sequence from then on.</summary>
        internal static void Detach(Tween t)
        {
            _tweens.Remove(t);
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null)
                {
                    continue;
                }
                if (t.TargetGone)
                {
                    t.active = false;
                    continue;
                }
                try
                {
                    t.Advance(dt);
                }
                catch (Exception e)
                {
                    // Safe mode: a tween that fails (e.g. its target went missing) is killed.
                    Debug.LogWarning("DOTween: a tween that failed was killed: " + e);
                    t.active = false;
                }
            }
            _tweens.RemoveAll(t => !t.active);
        }

        /// <summary>Runs a tween callback; an exception in it is logged and the tween goes on, as in safe mode.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }
    }
}
