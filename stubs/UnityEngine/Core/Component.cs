// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (with coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject._transform; }
        }

        public override string name
        {
            get { return _gameObject.name; }
            set { _gameObject.name = value; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return _gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInParent<T>()
        {
            return _gameObject.GetComponentsInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                EngineHost.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _onEnableCalled;
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (this == null)
            {
                // As Unity: a destroyed behaviour can start nothing (its scene went, e.g. a tween's callback came late).
                throw new NullReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            }
            if (!_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            _coroutines.Add(coroutine);
            EngineHost.StartCoroutine(coroutine);
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = null;
            for (Type t = GetType(); method == null && t != null; t = t.BaseType)
            {
                // Only parameterless methods are found here; Unity's string overload can also
                // start a coroutine that takes one argument.
                method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            Coroutine coroutine = StartCoroutine((IEnumerator)method.Invoke(this, null));
            if (coroutine != null)
            {
                coroutine._methodName = methodName;
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine._owner == this)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._root == routine)
                {
                    c.Stop();
                }
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._methodName == methodName)
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                c.Stop();
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
