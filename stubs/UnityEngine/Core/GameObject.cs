// Stand-in for the Unity engine: UnityEngine.GameObject (components, activation, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform _transform;
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        internal bool _asset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            EngineHost.AddRoot(this);
            foreach (Type type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is stored as the tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any integer is stored here, unlike Unity, which only accepts layers 0 to 31 and logs an
        /// error otherwise.
        /// </summary>
        public int layer { get; set; }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf || t._gameObject._asset)
                    {
                        return false;
                    }
                }
                return !_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            EngineHost.ActivationChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                return _transform as RectTransform ?? EngineHost.UpgradeToRectTransform(this);
            }
            // Only the first type named by each RequireComponent is added here, unlike Unity,
            // which also adds the second and third types when they are set.
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (require.m_Type0 != null && GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component._gameObject = this;
            _components.Add(component);
            EngineHost.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in _components)
            {
                if (!c._destroyed && c is T)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go._transform._children.ToArray())
            {
                Collect(child._gameObject, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (t._gameObject.activeInHierarchy)
                {
                    T found = t._gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>()
        {
            List<T> list = new List<T>();
            for (Transform t = _transform; t != null; t = t._parent)
            {
                // Components come from every ancestor, active or not, unlike Unity, whose overload
                // without includeInactive skips inactive GameObjects.
                list.AddRange(t._gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        /// <summary>An active GameObject by name, or by a path of names from a root ("A/B").</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject root in EngineHost.Roots())
            {
                if (!root.activeSelf)
                {
                    continue;
                }
                Transform found = path.Length > 1
                    ? (root.name == path[0] ? root.transform.Find(name.Substring(name.IndexOf('/') + 1)) : null)
                    : FindActiveByName(root.transform, name);
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        static Transform FindActiveByName(Transform t, string name)
        {
            if (!t._gameObject._activeSelf)
            {
                return null;
            }
            if (t.name == name)
            {
                return t;
            }
            foreach (Transform child in t._children)
            {
                Transform found = FindActiveByName(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws; the
            // string is compared as given.
            foreach (GameObject go in EngineHost.ActiveGameObjects())
            {
                if (go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
