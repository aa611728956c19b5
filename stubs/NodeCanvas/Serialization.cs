// Stand-in for NodeCanvas's JSON serialization: Unity-style fields, polymorphic tasks/nodes, UnityEngine.Object references by index.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace NodeCanvas.Framework
{
    internal static class Serial
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly FieldResolver resolver = new FieldResolver();

        /// <summary>The fields Unity would serialize: public or [SerializeField], not static/readonly/[NonSerialized], storable type.</summary>
        public static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached)) return cached;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
                var list = new List<FieldInfo>();
                var names = new HashSet<string>();
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // The compiler-made backing fields of auto-properties are always skipped
                        // here, even with [field: SerializeField], unlike Unity, which serializes
                        // such fields.
                        if (f.IsInitOnly || f.IsNotSerialized || f.Name.Contains("<")) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!Storable(f.FieldType) || !names.Add(f.Name)) continue;
                        list.Add(f);
                    }
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool Storable(Type t)
        {
            if (t.IsValueType || t == typeof(string)) return true;
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return true;
            // Nested collections such as List<List<int>> or int[][] count as storable here,
            // because the element type is checked recursively, unlike Unity, which does not
            // serialize nested lists or arrays.
            if (t.IsArray) return t.GetArrayRank() == 1 && Storable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Storable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface) return false;
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>A class whose serialized fields are walked (not a string, collection, delegate or engine object).</summary>
        public static bool IsPlainClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t)
                && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        public static JsonSerializer Make(List<UnityEngine.Object> refs)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = resolver,
                TypeNameHandling = TypeNameHandling.Auto,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            };
            settings.Converters.Add(new ObjectRefConverter { refs = refs });
            return JsonSerializer.Create(settings);
        }

        /// <summary>Copies serialized field values from a freshly read object onto a live one, keeping nested live objects of the same type.</summary>
        public static void CopyInto(object from, object to, int depth = 0)
        {
            foreach (var f in Fields(to.GetType()))
            {
                var nv = f.GetValue(from);
                var ov = f.GetValue(to);
                if (depth < 8 && nv != null && ov != null && nv.GetType() == ov.GetType() && IsPlainClass(nv.GetType()))
                    CopyInto(nv, ov, depth + 1);
                else
                    f.SetValue(to, nv);
            }
        }

        /// <summary>Gives every task found under obj its owner and every BBParameter field (created when null) the blackboard.</summary>
        public static void Bind(object obj, Component agent, IBlackboard bb, int depth = 0)
        {
            if (obj == null || depth > 7) return;
            if (obj is Task task) task.SetOwner(agent, bb);
            foreach (var f in Fields(obj.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(obj);
                if (typeof(BBParameter).IsAssignableFrom(ft))
                {
                    if (v == null && !ft.IsAbstract) { v = Activator.CreateInstance(ft); f.SetValue(obj, v); }
                    if (v != null) ((BBParameter)v).bb = bb;
                }
                else if (v is IList list)
                {
                    foreach (var item in list)
                        if (item != null && IsPlainClass(item.GetType())) Bind(item, agent, bb, depth + 1);
                }
                else if (v != null && IsPlainClass(v.GetType()))
                    Bind(v, agent, bb, depth + 1);
            }
        }

        public static T Convert<T>(object o)
        {
            if (o is T t) return t;
            if (o == null) return default;
            try
            {
                var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (target.IsEnum) return (T)Enum.ToObject(target, o);
                if (o is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                    return (T)System.Convert.ChangeType(o, target, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception) { }
            return default;
        }

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Fields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                p.Ignored = false;
                return p;
            }
        }

        class ObjectRefConverter : JsonConverter
        {
            public List<UnityEngine.Object> refs;

            public override bool CanConvert(Type objectType) => typeof(UnityEngine.Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as UnityEngine.Object;
                if (o == null || refs == null) { writer.WriteNull(); return; }
                var i = refs.IndexOf(o);
                if (i < 0) { refs.Add(o); i = refs.Count - 1; }
                writer.WriteValue(i);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType != JsonToken.Integer || refs == null) return null;
                var i = System.Convert.ToInt32(reader.Value);
                var o = i >= 0 && i < refs.Count ? refs[i] : null;
                return objectType.IsInstanceOfType(o) ? o : null;
            }
        }
    }
}
