// Stand-in for UnityEngine.Events: UnityEvent and UnityAction listeners called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener kept with the event's data, as a scene or prefab stores it: copied (and re-pointed) by Instantiate.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _calls = new List<Delegate>();

        [SerializeField]
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>What the editor does when a listener is set in the inspector: the start's scenes use it.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        /// <summary>Runs the persistent listeners (before the ones added at run time, as Unity does).</summary>
        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target)
                {
                    System.Reflection.MethodInfo method = Array.Find(call.target.GetType().GetMethods(), m => m.Name == call.methodName && m.GetParameters().Length == args.Length)
                        ?? call.target.GetType().GetMethod(call.methodName, Type.EmptyTypes);
                    try
                    {
                        method.Invoke(call.target, method.GetParameters().Length == 0 ? null : args);
                    }
                    catch (System.Reflection.TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
            }
        }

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
            InvokePersistent(new object[0]);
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
            InvokePersistent(new object[] { arg0 });
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
