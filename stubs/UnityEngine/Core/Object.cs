// Stand-in for the Unity engine: UnityEngine.Object (identity, destroyed==null, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;

        int _id = Interlocked.Increment(ref _nextId);
        string _name = "";
        internal bool _destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return _id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            Object o = other as Object;
            if (!ReferenceEquals(other, null) && ReferenceEquals(o, null))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return _id;
        }

        static bool IsDead(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aDead = IsDead(a), bDead = IsDead(b);
            if (aDead || bDead)
            {
                return aDead && bDead;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsDead(o);
        }

        /// <summary>A copy of an asset (texture, sprite...) for Instantiate; components and GameObjects are cloned by Cloner.</summary>
        protected internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy._id = Interlocked.Increment(ref _nextId);
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsDead(obj))
            {
                return;
            }
            if (obj is GameObject || obj is Component)
            {
                EngineHost.QueueDestroy(obj, t);
            }
            else
            {
                // Assets are marked destroyed at once in this stub, unlike Unity, which delays
                // every Destroy until after the current Update loop.
                obj._destroyed = true;
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsDead(obj))
            {
                return;
            }
            EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                // A child object here marks its root to be kept, unlike Unity, which only honours
                // root GameObjects (or components on them) and logs a warning otherwise.
                go.transform.root.gameObject._dontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineHost.ActiveObjects(type))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in EngineHost.ActiveObjects(typeof(T)))
            {
                found.Add((T)o);
            }
            return found.ToArray();
        }
    }
}
