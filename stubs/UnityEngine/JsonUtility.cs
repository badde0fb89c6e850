// Stands in for UnityEngine.JsonUtility: the engine's serialisation rules, handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Auto
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            StringWriter sw = new StringWriter();
            using (JsonTextWriter writer = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                JsonSerializer.Create(settings).Serialize(writer, obj);
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            object obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            try
            {
                JsonConvert.PopulateObject(json, objectToOverwrite, settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // Public fields and [SerializeField] ones of the type and its bases; no properties,
        // dictionaries, readonly, [NonSerialized] or engine object fields.
        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<Type> chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType))
                    .Cast<MemberInfo>()
                    .ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                p.Ignored = false;
                if (p.PropertyType.IsArray || typeof(IList).IsAssignableFrom(p.PropertyType))
                {
                    p.ObjectCreationHandling = ObjectCreationHandling.Replace;
                }
                if (p.PropertyType == typeof(string) || p.PropertyType.IsArray || typeof(IList).IsAssignableFrom(p.PropertyType))
                {
                    // A null field of a serialisable class is written as null here, unlike Unity,
                    // which writes it as an object with default values.
                    p.ValueProvider = new NoNulls(p.ValueProvider, p.PropertyType);
                }
                return p;
            }

            // As the engine writes them, a null string is empty and a null array or list has no items.
            sealed class NoNulls : IValueProvider
            {
                readonly IValueProvider inner;
                readonly Type type;

                public NoNulls(IValueProvider inner, Type type)
                {
                    this.inner = inner;
                    this.type = type;
                }

                public object GetValue(object target)
                {
                    object value = inner.GetValue(target);
                    if (value != null)
                    {
                        return value;
                    }
                    if (type == typeof(string))
                    {
                        return string.Empty;
                    }
                    return type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
                }

                public void SetValue(object target, object value)
                {
                    inner.SetValue(target, value);
                }
            }

            static bool Serializable(Type t)
            {
                if (t.IsArray)
                {
                    return t.GetArrayRank() == 1 && Element(t.GetElementType());
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return Element(t.GetGenericArguments()[0]);
                }
                return Element(t);
            }

            // No collections of collections, as in the engine.
            static bool Element(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                {
                    return true;
                }
                // Fields that hold engine objects are left out here, unlike Unity, which writes
                // them as instance IDs.
                if (typeof(Object).IsAssignableFrom(t) || t.IsArray || t.IsGenericType || t.Assembly == typeof(object).Assembly)
                {
                    return false;
                }
                return t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine";
            }
        }
    }
}
