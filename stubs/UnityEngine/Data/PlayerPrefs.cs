// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed key/value prefs kept in
// persistentDataPath/playerprefs.json, read on first use (again after Engine.Reset or a change of
// folder) and written on every change, so they survive a restart.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        static PlayerPrefs() { Stubs.Engine.Resetting += () => { values = null; loadedFrom = null; }; }

        private static string FilePath { get { return Path.Combine(Stubs.Engine.PersistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    values = Read(file);
                    loadedFrom = file;
                }
                return values;
            }
        }

        private static Dictionary<string, object> Read(string file)
        {
            var read = new Dictionary<string, object>();
            if (!File.Exists(file)) return read;
            try
            {
                foreach (JProperty p in JObject.Parse(File.ReadAllText(file)).Properties())
                {
                    if (p.Value.Type == JTokenType.Integer) read[p.Name] = (int)(long)p.Value;
                    else if (p.Value.Type == JTokenType.Float) read[p.Name] = (float)(double)p.Value;
                    else if (p.Value.Type == JTokenType.String) read[p.Name] = (string)p.Value;
                }
            }
            catch (JsonException e) { Debug.LogWarning("PlayerPrefs: " + file + " is not readable: " + e.Message); }
            return read;
        }

        /// <summary>
        /// Set and DeleteAll call this as well as Save, so every change is written to the file at
        /// once, whereas Unity keeps changes in memory until Save is called or the application
        /// quits.
        /// </summary>
        private static void Write()
        {
            var o = new JObject();
            foreach (var pair in Values) o[pair.Key] = JToken.FromObject(pair.Value);
            string file = FilePath, temp = file + ".tmp";
            File.WriteAllText(temp, o.ToString());
            File.Move(temp, file, true);
        }

        private static T Get<T>(string key, T defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            Write();
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }

        public static void Save() { Write(); }
    }
}
