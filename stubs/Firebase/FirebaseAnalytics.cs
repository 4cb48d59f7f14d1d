// Stand-in for Firebase.Analytics (Firebase Unity SDK): events and user properties go to the log
// as "[Analytics] name k=v ...".
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public sealed class Parameter
    {
        internal readonly string name, value;
        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) : this(parameterName, parameterValue.ToString(CultureInfo.InvariantCulture)) { }
        public Parameter(string parameterName, double parameterValue) : this(parameterName, parameterValue.ToString(CultureInfo.InvariantCulture)) { }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Ignored here, so events still go to the log after a false, whereas Firebase stops
        /// collecting once collection is disabled.
        /// </summary>
        public static void SetAnalyticsCollectionEnabled(bool enabled) { }

        public static void LogEvent(string name) { LogEvent(name, new Parameter[0]); }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("[Analytics] " + name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value)));
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("[Analytics] user " + name + "=" + property);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("[Analytics] screen " + screenName + " " + screenClass);
        }
    }
}
