using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs;
using UnityEngine;
using Xunit;
using static Game.Tests.LivesShopTests;

namespace Game.Tests
{
    /// <summary>Saving, the settings of the main scene, remote config and analytics, and the looks.</summary>
    public class SaveLooksTests : GameTest
    {
        [Fact]
        public void ProgressSavedOnPauseComesBackAtTheNextStart()
        {
            StartGame();
            GameManager.userData.lives = 7;
            GameManager.stages[0].stars = 3;
            GameManager.stages[1].unlock = 1;
            Engine.Broadcast("OnApplicationPause", true);
            Assert.Equal(7, StorageHelper.LoadData<UserData>("userData").lives);

            Restart();
            Assert.Equal(7, GameManager.userData.lives);
            Assert.Equal(3, GameManager.stages[0].stars);
            Assert.Equal(1, GameManager.stages[1].unlock);
            Assert.Contains("liveText \"7/15", Shown);
        }

        [Fact]
        public void ResetDataStartsAgainFromNothing()
        {
            StartGame();
            GameManager.userData.lives = 7;
            GameManager.stages[0].stars = 3;
            GameManager.SaveUserData(false);

            Do("click ResetData", "run 0.5");
            Assert.Contains("title \"<size=32>RESET ALL DATA!?</size>\"", Shown);
            Do("click confirmButton", "run 0.5");
            Assert.True(Engine.RunUntil(() => GameManager.userData != null && GameManager.GameStatus == GameStatus.IDLE, 5f));
            Engine.Run(1f);

            Assert.Equal(15, GameManager.userData.lives);
            Assert.Equal(0, GameManager.stages[0].stars);
            Assert.Contains("liveText \"15/15\"", Shown);
        }

        [Fact]
        public void TheGroupSwitchAndTheUnlockAllSwitch()
        {
            StartGame();
            string group = GameManager.userData.ABTesting;
            string next = group == "A" ? "B" : group == "B" ? "C" : "A";
            Do("click buttonAB", "run 0.5");
            Assert.Equal(next, GameManager.userData.ABTesting);
            Assert.Contains("buttonABContent \"" + next + "\"", Shown);
            Assert.Equal(next == "A" ? 1.175f : 1.2f, GameManager.gameConfig.gameSpeedMin);

            Do("click UnlockStages", "run 0.5");
            Assert.All(GameManager.stages, s => Assert.Equal(1, s.unlock));
            Do("click UnlockStages", "run 0.5");
            Assert.Equal(new[] { 1, 0 }, GameManager.stages.Take(2).Select(s => s.unlock));

            Restart();
            Assert.Equal(next, GameManager.userData.ABTesting);
        }

        [Fact]
        public void RemoteValuesAreFetchedAtStartAndNotAgainWithinTwelveHours()
        {
            string file = Path.Combine(DataPath, "remote.json");
            File.WriteAllText(file, "{ \"timePlayToShowAds\": 45, \"rebornCountOnlyAds\": 2 }");
            Environment.SetEnvironmentVariable("GAME_REMOTE_CONFIG", file);
            try
            {
                StartGame();
                Engine.Run(2f);
                Assert.Equal(45, GameManager.gameConfig.timePlayToShowAds);
                Assert.Equal(2, GameManager.gameConfig.rebornCountOnlyAds);
                Assert.Contains(Engine.Logs, l => l.StartsWith("[Analytics] user ABTesting="));
                Assert.Contains(Engine.Logs, l => l.StartsWith("[UnityAnalytics] Comback"));
                Assert.Contains(Engine.Logs, l => l.StartsWith("[Appsflyer] user"));

                File.WriteAllText(file, "{ \"timePlayToShowAds\": 60 }");
                Restart();
                Assert.Equal(45, GameManager.gameConfig.timePlayToShowAds);

                GameManager.gameConfig.lastCheckConfig = DateTime.Now.AddHours(-13).ToString();
                Restart();
                Assert.Equal(60, GameManager.gameConfig.timePlayToShowAds);
                // Absent from the fetched values: the default.
                Assert.Equal(3, GameManager.gameConfig.rebornCountOnlyAds);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_REMOTE_CONFIG", null);
            }
        }

        [Fact]
        public void TheMenuMusicPulsesTheCentredStageAndAStageSetsTheBackground()
        {
            int pulses = 0, beats = 0;
            Action<float> onPulse = v => pulses++;
            Action<Beat> onBeat = b => beats++;
            RhythmHelper.OnRhythmHandle += onPulse;
            MusicController.OnBeatHandle += onBeat;
            try
            {
                StartGame();
                Assert.True(Engine.RunUntil(() => MusicController.IsRealPlaying, 5f));
                var pulsing = (Transform)typeof(StageView).GetField("scaleOnBeatTransform", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(StageListView.curStageView);
                float scale = 1f;
                for (int i = 0; i < 240; i++)
                {
                    Engine.Step();
                    scale = Math.Max(scale, pulsing.localScale.x);
                }
                Assert.True(pulses > 0 && beats > 0 && scale > 1.01f, pulses + " " + beats + " " + scale);

                Do("click ScrollDownButton", "run 1.5");
                Assert.Same(GameManager.stages[1], GameManager.curStage);
                Color background = Camera.main.backgroundColor;
                Assert.Equal(new[] { 50f, 0f, 110f }, new[] { background.r, background.g, background.b }.Select(c => (float)Math.Round(c * 255)));
            }
            finally
            {
                RhythmHelper.OnRhythmHandle -= onPulse;
                MusicController.OnBeatHandle -= onBeat;
            }
        }

        [Fact]
        public void TheVibrateSwitchIsKeptAndLeavesTheMusicPlaying()
        {
            StartGame();
            Assert.True(Engine.RunUntil(() => MusicController.IsRealPlaying, 5f));
            Player.Commands.Execute("toggle UIVibrate", TextWriter.Null);
            Engine.Run(0.5f);
            Assert.Equal(0, PlayerPrefs.GetInt("toggle_UIVibrate", 1));
            Assert.True(MusicController.IsRealPlaying);

            Player.Commands.Execute("toggle UIVibrate", TextWriter.Null);
            Assert.Contains("Vibrate", Engine.Logs);
        }
    }
}
