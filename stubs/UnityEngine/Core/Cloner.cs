// Stand-in for the Unity engine's Instantiate: clones a GameObject hierarchy with its components and serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Copies what Unity's serializer would: public and [SerializeField] fields of serializable types;
    /// references to objects inside the cloned hierarchy are pointed at their copies.
    /// </summary>
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (source == null)
            {
                return original.CloneAsset();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneObjects(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map);
                }
            }
            Transform t = clone.transform;
            if (parent != null)
            {
                if (position.HasValue)
                {
                    t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (worldSpace)
                {
                    t.SetParent(parent, true);
                }
                else
                {
                    t.SetParent(parent, false);
                }
            }
            else if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            EngineHost.ActivationChanged(clone, false);
            return original is GameObject ? clone : map[original];
        }

        /// <summary>Creates the copies of the GameObjects and components, without lifecycle messages.</summary>
        static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy._activeSelf = source._activeSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (source._transform is RectTransform)
            {
                EngineHost.UpgradeToRectTransform(copy);
            }
            RectTransform rect = copy._transform as RectTransform;
            if (rect != null)
            {
                rect.CopyFrom(source._transform);
            }
            copy._transform._localPosition = source._transform._localPosition;
            copy._transform._localRotation = source._transform._localRotation;
            copy._transform._localScale = source._transform._localScale;
            map[source] = copy;
            map[source._transform] = copy._transform;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc._gameObject = copy;
                copy._components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source._transform._children)
            {
                GameObject childCopy = CloneObjects(child._gameObject, map);
                EngineHost.RemoveRoot(childCopy);
                childCopy._transform._parent = copy._transform;
                copy._transform._children.Add(childCopy._transform);
            }
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            Behaviour b = from as Behaviour;
            if (b != null)
            {
                ((Behaviour)to)._enabled = b._enabled;
            }
            foreach (FieldInfo field in Fields(from.GetType()))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
        }

        /// <summary>
        /// Plain objects are copied to any depth here; Unity's serializer stops at ten levels of
        /// nesting.
        /// </summary>
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field stays null here; Unity's serializer gives a null field of a plain
            // serializable class a new instance.
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if (unityObject != null)
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map));
                }
                return list;
            }
            if (type.IsValueType)
            {
                return value;
            }
            // Unity's serializer makes an object without a default constructor uninitialized.
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, instance, map);
            return instance;
        }

        /// <summary>
        /// The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized],
        /// of a serializable type. The engine's own base classes keep their state out of this.
        /// </summary>
        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (_fields.TryGetValue(type, out fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true) && !IsStandIn(t))
                    {
                        continue;
                    }
                    if (IsSerializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            _fields[type] = fields;
            return fields;
        }

        /// <summary>The stand-ins of the engine and libraries keep their state in private fields that Unity would serialize.</summary>
        static bool IsStandIn(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns.StartsWith("Spine");
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(type.GetGenericArguments()[0]);
            }
            if (type.IsInterface || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType)
            {
                return false;
            }
            string ns = type.Namespace ?? "";
            return type.IsSerializable || (type.IsValueType && ns.StartsWith("UnityEngine"));
        }
    }
}
