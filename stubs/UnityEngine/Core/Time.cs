// Stand-in for UnityEngine.Time (Unity engine): follows the frame loop of Stubs.Engine.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return Stubs.Engine.Time; } }
        public static float deltaTime { get { return Stubs.Engine.DeltaTime; } }
        public static float smoothDeltaTime { get { return Stubs.Engine.DeltaTime; } }
        public static float unscaledDeltaTime { get { return Stubs.Engine.UnscaledDeltaTime; } }
        public static float unscaledTime { get { return Stubs.Engine.UnscaledTime; } }
        public static float realtimeSinceStartup { get { return Stubs.Engine.UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return Stubs.Engine.Time - Stubs.Engine.SceneStartTime; } }
        /// <summary>
        /// Assignments are dropped and reads always give the frame time; Unity keeps the assigned
        /// value.
        /// </summary>
        public static float fixedDeltaTime { get { return Stubs.Engine.FrameTime; } set { } }
        public static int frameCount { get { return Stubs.Engine.FrameCount; } }
        public static float timeScale { get { return Stubs.Engine.TimeScale; } set { Stubs.Engine.TimeScale = value; } }
    }
}
