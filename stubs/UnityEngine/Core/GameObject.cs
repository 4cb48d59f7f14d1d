// Stand-in for UnityEngine.GameObject (Unity engine): components, activity, tag and layer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroy;
        /// <summary>A prefab asset: it lives outside the scene and receives no messages.</summary>
        internal bool asset;
        internal int sceneIndex = -1;
        private Transform _transform;

        /// <summary>
        /// Any string is accepted here; Unity throws when a tag is set that is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool isStatic { get; set; }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfValue) return false;
                Transform p = _transform.parent;
                if (p == null) return !asset;
                return p.gameObject.activeInHierarchy;
            }
        }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object gets a RectTransform, so UI code that asks for one finds it.
            _transform = new RectTransform();
            _transform.go = this;
            this.components.Add(_transform);
            sceneIndex = Stubs.Engine.CurrentSceneIndex;
            Stubs.Engine.Register(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
            if (typeof(Transform).IsAssignableFrom(type)) return _transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Stubs.Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }

        private static void Collect<T>(GameObject g, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !g.activeInHierarchy && !g.asset) return;
            foreach (Component c in g.components) if (!c.destroyed && c is T t) list.Add(t);
            foreach (Transform child in g.transform.children.ToArray()) Collect(child.gameObject, list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool before = activeInHierarchy;
            activeSelfValue = value;
            Stubs.Engine.ActivityChanged(this, before);
        }

        public bool CompareTag(string t) { return tag == t; }

        /// <summary>
        /// A component without the method is skipped silently, whereas Unity's default
        /// SendMessageOptions.RequireReceiver logs an error when no component has it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
                Stubs.Engine.CallMessage(c, methodName, value == null ? null : new[] { value });
        }

        public static GameObject Find(string name)
        {
            // A name starting with "/" finds nothing here, though Unity reads it as a path that
            // must begin at a root object.
            return Stubs.Engine.FindGameObject(name, false);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Stubs.Engine.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Stubs.Engine.AllGameObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
        }
    }
}
