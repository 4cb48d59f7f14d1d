// Part of the engine stand-in: runs coroutines and Invoke timers on the frame loop, as Unity does
// (a coroutine runs to its first yield at once, then resumes after Update).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Stubs
{
    public static class Coroutines
    {
        private static List<Coroutine> running = new List<Coroutine>();
        private static List<InvokeTimer> timers = new List<InvokeTimer>();

        private class InvokeTimer
        {
            public MonoBehaviour owner; public string method; public float at; public float repeat;
        }

        internal static void Reset() { running = new List<Coroutine>(); timers = new List<InvokeTimer>(); }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner, startFrame = Time.frameCount };
            running.Add(c);
            Advance(c);
            return c;
        }

        public static void Stop(Coroutine c)
        {
            if (c == null) return;
            c.done = true;
            if (c.wait is Coroutine child && child.nested) Stop(child);
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running.Where(c => c.owner == (object)owner && c.routine == routine).ToArray()) Stop(c);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.Where(c => ReferenceEquals(c.owner, owner)).ToArray()) c.done = true;
        }

        internal static void StopAll(GameObject go)
        {
            foreach (Coroutine c in running.Where(c => ReferenceEquals(c.owner.gameObject, go)).ToArray()) c.done = true;
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= c.resumeAt;
            if (w is Coroutine child) return child.done;
            if (w is CustomYieldInstruction y) return !y.keepWaiting;
            if (w is AsyncOperation op) return op.isDone;
            if (w is IEnumerator e) return !e.MoveNext();
            return true;
        }

        private static void Advance(Coroutine c)
        {
            c.wait = null;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception ex) { Engine.ReportException(ex); more = false; }
            if (!more || c.done) { c.done = true; return; }
            object y = c.routine.Current;
            if (y is WaitForSeconds ws) c.resumeAt = Time.time + ws.seconds;
            if (y is IEnumerator nested && !(y is CustomYieldInstruction))
            {
                Coroutine child = new Coroutine { routine = nested, owner = c.owner, startFrame = Time.frameCount, nested = true };
                running.Add(child);
                Advance(child);
                y = child;
            }
            c.wait = y;
            c.startFrame = Time.frameCount;
        }

        /// <summary>Resumes every coroutine whose wait is over (called after Update, and at frame end).</summary>
        internal static void Step(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.startFrame == Time.frameCount && !endOfFrame && !(c.wait is WaitForEndOfFrame) && !(c.wait is Coroutine)) continue;
                if (Ready(c, endOfFrame)) Advance(c);
            }
            running.RemoveAll(c => c.done);

            if (endOfFrame) return;
            foreach (InvokeTimer t in timers.ToArray())
            {
                if (!t.owner) { timers.Remove(t); continue; }
                if (Time.time < t.at) continue;
                if (t.repeat < 0) timers.Remove(t); else t.at += Math.Max(t.repeat, 0.0001f);
                // A method that does not exist is skipped silently here; Unity logs an error that
                // it could not be called.
                Engine.CallMessage(t.owner, t.method, null);
            }
        }

        public static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            timers.Add(new InvokeTimer { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        public static void CancelInvoke(MonoBehaviour owner, string method)
        {
            timers.RemoveAll(t => ReferenceEquals(t.owner, owner) && (method == null || t.method == method));
        }

        public static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return timers.Any(t => ReferenceEquals(t.owner, owner) && t.method == method);
        }
    }
}
