// Stand-in for UnityEngine.Analytics.Analytics (Unity Analytics): custom events go to the log as
// "[UnityAnalytics] name k=v ...".
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("[UnityAnalytics] " + customEventName + string.Concat((eventData ?? new Dictionary<string, object>()).Select(p => " " + p.Key + "=" + p.Value)));
        }
    }
}
