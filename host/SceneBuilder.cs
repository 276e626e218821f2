// The start's scene building: GameObjects made in code from short specs, in place of Unity's scene files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Builds hierarchies from specs, one object a line: "Path/Of/Child: Type Type". Intermediate objects are
    /// made as needed; a type is named by its short name, or its full name where the short one is shared.
    /// </summary>
    public static class SceneBuilder
    {
        static Dictionary<string, Type> _types;

        /// <summary>A component type by short or full name; where a short name is shared, the game's own type wins.</summary>
        public static Type TypeNamed(string name)
        {
            if (_types == null)
            {
                _types = new Dictionary<string, Type>();
                foreach (Type t in typeof(SceneBuilder).Assembly.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t)))
                {
                    _types[t.FullName.Replace('+', '.')] = t;
                    Type other;
                    if (!_types.TryGetValue(t.Name, out other) || (other.Namespace ?? "").StartsWith("UnityEngine"))
                    {
                        _types[t.Name] = t;
                    }
                }
            }
            Type type;
            if (!_types.TryGetValue(name, out type))
            {
                throw new ArgumentException("No component type named " + name);
            }
            return type;
        }

        /// <summary>A new GameObject under parent (or a root) carrying the components, RectTransform first if asked.</summary>
        public static GameObject Object(Transform parent, string name, params Type[] components)
        {
            GameObject go = parent is RectTransform || IsUI(components) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && go.GetComponent(type) == null)
                {
                    go.AddComponent(type);
                }
            }
            return go;
        }

        static bool IsUI(Type[] components)
        {
            return components.Any(c => c == typeof(RectTransform) || c.GetCustomAttributes(typeof(RequireComponent), true)
                .Cast<RequireComponent>().Any(r => r.m_Type0 == typeof(RectTransform)));
        }

        /// <summary>An asset GameObject, like a prefab in a Unity project: never active itself, copied by Instantiate.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            GameObject go = IsUI(components) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.SetActive(false);
            EngineHost.MakeAsset(go);
            go.SetActive(true);
            foreach (Type type in components)
            {
                if (go.GetComponent(type) == null)
                {
                    go.AddComponent(type);
                }
            }
            return go;
        }

        public static T Object<T>(Transform parent, string name, params Type[] more) where T : Component
        {
            return Object(parent, name, new[] { typeof(T) }.Concat(more).ToArray()).GetComponent<T>();
        }

        /// <summary>Finds or makes the object at a path below root ("." is root itself).</summary>
        public static GameObject Path(Transform root, string path)
        {
            Transform current = root;
            foreach (string part in path.Split('/').Where(p => p != "."))
            {
                Transform next = current.Find(part);
                current = next != null ? next : Object(current, part).transform;
            }
            return current.gameObject;
        }

        /// <summary>Adds the objects and components of a spec below root.</summary>
        public static void Children(Transform root, string spec)
        {
            // A component that needs a RectTransform replaces the object's Transform, so the root is found anew each line.
            GameObject rootObject = root.gameObject;
            foreach (string raw in spec.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] parts = line.Split(new[] { ':' }, 2);
                GameObject go = Path(rootObject.transform, parts[0].Trim());
                string types = parts.Length > 1 ? parts[1] : "";
                foreach (string typeName in types.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Type type = TypeNamed(typeName);
                    if (type == typeof(RectTransform) || type.IsAbstract)
                    {
                        go.AddComponent<RectTransform>();
                    }
                    else if (go.GetComponent(type) == null)
                    {
                        go.AddComponent(type);
                    }
                }
            }
        }

        /// <summary>
        /// Gives an object, and every object below it, the children and components that the code of its components
        /// looks up (SceneSpecs), for each component class and its base classes.
        /// </summary>
        public static void Dress(GameObject go)
        {
            Dress(go, new HashSet<KeyValuePair<GameObject, string>>(), 0);
        }

        static void Dress(GameObject go, HashSet<KeyValuePair<GameObject, string>> done, int depth)
        {
            if (depth > 16)
            {
                return;
            }
            bool added = true;
            while (added)
            {
                added = false;
                foreach (Component component in go.GetComponents<Component>())
                {
                    for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        string spec;
                        if (SceneSpecs.Children.TryGetValue(t.Name, out spec) && done.Add(new KeyValuePair<GameObject, string>(go, t.Name)))
                        {
                            Children(go.transform, spec);
                            added = true;
                        }
                    }
                }
            }
            foreach (Transform child in go.transform)
            {
                Dress(child.gameObject, done, depth + 1);
            }
        }

        /// <summary>
        /// What loading a scene or prefab file gives the game's serialized fields that the file leaves empty: an
        /// empty string, list or array, or a new instance of a serializable class (a UnityEvent among them); and a UI
        /// object's box collider the size the editor gave it.
        /// </summary>
        public static void Deserialize(GameObject go)
        {
            foreach (Component component in go.GetComponents<Component>())
            {
                Defaults(component, 0);
            }
            foreach (Transform child in go.transform)
            {
                Deserialize(child.gameObject);
            }
        }

        static void Defaults(object target, int depth)
        {
            // A box collider added to a UI object in the editor takes the object's rect.
            BoxCollider2D box = target as BoxCollider2D;
            RectTransform rect = box != null ? box.transform as RectTransform : null;
            if (rect != null && box.size == Vector2.one)
            {
                box.size = rect.rect.size;
            }
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object) && !(t.Namespace ?? "").StartsWith("UnityEngine"); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) || f.GetValue(target) != null)
                    {
                        continue;
                    }
                    Type type = f.FieldType;
                    if (type == typeof(string))
                    {
                        f.SetValue(target, "");
                    }
                    else if (type.IsArray)
                    {
                        f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(target, Activator.CreateInstance(type));
                    }
                    else if (depth < 7 && type.IsClass && type.IsSerializable && !type.IsAbstract && !type.IsGenericType
                        && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type))
                    {
                        object value = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                            ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                        Defaults(value, depth + 1);
                        f.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gives each public field of an installer whose type is a component a new object named like the field
        /// carrying that component; the names in prefabs become assets instead (never active). Where the
        /// installer's [Header] says so, the object is a canvas of its own ("UI Canvases") or goes under uiParent
        /// (the other "UI ..." and "Minigame ..." groups); the rest are root objects.
        /// </summary>
        public static void Fill(MonoBehaviour installer, ICollection<string> prefabs, Transform uiParent = null)
        {
            string header = "";
            foreach (FieldInfo field in installer.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).OrderBy(f => f.MetadataToken))
            {
                HeaderAttribute attribute = (HeaderAttribute)field.GetCustomAttribute(typeof(HeaderAttribute));
                header = attribute != null ? attribute.header : header;
                if (field.GetValue(installer) as UnityEngine.Object
                    || (field.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(field.FieldType)))
                {
                    continue;
                }
                Type[] components = field.FieldType == typeof(GameObject) ? new Type[0] : new[] { field.FieldType };
                GameObject go;
                if (prefabs.Contains(field.Name))
                {
                    go = Prefab(field.Name, components);
                }
                else if (header == "UI Canvases")
                {
                    go = Object(null, field.Name, components.Concat(new[] { typeof(Canvas), typeof(RectTransform) }).ToArray());
                }
                else
                {
                    bool ui = header.StartsWith("UI") || header.StartsWith("Minigame");
                    go = Object(ui ? uiParent : null, field.Name, components);
                }
                field.SetValue(installer, components.Length == 0 ? (object)go : go.GetComponent(components[0]));
            }
        }
    }
}
