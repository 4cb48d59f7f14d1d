using System;
using System.IO;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test gets a fresh engine, its own save folder and the start's scenes.</summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath;

        protected GameTest()
        {
            Engine.Reset();
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Engine.PersistentDataPath = DataPath;
            Player.Scenes.Register();
            GameManager.userData = null;
            // The loaded song is kept in a static; a clip of an earlier test's engine plays nothing.
            GameManager.clip = null;
        }

        /// <summary>The start: the splash loads the main scene, which loads the save and shows the menu.</summary>
        protected void StartGame()
        {
            GameManager.userData = null;
            Engine.LoadSceneNow(Player.Scenes.Splash);
            Assert.True(Engine.RunUntil(() => Engine.ActiveSceneIndex == Player.Scenes.Main && GameManager.GameStatus == GameStatus.IDLE, 10f), "the main menu was not reached");
            Engine.Run(1f);
        }

        /// <summary>Quits and starts again on the same save folder, as a second start does.</summary>
        protected void Restart()
        {
            Engine.Broadcast("OnApplicationQuit");
            Engine.Reset();
            Engine.PersistentDataPath = DataPath;
            StartGame();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
