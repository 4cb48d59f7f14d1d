using Player;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void SplashLoadsTheMainSceneThroughTheFrameLoop()
        {
            Engine.LoadSceneNow(Scenes.Splash);
            Assert.NotNull(Object.FindObjectOfType<UILoadScenceHelper>());

            Assert.True(Engine.RunUntil(() => Engine.ActiveSceneIndex == Scenes.Main, 5f));
            Assert.Null(Object.FindObjectOfType<UILoadScenceHelper>());
            Assert.Contains("Scene loaded: 1 Main", Engine.Logs);
        }
    }
}
