// Stand-in for the System.Threading.Tasks.Task objects the Firebase SDK returns (not a Firebase
// type): already-finished tasks whose ContinueWith runs the continuation at once, on the caller's
// (the frame loop's) thread, so the game sees Firebase answers without background threads.
using System;
using System.Threading.Tasks;

namespace Stubs
{
    public sealed class FirebaseTask : Task
    {
        internal FirebaseTask(Exception error) : base(() => { if (error != null) throw error; }) { RunSynchronously(); }

        public new Task ContinueWith(Action<Task> continuation) { return FirebaseTasks.Run(() => continuation(this)); }
    }

    public sealed class FirebaseTask<T> : Task<T>
    {
        internal FirebaseTask(T result) : base(() => result) { RunSynchronously(); }

        public new Task ContinueWith(Action<Task<T>> continuation) { return FirebaseTasks.Run(() => continuation(this)); }
    }

    internal static class FirebaseTasks
    {
        /// <summary>Runs a continuation now; an exception in it is reported (a Task would keep it).</summary>
        internal static Task Run(Action continuation)
        {
            try { continuation(); return Task.CompletedTask; }
            catch (Exception e) { Engine.ReportException(e); return Task.FromException(e); }
        }
    }
}
