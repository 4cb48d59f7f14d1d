// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent / UnityEvent<T0>.
// Runtime listeners (AddListener) are not serialized, so clones start without them; persistent calls
// (the scene's wiring, set by the host with AddPersistentListener) are, and clones call their own copies.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Read-only and not serialized: Instantiate and the scene fill leave a new event's list empty.
        [NonSerialized] private readonly List<Delegate> calls = new List<Delegate>();

        protected void Add(Delegate call) { if (call != null) calls.Add(call); }
        protected void Remove(Delegate call) { calls.RemoveAll(d => d.Equals(call)); }
        /// <summary>A copy, so listeners added or removed while the event runs take effect next time.</summary>
        protected Delegate[] Calls() { return calls.ToArray(); }

        public void RemoveAllListeners() { calls.Clear(); }

        [Serializable]
        public class PersistentCall
        {
            public Object target;
            public string methodName;
            public object[] arguments;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Host: a call the scene wires in (as the Inspector does), with fixed arguments or
        /// none (then the event's own argument, if the method takes one).</summary>
        public void AddPersistentListener(Object target, string methodName, params object[] arguments)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });
        }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (!call.target) continue;
                object[] args = call.arguments != null && call.arguments.Length > 0 ? call.arguments : eventArgs;
                MethodInfo m = null;
                for (Type t = call.target.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == call.methodName && x.GetParameters().Length <= args.Length);
                if (m == null) throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                try { m.Invoke(call.target, args.Take(m.GetParameters().Length).ToArray()); }
                catch (TargetInvocationException e) { throw e.InnerException ?? e; }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { InvokePersistent(new object[0]); foreach (Delegate d in Calls()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0); }
    }
}
