// Stand-in for UnityEngine.Handheld (Unity engine): the phone's vibration, written to the log.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate() { Stubs.Engine.Log(LogType.Log, "Vibrate"); }
    }
}
