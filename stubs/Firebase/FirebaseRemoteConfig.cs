// Stand-in for Firebase.RemoteConfig (Firebase Unity SDK, static API): keeps the defaults; a fetch
// reads a flat JSON object (key -> value) from the file named by GAME_REMOTE_CONFIG (none: the
// fetch succeeds with no values); fetched values apply only on ActivateFetched, as in Firebase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }
    public enum FetchFailureReason { Invalid, Throttled, Error }

    public sealed class ConfigSettings
    {
        /// <summary>
        /// Only stored here: this stub never throttles a fetch, so developer mode changes nothing,
        /// unlike Firebase, where it lifts the fetch limits.
        /// </summary>
        public bool IsDeveloperMode { get; set; }
    }

    public sealed class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; } = FetchFailureReason.Invalid;
        public DateTime FetchTime { get; internal set; } = new DateTime(1970, 1, 1);
        public DateTime ThrottledEndTime { get; internal set; } = new DateTime(1970, 1, 1);
    }

    public struct ConfigValue
    {
        private readonly string text;
        internal ConfigValue(string text) { this.text = text ?? ""; }

        public string StringValue { get { return text ?? ""; } }
        public long LongValue { get { return long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : (long)DoubleValue; } }
        public double DoubleValue { get { return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0.0; } }
        public byte[] ByteArrayValue { get { return Encoding.UTF8.GetBytes(StringValue); } }
    }

    public static class FirebaseRemoteConfig
    {
        private static Dictionary<string, string> defaults = new Dictionary<string, string>();
        private static Dictionary<string, string> active = new Dictionary<string, string>();
        private static Dictionary<string, string> fetched;

        public static ConfigSettings Settings { get; private set; } = new ConfigSettings();
        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        static FirebaseRemoteConfig()
        {
            Stubs.Engine.Resetting += () =>
            {
                defaults = new Dictionary<string, string>();
                active = new Dictionary<string, string>();
                fetched = null;
                Settings = new ConfigSettings();
                Info = new ConfigInfo();
            };
        }

        public static IEnumerable<string> Keys { get { return defaults.Keys.Union(active.Keys).ToList(); } }

        /// <summary>Values are kept as text, as Firebase does: numbers in invariant form, enums as their number.</summary>
        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            foreach (var pair in defaults) FirebaseRemoteConfig.defaults[pair.Key] = ToText(pair.Value);
        }

        public static ConfigValue GetValue(string key)
        {
            if (active.TryGetValue(key, out string v) || defaults.TryGetValue(key, out v)) return new ConfigValue(v);
            return new ConfigValue("");
        }

        /// <summary>
        /// cacheExpiration is ignored here and every call rereads the file, whereas Firebase hands
        /// back values cached within that time and can answer Throttled.
        /// </summary>
        public static Stubs.FirebaseTask FetchAsync(TimeSpan cacheExpiration)
        {
            string path = Environment.GetEnvironmentVariable("GAME_REMOTE_CONFIG");
            var values = new Dictionary<string, string>();
            try
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                    foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties())
                        values[p.Name] = p.Value.Type == JTokenType.String ? (string)p.Value
                            : p.Value.Type == JTokenType.Boolean ? ((bool)p.Value ? "true" : "false")
                            : p.Value.Type == JTokenType.Null ? ""
                            : p.Value.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception e)
            {
                Info.LastFetchStatus = LastFetchStatus.Failure;
                Info.LastFetchFailureReason = FetchFailureReason.Error;
                Debug.LogWarning("[RemoteConfig] fetch failed: " + e.Message);
                return new Stubs.FirebaseTask(new FirebaseException("Remote config fetch failed: " + e.Message));
            }
            fetched = values;
            Info.LastFetchStatus = LastFetchStatus.Success;
            Info.FetchTime = DateTime.Now;
            Debug.Log("[RemoteConfig] fetched " + values.Count + " value(s)" + (values.Count > 0 ? " from " + path : ""));
            return new Stubs.FirebaseTask(null);
        }

        /// <summary>Makes the last fetched values the active ones; false when there was nothing to activate.</summary>
        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            // Fetched keys are merged over the active ones, so a key left out of a later file
            // stays active; Firebase instead replaces the active set with the fetched one.
            foreach (var pair in fetched) active[pair.Key] = pair.Value;
            fetched = null;
            return true;
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case null: return "";
                case string s: return s;
                case bool b: return b ? "true" : "false";
                case byte[] bytes: return Encoding.UTF8.GetString(bytes);
                case Enum e: return Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case IConvertible c: return c.ToString(CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }
    }
}
