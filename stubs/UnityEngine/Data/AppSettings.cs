// The host's settings for the data stand-ins (this is not a Unity type): where Resources are read
// from, the app id and the network the device reports. Reset restores the network to Wi-Fi.
using System;
using System.IO;
using UnityEngine;

namespace Stubs
{
    public static class AppSettings
    {
        /// <summary>The folder Resources.Load reads (the build copies src/Resources next to the program).</summary>
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string Identifier = "com.example.rhythmgame";
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        static AppSettings()
        {
            Engine.Resetting += () => InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
