// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float _seconds;
        float _until = -1f;

        public WaitForSecondsRealtime(float time)
        {
            _seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (_until < 0f)
                {
                    _until = Time.realtimeSinceStartup + _seconds;
                }
                return Time.realtimeSinceStartup < _until;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return _predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool _isDone;

        public bool isDone
        {
            get { return _isDone; }
            internal set
            {
                _isDone = value;
                if (value)
                {
                    progress = 1f;
                    if (completed != null)
                    {
                        completed(this);
                    }
                }
            }
        }

        public float progress { get; internal set; }

        /// <summary>
        /// Nothing in this stub reads this flag, so setting it to false does not hold a load back;
        /// in Unity an asynchronous scene load stops at 0.9 progress and is not activated until the
        /// flag is set to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>
        /// This value is only stored here; Unity uses it to order queued asynchronous operations.
        /// </summary>
        public int priority { get; set; }

        /// <summary>
        /// This is a plain event here, so a handler added after isDone became true is never called;
        /// Unity calls a handler registered after completion straight away.
        /// </summary>
        public event Action<AsyncOperation> completed;
    }

    /// <summary>A running coroutine: a stack of enumerators stepped by the frame loop.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        internal string _methodName;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _waitingOn;
        float _resumeAt;
        int _frameYielded = -1;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _root = routine;
            _stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame
        {
            get { return _waitingOn is WaitForEndOfFrame; }
        }

        internal void Stop()
        {
            _done = true;
            _stack.Clear();
            _owner._coroutines.Remove(this);
        }

        /// <summary>True when the thing this coroutine waits on is over.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (_done)
            {
                return false;
            }
            if (_waitingOn is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            Coroutine other = _waitingOn as Coroutine;
            if (other != null)
            {
                return other._done;
            }
            if (Time.frameCount == _frameYielded)
            {
                return false;
            }
            if (_waitingOn is WaitForSeconds)
            {
                return Time.time >= _resumeAt;
            }
            AsyncOperation op = _waitingOn as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            return true;
        }

        /// <summary>Runs the coroutine until its next yield.</summary>
        internal void Step()
        {
            _waitingOn = null;
            while (!_done)
            {
                if (_stack.Count == 0)
                {
                    Finish();
                    return;
                }
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (_done)
                {
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    continue;
                }
                object current = top.Current;
                _frameYielded = Time.frameCount;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    _stack.Push(nested);
                    continue;
                }
                Coroutine other = current as Coroutine;
                if (other != null && other._done)
                {
                    continue;
                }
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null)
                {
                    _resumeAt = Time.time + wait._seconds;
                }
                _waitingOn = current;
                return;
            }
        }

        void Finish()
        {
            _done = true;
            _stack.Clear();
            _owner._coroutines.Remove(this);
        }
    }
}
