// Stand-in for UnityEngine.Debug (Unity engine): log lines go to Stubs.Engine's log.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// Always true here, unlike Unity, where a release player gives false.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Stubs.Engine.Log(LogType.Log, message?.ToString() ?? "Null"); }
        /// <summary>
        /// The context is ignored; Unity's editor uses it to highlight the object.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Stubs.Engine.Log(LogType.Warning, message?.ToString() ?? "Null"); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Stubs.Engine.Log(LogType.Error, message?.ToString() ?? "Null"); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Stubs.Engine.Log(LogType.Exception, exception.ToString()); }
    }
}
