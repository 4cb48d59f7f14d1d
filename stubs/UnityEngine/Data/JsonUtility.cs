// Stand-in for UnityEngine.JsonUtility (Unity engine) on Newtonsoft.Json with Unity's serializer rules:
// fields only (public or [SerializeField]) of the object and nested [Serializable] types, lists, arrays,
// Unity structs, enums as numbers; missing keys keep initializers; nulls are written and read as empty.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializer Serializer = new JsonSerializer
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateParseHandling = DateParseHandling.None,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            Culture = CultureInfo.InvariantCulture,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using (var text = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                    Serializer.Serialize(writer, obj);
                return text.ToString();
            }
        }

        /// <summary>
        /// Any JSON that Newtonsoft can read into T is accepted here, including a top-level array
        /// or a bare number. Unity's JsonUtility throws an ArgumentException unless the JSON is an
        /// object.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                    return Serializer.Deserialize<T>(reader);
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        private sealed class UnityContractResolver : DefaultContractResolver
        {
            private static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

            /// <summary>A class or struct written field by field (not a primitive, collection or .NET type).</summary>
            private static bool IsPlainObject(Type t)
            {
                return (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && t != typeof(string) && !t.IsArray
                    && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
            }

            /// <summary>Whether Unity's serializer writes a field of this type.</summary>
            private static bool IsSerializable(Type t, bool allowCollection)
            {
                if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
                if (t.IsArray || IsList(t))
                    return allowCollection && (!t.IsArray || t.GetArrayRank() == 1)
                        && IsSerializable(t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0], false);
                if (!IsPlainObject(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || typeof(Object).IsAssignableFrom(t)) return false;
                return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
            }

            private static bool IsSerialized(FieldInfo f)
            {
                if (f.IsStatic || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
                return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true);
            }

            internal static object New(Type t)
            {
                if (t.IsValueType) return Activator.CreateInstance(t);
                ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
            }

            /// <summary>What Unity holds in place of a null: "", an empty list or array, a new object.</summary>
            internal static object Empty(Type t)
            {
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                if (IsList(t) || (t.IsClass && IsSerializable(t, false))) return New(t);
                return null;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                return IsPlainObject(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.DefaultCreator = () => New(objectType);
                contract.DefaultCreatorNonPublic = false;
                return contract;
            }

            /// <summary>The serialized fields, base classes' first, stopping at the engine's own types.</summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var chain = new List<Type>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    if (t.Namespace == "UnityEngine" && typeof(Object).IsAssignableFrom(t)) break;
                    chain.Insert(0, t);
                }
                var names = new HashSet<string>();
                return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => IsSerialized(f) && names.Add(f.Name)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                var field = (FieldInfo)member;
                p.PropertyName = field.Name;
                p.Readable = p.Writable = true;
                p.Ignored = false;
                p.ShouldSerialize = null;
                p.NullValueHandling = NullValueHandling.Include;
                p.ValueProvider = new FieldValues(field);
                return p;
            }
        }

        private sealed class FieldValues : IValueProvider
        {
            private readonly FieldInfo field;
            public FieldValues(FieldInfo field) { this.field = field; }
            public object GetValue(object target) { return field.GetValue(target) ?? UnityContractResolver.Empty(field.FieldType); }
            public void SetValue(object target, object value) { field.SetValue(target, value ?? UnityContractResolver.Empty(field.FieldType)); }
        }
    }
}
