// Stand-in for UnityEngine.SceneManagement (Unity engine): loads the scenes that the host
// registered with Stubs.Engine.RegisterScene, at the end of the frame.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get { return Stubs.Engine.SceneName(buildIndex); } }
        public bool isLoaded { get { return Stubs.Engine.ActiveSceneIndex == buildIndex; } }
        public bool IsValid() { return Stubs.Engine.HasScene(buildIndex); }
        public GameObject[] GetRootGameObjects() { return Stubs.Engine.Roots().ToArray(); }
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Stubs.Engine.QueueLoad(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { Stubs.Engine.QueueLoad(Stubs.Engine.SceneIndex(sceneName)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Stubs.Engine.QueueLoad(sceneBuildIndex); }
        /// <summary>
        /// The mode is ignored, so an Additive load queues the same replacing load as Single; Unity
        /// would keep the scenes already loaded.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Stubs.Engine.QueueLoad(sceneBuildIndex); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Stubs.Engine.QueueLoad(Stubs.Engine.SceneIndex(sceneName)); }
        public static Scene GetActiveScene() { return new Scene { buildIndex = Stubs.Engine.ActiveSceneIndex }; }
        public static Scene GetSceneByBuildIndex(int buildIndex) { return new Scene { buildIndex = buildIndex }; }
        public static bool SetActiveScene(Scene scene) { return scene.IsValid(); }
    }
}
