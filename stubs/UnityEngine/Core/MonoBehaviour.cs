// Stand-in for UnityEngine.MonoBehaviour (Unity engine): coroutines and Invoke, run by the frame
// loop of Stubs.Engine; the messages (Awake, Start, Update, ...) are called by that loop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) { return Stubs.Coroutines.Start(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Stubs.Engine.CallMessage(this, methodName, null)); }
        public void StopCoroutine(Coroutine routine) { Stubs.Coroutines.Stop(routine); }
        public void StopCoroutine(IEnumerator routine) { Stubs.Coroutines.Stop(this, routine); }
        public void StopAllCoroutines() { Stubs.Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { Stubs.Coroutines.Invoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Stubs.Coroutines.Invoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Stubs.Coroutines.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Stubs.Coroutines.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Stubs.Coroutines.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal float resumeAt;
        internal int startFrame;
        internal bool nested;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly System.Func<bool> predicate;
        public WaitUntil(System.Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly System.Func<bool> predicate;
        public WaitWhile(System.Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event System.Action<AsyncOperation> completed;
        /// <summary>
        /// This sets isDone and progress 1 whatever allowSceneActivation holds; Unity holds a scene
        /// load at 0.9 until that flag is true.
        /// </summary>
        internal void Complete() { progress = 1f; isDone = true; completed?.Invoke(this); }
    }
}
