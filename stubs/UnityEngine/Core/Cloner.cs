// Part of the engine stand-in: Object.Instantiate. Clones a GameObject tree with its components'
// serialized fields; references to objects inside the tree point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Stubs
{
    public static class Cloner
    {
        public static UnityEngine.Object Clone(UnityEngine.Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Engine.Suspended(() => CopyTree(src, map));
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, c.GetType(), map);
            copy.name = src.name + "(Clone)";

            if (parent != null) copy.transform.SetParentSilently(parent);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (parent != null && worldPositionStays && !position.HasValue)
            {
                copy.transform.position = src.transform.position;
                copy.transform.rotation = src.transform.rotation;
            }
            Engine.Activated(copy);
            return original is GameObject ? (UnityEngine.Object)copy : (UnityEngine.Object)map[original];
        }

        private static UnityEngine.Object CloneAsset(UnityEngine.Object original)
        {
            // Copies every instance field, serialized or not, and shares referenced objects with
            // the original; Unity's Instantiate of an asset copies only its serialized data.
            var copy = (UnityEngine.Object)Activator.CreateInstance(original.GetType(), true);
            for (Type t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeSelfValue = src.activeSelfValue;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = go.GetComponent(c.GetType()) is Component existing && !map.Values.Contains(existing) && IsRequired(src, c)
                    ? existing : go.AddComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParentSilently(go.transform);
                cc.transform.CopyFrom(child);
            }
            return go;
        }

        private static bool IsRequired(GameObject src, Component c) { return src.components.Count(x => x.GetType() == c.GetType()) == 1; }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    if (!SceneFill.IsSerialized(f) && !(t.Namespace ?? "").StartsWith("UnityEngine")) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v is Delegate) return v;
            if (v is UnityEngine.Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (v is Array a)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in list) nl.Add(CopyValue(x, map));
                return nl;
            }
            Type t = v.GetType();
            if (t.IsValueType) return v;
            // A [Serializable] class without a public parameterless constructor is shared with the
            // original here, unlike Unity, which copies serialized class fields by value.
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object n = Activator.CreateInstance(t);
                CopyFields(v, n, t, map);
                return n;
            }
            return v;
        }
    }
}
