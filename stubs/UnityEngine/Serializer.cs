// Stand-in for Unity's serializer: which fields are serialized (public or [SerializeField], not static,
// readonly or [NonSerialized]), the rule that lists, arrays and [Serializable] classes are never null,
// Instantiate's copy of a hierarchy, and JsonUtility for the game's JSON data files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    static class Serializer
    {
        /// <summary>
        /// Nested plain classes stop being copied or filled at a depth of 8 in this stub, while
        /// Unity's serializer allows 10 levels.
        /// </summary>
        const int MaxDepth = 8;
        static readonly object Skip = new();
        static readonly Dictionary<Type, FieldInfo[]> cache = new();

        static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var fields)) return fields;
            var all = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                all.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && CanSerialize(f.FieldType)));
            return cache[type] = all.ToArray();
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsMarked(Type t)
        {
            // A class counts as serializable here when any base class carries [Serializable],
            // unlike Unity, which needs the attribute on the class itself.
            for (; t != null; t = t.BaseType)
                if ((t.Attributes & TypeAttributes.Serializable) != 0) return true;
            return false;
        }

        static bool IsPlain(Type t) => t.IsClass && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) &&
                                       !typeof(Delegate).IsAssignableFrom(t) && !IsList(t) && !t.IsArray && IsMarked(t);

        /// <summary>
        /// Arrays of arrays, lists of lists and multidimensional arrays pass this check in this
        /// stub, unlike Unity, which does not serialize nested or multidimensional containers.
        /// </summary>
        static bool CanSerialize(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && IsMarked(t)) ||
            (t.IsArray && CanSerialize(t.GetElementType())) || (IsList(t) && CanSerialize(t.GetGenericArguments()[0])) || IsPlain(t);

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true)
            : RuntimeHelpers.GetUninitializedObject(t);

        internal static void FillNulls(object o, int depth)
        {
            foreach (var f in Fields(o.GetType()))
            {
                if (f.GetValue(o) is not null) continue;
                var t = f.FieldType;
                if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(o, Activator.CreateInstance(t));
                else if (IsPlain(t) && !t.IsAbstract && depth < MaxDepth)
                {
                    var value = New(t);
                    FillNulls(value, depth + 1);
                    f.SetValue(o, value);
                }
            }
        }

        internal static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Fields(from.GetType()))
            {
                var value = Copy(f.GetValue(from), map, depth);
                if (value != Skip) f.SetValue(to, value);
            }
            FillNulls(to, depth);
        }

        /// <summary>References into the copied hierarchy go to their copies; plain data is deep-copied.</summary>
        static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string:
                    return value;
            }
            var t = value.GetType();
            if (t.IsValueType) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                    if (Copy(array.GetValue(i), map, depth) is var item && item != Skip) copy.SetValue(item, i);
                return copy;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var each in (IList)value)
                    list.Add(Copy(each, map, depth) is var item && item != Skip ? item : null);
                return list;
            }
            if (!IsPlain(t) || depth >= MaxDepth) return Skip;
            var plain = New(t);
            CopyFields(value, plain, map, depth + 1);
            return plain;
        }

        internal static void Read(JsonElement json, object target)
        {
            foreach (var f in Fields(target.GetType()))
                if (json.TryGetProperty(f.Name, out var value)) f.SetValue(target, Read(value, f.FieldType));
        }

        static object Read(JsonElement json, Type t)
        {
            if (t == typeof(string)) return json.GetString();
            if (t.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(t, json.GetString()) : Enum.ToObject(t, json.GetInt32());
            if (t.IsPrimitive) return Convert.ChangeType(json.GetDouble(), t);
            // This stub has no case for array fields, so a JSON array for a T[] field falls
            // through to New and Read as if it were an object, unlike JsonUtility, which fills
            // array fields from JSON arrays.
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in json.EnumerateArray()) list.Add(Read(item, t.GetGenericArguments()[0]));
                return list;
            }
            var o = New(t);
            Read(json, o);
            if (!t.IsValueType) FillNulls(o, 1);
            return o;
        }
    }

    static class Cloner
    {
        internal static T Instantiate<T>(T original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(source, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component from) Serializer.CopyFields(from, pair.Value, map, 0);
            clone.name = source.name + "(Clone)";
            var t = clone.transform;
            if (parent) t.SetParentSilently(parent);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation ?? Quaternion.identity;
            }
            else if (worldSpace || !parent)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            clone.SetActiveSilently(source.activeSelf);
            if (clone.activeInHierarchy) Player.Activate(clone);
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform) { tag = source.tag };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Where(c => c is not Transform))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var copy = CloneTree(child.gameObject, map);
                copy.SetActiveSilently(child.gameObject.activeSelf);
                copy.transform.SetParentSilently(go.transform);
            }
            return go;
        }
    }

    /// <summary>Fills an object's serialized fields from JSON (enums by name or number).</summary>
    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var doc = JsonDocument.Parse(json);
            Serializer.Read(doc.RootElement, objectToOverwrite);
        }
    }
}
