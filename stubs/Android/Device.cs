// The Android device behind the Java bridge stand-in (this is not a Unity type): records every
// Java call, answers the game's plugins (com.melderia.helper.*) as a phone would, and calls back
// through UnitySendMessage (object name + method, one string) on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Stubs
{
    public static class Device
    {
        public sealed class JavaCall
        {
            public string ClassName, Method;
            public object[] Args;
            public override string ToString() { return ClassName + "." + Method + "(" + string.Join(", ", Args.Select(a => a ?? "null")) + ")"; }
        }

        /// <summary>A scheduled local notification (kept in a file under persistentDataPath, like the plugin's storage).</summary>
        public sealed class Notification
        {
            public int Id;
            public string Name, Title, Message, Data;
            public DateTime FireAt;
            [JsonIgnore] public bool Fired { get { return FireAt <= DateTime.Now; } }
        }

        /// <summary>Every Java call the game made, in order.</summary>
        public static readonly List<JavaCall> Calls = new List<JavaCall>();

        private static readonly AndroidJavaObject activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
        private static readonly Dictionary<string, (string obj, string success, string failure)> callbacks = new Dictionary<string, (string, string, string)>();
        private static List<(int frame, Action action)> queue = new List<(int, Action)>();
        private static List<Notification> notifications;
        private static string notificationsFile;

        static Device()
        {
            Engine.Updating += Tick;
            Engine.Resetting += () => { Calls.Clear(); callbacks.Clear(); queue.Clear(); notifications = null; };
        }

        // ---- host side ----

        /// <summary>Scheduled notifications, fired or not.</summary>
        public static IReadOnlyList<Notification> Notifications { get { return LoadNotifications(); } }

        /// <summary>Makes every scheduled notification fire now (as if its time had come).</summary>
        public static void FireNotifications()
        {
            foreach (Notification n in LoadNotifications()) if (!n.Fired) n.FireAt = DateTime.Now;
            SaveNotifications();
        }

        // ---- the Java side ----

        internal static object GetStatic(string className, string field)
        {
            Calls.Add(new JavaCall { ClassName = className, Method = "get " + field, Args = new object[0] });
            // Every static field except UnityPlayer.currentActivity reads as null here, whereas on
            // a phone the Java field's own value comes back.
            return className == "com.unity3d.player.UnityPlayer" && field == "currentActivity" ? activity : null;
        }

        internal static object CallStatic(string className, string method, object[] args)
        {
            args = args ?? new object[0];
            Calls.Add(new JavaCall { ClassName = className, Method = method, Args = args.ToArray() });
            callbacks.TryGetValue(className, out var cb);
            switch (method)
            {
                case "Validate": return "1.0";
                case "SetCallbackObject": callbacks[className] = ((string)args[0], cb.success, cb.failure); return null;
                case "SetCallbackMethodSuccess": callbacks[className] = (cb.obj, (string)args[0], cb.failure); return null;
                case "SetCallbackMethodFailure": callbacks[className] = (cb.obj, cb.success, (string)args[0]); return null;
                case "Show": Pick(cb, (bool)args[3], (string)args[4]); return null;
                case "ShareText": Debug.Log("[Device] share: " + args[2] + " - " + args[3]); return null;
                case "SetNotification":
                    LoadNotifications().RemoveAll(n => n.Id == (int)args[1] && !n.Fired);
                    notifications.Add(new Notification
                    {
                        Id = (int)args[1], Title = (string)args[3], Message = (string)args[4], Name = (string)args[10], Data = (string)args[11],
                        FireAt = DateTime.Now.AddMilliseconds((int)args[2]),
                    });
                    SaveNotifications();
                    return null;
                case "GetNotifiData":
                    return LoadNotifications().Where(n => n.Fired && n.Name == (string)args[1]).OrderBy(n => n.FireAt).Select(n => n.Data).FirstOrDefault() ?? "";
                case "DelNotifiData":
                    LoadNotifications().RemoveAll(n => n.Fired && n.Name == (string)args[1]);
                    SaveNotifications();
                    return null;
                case "CancelNotification":
                    LoadNotifications().RemoveAll(n => !n.Fired && n.Id == (int)args[1]);
                    SaveNotifications();
                    return null;
                default: return null; // ClearNotifications and the like: recorded only
            }
        }

        /// <summary>The file picker: answers with the file GAME_PICK_FILE names (when asked, a copy of
        /// its own: persistentDataPath/picked/NAME, or picked/N/NAME once that is taken), or the
        /// failure callback when there is none.</summary>
        private static void Pick((string obj, string success, string failure) cb, bool copyToLocal, string copyName)
        {
            string file = Environment.GetEnvironmentVariable("GAME_PICK_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                SendMessage(cb.obj, cb.failure, string.IsNullOrEmpty(file) ? "No file picked" : "File not found: " + file);
                return;
            }
            string path = Path.GetFullPath(file);
            if (copyToLocal)
            {
                string name = string.IsNullOrEmpty(copyName) ? Path.GetFileName(path) : Path.HasExtension(copyName) ? copyName : copyName + Path.GetExtension(path);
                string local = Path.Combine(Engine.PersistentDataPath, "picked", name);
                for (int n = 2; File.Exists(local); n++) local = Path.Combine(Engine.PersistentDataPath, "picked", n.ToString(), name);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                File.Copy(path, local);
                path = local;
            }
            SendMessage(cb.obj, cb.success, path);
        }

        /// <summary>UnitySendMessage: on the next frame, calls method(text) on the components of the active object so named.</summary>
        private static void SendMessage(string objectName, string method, string text)
        {
            if (string.IsNullOrEmpty(objectName) || string.IsNullOrEmpty(method))
            {
                Debug.LogWarning("[Device] no callback registered for " + (method ?? "answer") + ": " + text);
                return;
            }
            queue.Add((Engine.FrameCount, () =>
            {
                GameObject go = Engine.FindGameObject(objectName, false);
                Component[] receivers = go == null ? new Component[0] : go.GetComponents<Component>().Where(c => Engine.HasMessage(c, method, 1)).ToArray();
                if (receivers.Length == 0) Debug.LogWarning("UnitySendMessage: no receiver " + objectName + "." + method);
                foreach (Component c in receivers) Engine.CallMessage(c, method, new object[] { text });
            }));
        }

        private static void Tick()
        {
            foreach (var item in queue.ToArray())
            {
                if (item.frame >= Engine.FrameCount) continue;
                queue.Remove(item);
                item.action();
            }
        }

        private static List<Notification> LoadNotifications()
        {
            string file = Path.Combine(Engine.PersistentDataPath, "device-notifications.json");
            if (notifications == null || notificationsFile != file)
            {
                notificationsFile = file;
                notifications = File.Exists(file) ? JsonConvert.DeserializeObject<List<Notification>>(File.ReadAllText(file)) ?? new List<Notification>() : new List<Notification>();
            }
            return notifications;
        }

        private static void SaveNotifications()
        {
            File.WriteAllText(notificationsFile, JsonConvert.SerializeObject(notifications, Formatting.Indented));
        }
    }
}
