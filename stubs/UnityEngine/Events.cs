// Stand-in for UnityEngine.Events: UnityEvent and UnityAction listeners called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _calls = new List<Delegate>();

        public void RemoveAllListeners()
        {
            _calls.Clear();
        }

        internal void Add(Delegate call)
        {
            _calls.Add(call);
        }

        // Removes every registration of that method on that target, as Unity does.
        internal void Remove(Delegate call)
        {
            _calls.RemoveAll(c => c.Equals(call));
        }

        // Listeners added or removed while the event runs take part from the next call on.
        internal Delegate[] Calls()
        {
            return _calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
