// Stand-in for UnityEngine.JsonUtility on Newtonsoft.Json, with Unity's field rules and ISerializationCallbackReceiver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            StringWriter text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                _depth = 0;
                JsonSerializer.Create(Settings).Serialize(writer, obj);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            // Malformed JSON throws Newtonsoft's JsonReaderException here, and an array or
            // primitive T is read as Newtonsoft reads it, whereas Unity throws ArgumentException
            // in both cases; a catch written for ArgumentException will not see these errors.
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
        }

        // Unity's rules: public fields and [SerializeField] fields, neither static, readonly nor
        // [NonSerialized], of a type Unity can serialize; properties never.
        private class UnityFieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                HashSet<string> names = new HashSet<string>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (t.IsClass && t.Namespace == "UnityEngine")
                    {
                        break;
                    }
                    List<MemberInfo> own = new List<MemberInfo>();
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), true);
                        if (marked && !f.IsNotSerialized && !f.IsInitOnly && IsSerializable(f.FieldType) && names.Add(f.Name))
                        {
                            own.Add(f);
                        }
                    }
                    members.InsertRange(0, own);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.ValueProvider = new NullToEmpty(property.ValueProvider, ((FieldInfo)member).FieldType);
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.OnSerializingCallbacks.Add((o, context) => _depth++);
                contract.OnSerializedCallbacks.Add((o, context) => _depth--);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            private static bool IsSerializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                {
                    return true;
                }
                Type element = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
                    : (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null);
                if (element != null)
                {
                    return !element.IsArray && !(element.IsGenericType && element.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(element);
                }
                if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.")))
                {
                    return false;
                }
                if (t.Namespace == "UnityEngine")
                {
                    return t.IsValueType;
                }
                // A field whose type derives from UnityEngine.Object is dropped here, while
                // Unity's JsonUtility writes such a reference as an object holding its instanceID.
                return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                    && t.IsDefined(typeof(SerializableAttribute), false);
            }
        }

        // How deep the object being written sits; Unity stops at 10 levels.
        [ThreadStatic]
        private static int _depth;

        // Unity writes a null string as "", a null array or list as [] and a null class as its
        // default instance (down to its depth limit).
        private class NullToEmpty : IValueProvider
        {
            private readonly IValueProvider _inner;
            private readonly Type _type;

            public NullToEmpty(IValueProvider inner, Type type)
            {
                _inner = inner;
                _type = type;
            }

            public object GetValue(object target)
            {
                object value = _inner.GetValue(target);
                if (value != null)
                {
                    return value;
                }
                if (_type == typeof(string))
                {
                    return "";
                }
                if (_type.IsArray)
                {
                    return Array.CreateInstance(_type.GetElementType(), 0);
                }
                if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return Activator.CreateInstance(_type);
                }
                return _depth < 10 && _type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(_type) : null;
            }

            public void SetValue(object target, object value)
            {
                _inner.SetValue(target, value);
            }
        }
    }
}
