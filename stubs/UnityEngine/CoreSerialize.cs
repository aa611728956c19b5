// Stand-in for Unity's serializer: default values of serialized fields, Instantiate's deep copy, and the host's Inspector.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Sets a serialized field or property by name, as a scene or prefab would.</summary>
    public static class Inspector
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static T Set<T>(T target, string member, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(member, Flags) ?? t.GetField("<" + member + ">k__BackingField", Flags);
                if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return target; }
                var p = t.GetProperty(member, Flags);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType)); return target; }
            }
            throw new ArgumentException($"{target.GetType().Name} has no field or property '{member}'");
        }

        static object Convert(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            if (value is IEnumerable items && !(value is string))
            {
                if (type.IsArray)
                {
                    var src = items.Cast<object>().ToArray();
                    var arr = Array.CreateInstance(type.GetElementType(), src.Length);
                    for (int i = 0; i < src.Length; i++) arr.SetValue(Convert(src[i], type.GetElementType()), i);
                    return arr;
                }
                if (Serial.IsList(type))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var x in items) list.Add(Convert(x, type.GetGenericArguments()[0]));
                    return list;
                }
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return value;
        }
    }

    internal static class Serial
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, bool), FieldInfo[]> fieldCache = new Dictionary<(Type, bool), FieldInfo[]>();

        static bool IsCore(Type t) => t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
            || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(GameObject)
            || t == typeof(Transform) || t == typeof(RectTransform);

        /// <summary>serializedOnly: public or [SerializeField], not readonly (defaults). Otherwise every field but [NonSerialized] (copy).</summary>
        static FieldInfo[] Fields(Type type, bool serializedOnly)
        {
            if (fieldCache.TryGetValue((type, serializedOnly), out var r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsCore(t); t = t.BaseType)
                foreach (var f in t.GetFields(Flags))
                {
                    if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (serializedOnly && (f.IsInitOnly || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                    list.Add(f);
                }
            return fieldCache[(type, serializedOnly)] = list.ToArray();
        }

        /// <summary>A plain [Serializable] class the serializer creates: not abstract, not an engine Object, not a System type.</summary>
        static bool IsSerializableClass(Type t) => t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(Flags & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null;

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>Null serialized fields get "", empty arrays/lists and new [Serializable] instances (recursively).</summary>
        internal static void ApplyDefaults(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(obj.GetType(), true))
            {
                var t = f.FieldType;
                var v = f.GetValue(obj);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t)) v = Activator.CreateInstance(t);
                    else if (IsSerializableClass(t)) v = Activator.CreateInstance(t, true);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (IsSerializableClass(v.GetType())) ApplyDefaults(v, depth + 1);
            }
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var o = original.CloneShallow();
                map[original] = o;
                CopyFields(original, o, map, false);
                o.name = original.name + "(Clone)";
                return o;
            }
            var src = original as GameObject ?? ((Component)original)._go;
            var pairs = new List<(Component, Component)>();
            GameObject copy;
            Player.building++;
            try
            {
                copy = CloneTree(src, map, pairs);
                copy._name = src._name + "(Clone)";
                foreach (var (s, d) in pairs) CopyFields(s, d, map, true);
                if (parent != null) copy._transform.SetParent(parent, worldPositionStays);
            }
            finally { Player.building--; }
            if (Player.building == 0) Player.RefreshTree(copy);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src._name) { tag = src.tag, layer = src.layer, _activeSelf = src._activeSelf, hideFlags = src.hideFlags };
            map[src] = g;
            foreach (var c in src.components)
            {
                if (c is Transform st)
                {
                    if (st is RectTransform) g.MakeRect();
                    g._transform.CopyFrom(st);
                    map[st] = g._transform;
                    continue;
                }
                var n = g.AddRaw(c.GetType());
                n.hideFlags = c.hideFlags;
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var child in src._transform.children.ToArray())
                CloneTree(child._go, map, pairs)._transform.SetParent(g._transform, false);
            return g;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool component)
        {
            // Fields(..., false) also takes private fields that lack [SerializeField], so the
            // clone keeps their values; Unity's Instantiate copies only serialized fields and
            // leaves the rest at their initializers.
            foreach (var f in Fields(src.GetType(), false))
            {
                if (component && typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                if (TryCopy(f.GetValue(src), map, out var v)) f.SetValue(dst, v);
            }
        }

        /// <summary>Copies a serialized value; false for reference types the serializer does not handle (left as constructed).</summary>
        static bool TryCopy(object v, Dictionary<object, object> map, out object result)
        {
            result = v;
            if (v == null || v is string) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return true;
            // Delegates are copied and rebound here, including those inside nested [Serializable]
            // objects, list elements and non-component clones; only delegate fields declared on a
            // component are skipped. Unity's serializer copies no delegate at all.
            if (v is Delegate d) { result = Rebind(d, map); return true; }
            // The map keeps shared references shared: two fields that point at one plain
            // [Serializable] instance, list or array point at a single copy in the clone, whereas
            // Unity (without [SerializeReference]) gives each field its own copy.
            if (map.TryGetValue(v, out var seen)) { result = seen; return true; }
            if (t.IsValueType)
            {
                if (!(t.Namespace ?? "").StartsWith("System"))
                    foreach (var f in Fields(t, false)) if (TryCopy(f.GetValue(v), map, out var fv)) f.SetValue(v, fv);
                return true;
            }
            if (t.IsArray)
            {
                var a = (Array)v;
                var c = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = c;
                for (int i = 0; i < a.Length; i++) c.SetValue(TryCopy(a.GetValue(i), map, out var e) ? e : a.GetValue(i), i);
                result = c;
                return true;
            }
            if (IsList(t))
            {
                var c = (IList)Activator.CreateInstance(t);
                map[v] = c;
                foreach (var x in (IList)v) c.Add(TryCopy(x, map, out var e) ? e : x);
                result = c;
                return true;
            }
            if (IsSerializableClass(t))
            {
                var c = Activator.CreateInstance(t, true);
                map[v] = c;
                CopyFields(v, c, map, false);
                result = c;
                return true;
            }
            return false;
        }

        /// <summary>Listeners whose target is inside the copied hierarchy are pointed at the copy (like persistent calls).</summary>
        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                var p = part;
                if (part.Target is Object o && map.TryGetValue(o, out var target))
                    p = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
