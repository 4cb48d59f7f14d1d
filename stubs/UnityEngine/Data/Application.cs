// Stand-in for UnityEngine.Application (Unity engine): the device the game is built for (Android),
// persistentDataPath from the host, reachability from Stubs.AppSettings; Quit asks the host to end.
namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath { get { return Stubs.Engine.PersistentDataPath; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static string identifier { get { return Stubs.AppSettings.Identifier; } }
        public static NetworkReachability internetReachability { get { return Stubs.AppSettings.InternetReachability; } }

        public static void Quit() { Stubs.Engine.QuitRequested = true; }
    }

    public enum RuntimePlatform { WindowsEditor = 7, Android = 11 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
}
