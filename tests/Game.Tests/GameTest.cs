using System;
using System.IO;
using System.Linq;
using System.Reflection;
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
            ResetStatics();
        }

        /// <summary>The game's static state a new start would not have: the song (a clip of an earlier
        /// engine plays nothing), the ad network's set-up flag, the gift, the stage list's rows, the
        /// picker's events and the MIDI editor's taps (held by the screens of an earlier engine).</summary>
        protected static void ResetStatics()
        {
            GameManager.clip = null;
            typeof(IronSourceHelper).GetProperty("isInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(UIGift).GetField("gift", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            StageListView.listView.Clear();
            foreach (string e in new[] { "OnPickCompleted", "OnPickFailed" })
                typeof(PickerHelper).GetField(e, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            MidiEditor.InputController.doMouseDown = null;
        }

        /// <summary>The start: the splash loads the main scene, which loads the save and shows the menu.</summary>
        protected void StartGame()
        {
            GameManager.userData = null;
            Engine.LoadSceneNow(Player.Scenes.Splash);
            Assert.True(Engine.RunUntil(() => Engine.ActiveSceneIndex == Player.Scenes.Main && GameManager.GameStatus == GameStatus.IDLE, 10f), "the main menu was not reached");
            Engine.Run(1f);
        }

        /// <summary>Runs the start's typed commands, as a person types them; each must find what it names.</summary>
        protected static void Do(params string[] lines)
        {
            var output = new StringWriter();
            foreach (string line in lines) Player.Commands.Execute(line, output);
            Assert.Equal("", output.ToString());
        }

        /// <summary>Scrolls the list to the stage with the arrow buttons, as a person does, and taps its play button.</summary>
        protected static void TapStage(int index)
        {
            for (int i = 0; i < 20 && StageListView.currentIndex != index; i++)
                Do("click " + (StageListView.currentIndex < index ? "ScrollDownButton" : "ScrollUpButton"), "run 0.5");
            StageView view = StageListView.listView.First(v => v.stage.index == index);
            Assert.True(Stubs.Pointer.Click(view.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == "buttonPlay").gameObject));
            Engine.Run(0.5f);
        }

        /// <summary>Runs until the run ends and the game-over screen's reborn panel or result buttons
        /// take clicks.</summary>
        protected static void RunToGameOver()
        {
            Assert.True(Engine.RunUntil(() => GameManager.GameStatus == GameStatus.GAMEOVER, 20f), "the run did not end");
            Assert.True(Engine.RunUntil(() => new[] { "buttonRebornLives", "buttonRebornAds", "buttonRestart" }.Any(b => Player.Commands.Screen().Contains(b + " [button]")), 10f));
            Engine.Run(1f);
        }

        /// <summary>Quits and starts again on the same save folder, as a second start does.</summary>
        protected void Restart()
        {
            Engine.Broadcast("OnApplicationQuit");
            Engine.Reset();
            Engine.PersistentDataPath = DataPath;
            ResetStatics();
            StartGame();
        }

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_PICK_FILE", null);
            Engine.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
