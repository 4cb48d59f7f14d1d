// The host's side of the engine stand-in (this is not a Unity type): the frame loop, the message
// calls, scene loading and what a test or the start drives (frames, keys, taps, reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Stubs
{
    public static class Engine
    {
        /// <summary>Seconds of one frame of the loop.</summary>
        public static float FrameTime = 1f / 60f;
        public static float TimeScale = 1f;
        public static float Time, UnscaledTime, DeltaTime, UnscaledDeltaTime, SceneStartTime;
        public static int FrameCount;
        /// <summary>Print log lines as they come (the start sets it).</summary>
        public static bool Echo;
        public static readonly List<string> Logs = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested;
        public static int CurrentSceneIndex = -1;
        public static int ActiveSceneIndex = -1;

        /// <summary>Runs each frame after the Update messages (tweens, audio, physics).</summary>
        public static event Action Updating;
        /// <summary>Runs by Reset, so the stand-ins clear their own state.</summary>
        public static event Action Resetting;

        private static string persistentDataPath;
        public static string PersistentDataPath
        {
            get
            {
                // GAME_DATA_PATH, when set, replaces the default folder under the user's local
                // application data, and the setter creates the folder; Unity builds
                // persistentDataPath from the company and product names instead.
                if (persistentDataPath == null)
                    PersistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ??
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RhythmGame");
                return persistentDataPath;
            }
            set { persistentDataPath = value; Directory.CreateDirectory(value); }
        }

        private static List<GameObject> objects = new List<GameObject>();
        private static List<(UnityEngine.Object obj, float at)> destroyQueue = new List<(UnityEngine.Object, float)>();
        private static readonly Dictionary<int, (string name, Action build, Action loaded)> scenes = new Dictionary<int, (string, Action, Action)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static List<(int index, AsyncOperation op)> pendingLoads = new List<(int, AsyncOperation)>();
        private static List<GameObject> building;

        internal static IEnumerable<GameObject> AllGameObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            building?.Add(go);
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsAbstract);
            methods[key] = m;
            return m;
        }

        public static bool HasMessage(Component c, string name, int args = 0) { return FindMethod(c.GetType(), name, args) != null; }

        /// <summary>Calls a message method by name, as Unity does; an exception is logged, not thrown.</summary>
        public static object CallMessage(Component c, string name, object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name, args?.Length ?? 0);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(c, args);
                if (result is IEnumerator routine && c is MonoBehaviour mb && (name == "Start" || name == "OnApplicationPause"))
                    mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { ReportException(e.InnerException ?? e); return null; }
        }

        public static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        public static void Log(LogType type, string message)
        {
            string line = type == LogType.Log ? message : type + ": " + message;
            Logs.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        /// <summary>Sends a message to every live component (e.g. OnApplicationPause, OnApplicationQuit).</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (GameObject g in AllGameObjects())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b && b.enabled) CallMessage(c, name, args.Length == 0 ? null : args);
        }

        // ---- life cycle ----

        private static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                CallMessage(b, "Awake", null);
            }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                CallMessage(b, "OnEnable", null);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (building != null) return;
            if (c is Behaviour b && c.gameObject.activeInHierarchy) Wake(b);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building != null || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else if (b.enabledCalled) { b.enabledCalled = false; CallMessage(b, "OnDisable", null); }
        }

        internal static void ActivityChanged(GameObject go, bool before)
        {
            if (building != null) return;
            bool after = go.activeInHierarchy;
            if (before == after) return;
            if (after) Activate(go); else Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && !c.destroyed) Wake(b);
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && b.enabledCalled) { b.enabledCalled = false; CallMessage(b, "OnDisable", null); }
            Coroutines.StopAll(go);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void QueueDestroy(UnityEngine.Object obj, float t) { destroyQueue.Add((obj, Time + t)); }

        internal static void DestroyNow(UnityEngine.Object obj)
        {
            if (obj.destroyed) return;
            // A Transform passed here is left as it is without any message, while Unity refuses to
            // destroy a Transform and logs an error telling the caller to destroy the GameObject
            // instead.
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform) { }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.enabledCalled) { b.enabledCalled = false; CallMessage(b, "OnDisable", null); }
                if (b.awoken) CallMessage(b, "OnDestroy", null);
                if (b is MonoBehaviour mb) { Coroutines.StopAll(mb); Coroutines.CancelInvoke(mb, null); }
            }
            c.destroyed = true;
        }

        /// <summary>Makes objects without running their messages (as Instantiate does before it wakes the clone).</summary>
        internal static T Suspended<T>(Func<T> make)
        {
            List<GameObject> outer = building;
            building = new List<GameObject>();
            try { return make(); }
            finally { List<GameObject> made = building; building = outer; outer?.AddRange(made); }
        }

        internal static void Activated(GameObject go) { if (building == null && go.activeInHierarchy) Activate(go); }

        // ---- frame loop ----

        /// <summary>Runs n frames of FrameTime seconds each.</summary>
        public static void Step(int n = 1)
        {
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }

        /// <summary>Runs frames for the given seconds of game time at a time scale of 1.</summary>
        public static void Run(float seconds) { Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4))); }

        /// <summary>Runs frames until the condition holds or the seconds run out; tells which.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = UnscaledTime + maxSeconds;
            while (!condition())
            {
                if (UnscaledTime >= end || QuitRequested) return false;
                Frame();
            }
            return true;
        }

        private static void Frame()
        {
            FrameCount++;
            // Every frame lasts exactly FrameTime, and DeltaTime is that times TimeScale, while in
            // Unity both follow the real time each frame took.
            UnscaledDeltaTime = FrameTime;
            DeltaTime = FrameTime * TimeScale;
            UnscaledTime += UnscaledDeltaTime;
            Time += DeltaTime;
            UnityEngine.Input.BeginFrame();

            var behaviours = new List<Behaviour>();
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b) behaviours.Add(b);
            // Only Start, Update and LateUpdate are sent in this loop; Unity also sends
            // FixedUpdate on its physics step, before Update.
            foreach (Behaviour b in behaviours)
                if (!b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; CallMessage(b, "Start", null); }
            foreach (Behaviour b in behaviours)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) CallMessage(b, "Update", null);
            Updating?.Invoke();
            Coroutines.Step(false);
            foreach (Behaviour b in behaviours)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) CallMessage(b, "LateUpdate", null);
            Coroutines.Step(true);

            foreach (var d in destroyQueue.Where(d => d.at <= Time).ToArray())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            foreach (var load in pendingLoads.ToArray())
            {
                // Progress climbs 0.3 per frame and is capped at 0.9 (0.3, 0.6, 0.9), so the scene
                // switches on the fourth frame after the load was queued at the earliest; in
                // Unity, progress follows the real loading, though it also holds at 0.9 until
                // allowSceneActivation is true.
                if (load.op.progress < 0.9f) { load.op.progress = Math.Min(0.9f, load.op.progress + 0.3f); continue; }
                if (!load.op.allowSceneActivation) continue;
                pendingLoads.Remove(load);
                LoadSceneNow(load.index);
                load.op.Complete();
            }
        }

        // ---- input ----

        public static void PressKey(KeyCode key) { UnityEngine.Input.Press(key); }

        // ---- scenes ----

        /// <summary>Registers a scene by build index; build creates its root objects (see SceneFill);
        /// loaded runs once Awake / OnEnable have run (for the scene data the fill cannot hold).</summary>
        public static void RegisterScene(int index, string name, Action build, Action loaded = null) { scenes[index] = (name, build, loaded); }

        public static string SceneName(int index) { return scenes.TryGetValue(index, out var s) ? s.name : ""; }
        public static int SceneIndex(string name) { return scenes.Where(s => s.Value.name == name).Select(s => s.Key).DefaultIfEmpty(-1).First(); }
        public static bool HasScene(int index) { return scenes.ContainsKey(index); }

        internal static AsyncOperation QueueLoad(int index)
        {
            if (!scenes.ContainsKey(index))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            pendingLoads.Add((index, op));
            return op;
        }

        /// <summary>Loads a registered scene now: the old scene's objects go, the builder runs, the
        /// serialized fields are filled, then Awake / OnEnable run.</summary>
        public static void LoadSceneNow(int index)
        {
            foreach (GameObject g in AllGameObjects())
                if (g.transform.parent == null && !g.dontDestroy && !g.asset) DestroyNow(g);
            building = new List<GameObject>();
            CurrentSceneIndex = ActiveSceneIndex = index;
            SceneStartTime = Time;
            List<GameObject> made;
            try
            {
                scenes[index].build();
                SceneFill.Fill(building);
            }
            finally { made = building; building = null; }
            Log(LogType.Log, "Scene loaded: " + index + " " + scenes[index].name);
            foreach (GameObject g in made.Where(g => g.transform.parent == null && !g.asset).ToArray()) Activate(g);
            scenes[index].loaded?.Invoke();
        }

        // ---- finding and driving ----

        /// <summary>An object by name, or by path from a root ("Canvas/Menu/Play").</summary>
        public static GameObject FindGameObject(string nameOrPath, bool includeInactive)
        {
            IEnumerable<GameObject> all = AllGameObjects().Where(g => !g.asset && (includeInactive || g.activeInHierarchy));
            if (!nameOrPath.Contains("/")) return all.FirstOrDefault(g => g.name == nameOrPath);
            return all.FirstOrDefault(g => PathOf(g).EndsWith("/" + nameOrPath) || PathOf(g) == nameOrPath);
        }

        public static string PathOf(GameObject g)
        {
            string p = g.name;
            for (Transform t = g.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
            return p;
        }

        public static IEnumerable<GameObject> Roots() { return AllGameObjects().Where(g => g.transform.parent == null && !g.asset); }

        /// <summary>Clears every object, timer, log and the stand-ins' own state, for the next test.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            objects = new List<GameObject>();
            destroyQueue = new List<(UnityEngine.Object, float)>();
            pendingLoads = new List<(int, AsyncOperation)>();
            building = null;
            Coroutines.Reset();
            Time = UnscaledTime = DeltaTime = UnscaledDeltaTime = SceneStartTime = 0;
            FrameCount = 0;
            TimeScale = 1f;
            QuitRequested = false;
            CurrentSceneIndex = ActiveSceneIndex = -1;
            Logs.Clear();
            Exceptions.Clear();
            UnityEngine.Input.Clear();
            Resetting?.Invoke();
        }
    }
}
