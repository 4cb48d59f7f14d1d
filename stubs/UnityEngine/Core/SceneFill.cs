// Part of the engine stand-in: stands in for Unity's scene data. After a scene builder made its
// root components, every serialized field left empty gets what the scene would hold: a child
// object with that component (named after the field; a prefab field gets an asset object outside
// the scene), or, for the game's own components, the one its object or an ancestor holds, else
// the object of that type that the builder made; empty
// strings, lists, arrays, [Serializable] classes and UnityEvents; blank sprites and materials.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Stubs
{
    public static class SceneFill
    {
        private const int MaxDepth = 8;
        /// <summary>Concrete types to make for abstract field types.</summary>
        public static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>();

        public static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), true)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        public static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        internal static void Fill(List<GameObject> made)
        {
            made = made.Where(g => !g.transform.root.gameObject.asset).ToList(); // Prefab filled them already
            List<GameObject> roots = made.ToList();
            foreach (GameObject g in made.ToArray())
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour) FillObject(c, c.GetType(), g, roots, 0, made);
        }

        /// <summary>A prefab asset (outside the scene, no messages) holding the components, its
        /// serialized fields filled as the scene fill does.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            return Engine.Suspended(() =>
            {
                var go = new GameObject(name, components) { asset = true };
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour) FillObject(c, c.GetType(), go, new List<GameObject> { go }, 0, null);
                return go;
            });
        }

        private static void FillObject(object target, Type type, GameObject owner, List<GameObject> roots, int depth, List<GameObject> made)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (f.GetValue(target) is object v && !(v is UnityEngine.Object o && !o)) continue;
                object value = Make(f.FieldType, f.Name, owner, roots, depth, made);
                if (value != null) f.SetValue(target, value);
            }
        }

        private static object Make(Type t, string name, GameObject owner, List<GameObject> roots, int depth, List<GameObject> made)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t == typeof(Sprite)) return Sprite.Blank(name);
            if (t == typeof(Material)) return new Material(Shader.Find("Sprites/Default")) { name = name };
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (depth >= MaxDepth) return null;
                Type ct = t == typeof(GameObject) ? null : t;
                if (ct != null && ct.IsAbstract && !Concrete.TryGetValue(ct, out ct)) return null;
                if (ct != null && ct.IsGenericTypeDefinition) return null;
                if (ct != null && !(ct.Namespace ?? "").StartsWith("UnityEngine"))
                {
                    for (Transform p = owner.transform; p != null; p = p.parent) { Component pc = p.gameObject.GetComponent(ct); if (pc != null) return pc; }
                    foreach (GameObject r in roots) { Component rc = r.GetComponent(ct); if (rc != null) return rc; }
                }
                bool prefab = name.StartsWith("pref", StringComparison.OrdinalIgnoreCase) || name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
                var go = new GameObject(name);
                if (prefab) go.asset = true; else go.transform.SetParent(owner.transform, false);
                Component component = ct == null || typeof(Transform).IsAssignableFrom(ct) ? go.transform : go.AddComponent(ct);
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour) FillObject(c, c.GetType(), go, roots, depth + 1, made);
                return t == typeof(GameObject) ? (object)go : component;
            }
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return null;
            if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(t))
            {
                object o = Activator.CreateInstance(t);
                if (depth < MaxDepth) FillObject(o, t, owner, roots, depth + 1, made);
                return o;
            }
            return null;
        }
    }
}
