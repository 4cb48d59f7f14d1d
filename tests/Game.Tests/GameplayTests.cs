/*
 * Plays stages from the main menu through typed commands, taps on the touch panel and timed engine
 * runs, then checks the run state, statistics, saved stage data, screen text and logs. Each test
 * gets a fresh engine and save folder from GameTest. A test opens a stage and presses play before
 * it taps, and reaches the game-over screen before it clicks that screen's buttons. Maps reads the
 * spawned maps of the loaded stage, so its indexes and beat times mean something only once a stage
 * is open.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A stage played from the main menu: auto-play, taps, pause, game over, restart, reborn.</summary>
    public class GameplayTests : GameTest
    {

        /// <summary>
        /// Passes false where tests that look for hidden objects pass true, so the tests use it as
        /// a check that the object is currently shown.
        /// </summary>
        private static bool Shown(string name) { return Engine.FindGameObject(name, false) != null; }

        /// <summary>
        /// This is read from the controller on every use and never cached, so after a reborn or a
        /// restart it gives whatever list the controller holds then.
        /// </summary>
        private static List<MapState> Maps { get { return GameController.Circles.spawnMapDatas; } }

        /// <summary>From the menu: the first stage loads and waits on its play button.</summary>
        private void OpenFirstStage()
        {
            StartGame();
            // Clicks the play button of the first stage entry in the menu's list content.
            Do("click Main/StageList/Content/Stage(Clone)/View/buttonPlay");
            Assert.True(Engine.RunUntil(() => Shown("playButton"), 10f), "the stage did not load");
        }

        private static void Play()
        {
            Do("click playButton");
            // Pressing play is not enough by itself, because later taps are timed against
            // timePlay. This waits up to three seconds of engine time for the controller to report
            // START.
            Assert.True(Engine.RunUntil(() => GameController.GCState == GCState.START, 3f));
        }

        /// <summary>Taps the touch panel on the beat of each map up to the given one (that one early by
        /// the given seconds).</summary>
        private static void TapOnBeats(int lastMap, float early = 0f)
        {
            // The bound is inclusive, so lastMap itself is tapped. For example, lastMap 1 with
            // early 0.3 taps at Maps[0].atTime and at Maps[1].atTime - 0.3.
            for (int i = 0; i <= lastMap; i++)
            {
                float at = Maps[i].atTime - (i == lastMap ? early : 0f);
                // The result of RunUntil is ignored, so if the beat is not reached within 5
                // seconds the tap still happens at whatever time it is.
                Engine.RunUntil(() => GameController.Player.timePlay >= at, 5f);
                Do("tap TouchPanel");
            }
        }

        [Fact]
        public void AutoPlayCompletesTheStageWithStarsAndUnlocksTheNext()
        {
            OpenFirstStage();
            // Turns auto-play on before the play button is pressed, so this run needs no taps.
            Do("toggle Auto");
            Play();
            RunToGameOver();

            Assert.True(GameController.instance.isGameComplete);
            Assert.Equal(3, GameStatistics.Stars);
            Assert.True(Shown("buttonNext"));
            Assert.Equal(3, GameManager.stages.First(s => s.index == 0).stars);
            Assert.Equal(1, GameManager.stages.First(s => s.index == 1).unlock);
            Assert.Contains("comboTxt \"<size=14>x</size>15\"", Player.Commands.Screen());
            // A completed run with stars logs an interstitial; the no-tap test below expects the
            // pass offer instead.
            Assert.Contains("[IronSource] interstitial shown: DefaultRewardedVideo", Engine.Logs);
        }

        [Fact]
        public void WithoutTapsTheRunnerDiesAtTheFirstSpike()
        {
            OpenFirstStage();
            Play();
            RunToGameOver();

            Assert.False(GameController.instance.isGameComplete);
            Assert.Equal(PlayerState.DIE, GameController.Player.state);
            // Dying before the second map's beat time means the run ended at the first spike.
            Assert.True(GameController.Player.timePlay < Maps[1].atTime);
            Assert.Equal(0, GameStatistics.Stars);
            Assert.True(Shown("buttonRestart"));
            Assert.False(Shown("buttonRebornLives"));
            // No stars: the pass offer instead of an interstitial.
            Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("[IronSource] interstitial shown"));
            Assert.Contains("panelUnlimitedPass12h", Player.Commands.Screen());
        }

        [Fact]
        public void PauseHoldsTheRunAndResumeGoesOnFromThere()
        {
            OpenFirstStage();
            Do("toggle Auto");
            Play();
            Engine.Run(3f);
            Do("click pauseButton");
            // These values are snapshotted right after the pause, and two seconds later they must
            // be exactly equal, so any drift at all fails the test.
            float rotation = GameController.Player.currRotation, music = MusicController.TimeReal;
            Engine.Run(2f);
            Assert.Equal(rotation, GameController.Player.currRotation);
            Assert.Equal(music, MusicController.TimeReal);
            Assert.True(Shown("resumeButton"));

            Do("click resumeButton");
            Engine.Run(0.5f);
            // Half a second after resuming, the rotation must have moved on by 10 to 60 and the
            // music by 0.2 to 0.8 seconds. The ranges leave room for frame steps.
            Assert.InRange(GameController.Player.currRotation, rotation + 10f, rotation + 60f);
            Assert.InRange(MusicController.TimeReal, music + 0.2f, music + 0.8f);
            RunToGameOver();
            Assert.True(GameController.instance.isGameComplete);
        }

        [Fact]
        public void RestartFromTheGameOverCostsALife()
        {
            OpenFirstStage();
            Play();
            RunToGameOver();
            // Lives are read on the game-over screen, before the restart, so that the comparison
            // below isolates the cost of restarting.
            int lives = GameManager.userData.lives;

            Do("click buttonRestart");
            Assert.True(Engine.RunUntil(() => Shown("playButton"), 5f));
            Play();

            Assert.Equal(lives - 1, GameManager.userData.lives);
            // With one decimal of precision, timePlay must round to 0.0, so it must be under 0.05
            // and the run starts from the beginning.
            Assert.Equal(0f, GameController.Player.timePlay, 1);
        }

        [Fact]
        public void ARebornByLivesGoesOnFromTheLastCheckpoint()
        {
            OpenFirstStage();
            Play();
            // This is the first map marked as checkpoint 1. If there were none, FindIndex would
            // give -1, TapOnBeats would tap nothing and Maps[checkpoint] would throw.
            int checkpoint = Maps.FindIndex(m => m.checkPoint == 1);
            // Taps run through the checkpoint map and then stop, so the runner dies after the
            // checkpoint, which the assertions below take to be worth one star.
            TapOnBeats(checkpoint);
            RunToGameOver();
            Assert.Equal(1, GameStatistics.Stars);
            Assert.True(Shown("buttonRebornLives"));
            int lives = GameManager.userData.lives, score = GameStatistics.Score;

            Do("click buttonRebornLives");
            Assert.True(Engine.RunUntil(() => Shown("playButton"), 5f));
            Play();

            Assert.Equal(lives - 1, GameManager.userData.lives);
            // With zero decimals, the rotation after the reborn must round to the checkpoint map's
            // point.
            Assert.Equal(Maps[checkpoint].point, GameController.Player.currRotation, 0);
            // The music must resume between 0.1 s before and 0.3 s after the checkpoint's beat
            // time.
            Assert.InRange(MusicController.TimeReal, Maps[checkpoint].atTime - 0.1f, Maps[checkpoint].atTime + 0.3f);
            Assert.Equal(score, GameStatistics.Score);
        }

        [Fact]
        public void ARebornDrawsTheFakeLightAlongTheCircle()
        {
            OpenFirstStage();
            Play();
            TapOnBeats(Maps.FindIndex(m => m.checkPoint == 1));
            RunToGameOver();
            // The spline is taken before the reborn, so the check below reads this same object two
            // seconds after the stage reloads.
            UnityEngine.U2D.Spline light = Object.FindObjectOfType<EffectController>().playerFakeLight.spriteShapeController.spline;

            Do("click buttonRebornLives");
            Assert.True(Engine.RunUntil(() => Shown("playButton"), 5f));
            Engine.Run(2f);
            Assert.True(light.GetPointCount() > 2, "points: " + light.GetPointCount());
        }

        [Fact]
        public void APlayAfterACompletedRunStartsWithoutItsScoreAndStars()
        {
            OpenFirstStage();
            Do("toggle Auto");
            Play();
            RunToGameOver();
            Do("click buttonBack");
            Engine.Run(2f);
            // A second toggle switches auto-play off again, so the replay gets no taps. Its score
            // and stars must then be zero, while the first run's 3 saved stars stay.
            Do("toggle Auto");
            Do("click Main/StageList/Content/Stage(Clone)/View/buttonPlay");
            Assert.True(Engine.RunUntil(() => Shown("playButton"), 10f));
            Play();
            RunToGameOver();

            Assert.Equal(0, GameStatistics.Score);
            Assert.Equal(0, GameStatistics.Stars);
            Assert.Equal(3, GameManager.stages.First(s => s.index == 0).stars);
        }

        [Fact]
        public void AutoPlayOfALaterStageMeetsRunFallAndFakeTrapsAndCompletes()
        {
            StartGame();
            Do("toggle UnlockStages");
            // UnlockStages makes index 7 playable, and TapStage scrolls the list to it with the
            // arrow buttons.
            TapStage(7);
            Assert.True(Engine.RunUntil(() => Shown("playButton"), 10f), "the stage did not load");
            Do("toggle Auto");
            Play();
            RunToGameOver();

            // SPIKE_NORMAL is filtered out, so this lists only the special traps, and the order
            // matters in the comparison.
            Assert.Equal(new[] { MapKind.SPIKE_RUN_RIGHT, MapKind.SPIKE_FAKE_ACTION, MapKind.SPIKE_FALL_DOWN, MapKind.SPIKE_FAKE_ACTION, MapKind.SPIKE_FALL_DOWN },
                Maps.Select(m => m.mapKind).Where(k => k != MapKind.SPIKE_NORMAL));
            Assert.True(GameController.instance.isGameComplete);
            Assert.Equal(3, GameStatistics.Stars);
        }

        // ---- the rules these rest on ----

        [Fact]
        public void ATapBeforeTheTimingWindowScoresNothingAndTheSpikeKills()
        {
            OpenFirstStage();
            Play();
            // The first beat is tapped on time and the second 0.3 s early, so only the first
            // scores and the runner dies before the third map.
            TapOnBeats(1, 0.3f);
            RunToGameOver();

            Assert.Equal(1, GameStatistics.Score);
            Assert.True(GameController.Player.timePlay < Maps[2].atTime);
        }

        [Fact]
        public void CheckpointsForStarsSitAtThirtyAndSixtyPercentOfTheSong()
        {
            OpenFirstStage();
            // The song end is the last map's time plus currSpeed. For example, with an end of 100,
            // checkpoint 1 must be the first map at or after 30 and checkpoint 2 the first map at
            // or after 60.
            float end = Maps.Last().atTime + GameController.Player.currSpeed;

            Assert.Equal(Maps.FindIndex(m => m.atTime >= 0.3f * end), Maps.FindIndex(m => m.checkPoint == 1));
            Assert.Equal(Maps.FindIndex(m => m.atTime >= 0.6f * end), Maps.FindIndex(m => m.checkPoint == 2));
            // Opening the stage alone earns no stars.
            Assert.Equal(0, GameStatistics.Stars);
        }

        [Fact]
        public void TheNextStageUnlocksWithEnoughStars()
        {
            StartGame();
            Stage first = GameManager.stages.First(s => s.index == 0), second = GameManager.stages.First(s => s.index == 1);

            GameManager.curStage = first;
            // From the first stage, 0 stars unlocks nothing and 1 star gives the second stage.
            // Once the first stage's unlockTemp is an hour ahead, even 3 stars give null.
            Assert.Null(GameManager.unlockStage(0));
            Assert.Same(second, GameManager.unlockStage(1));
            first.unlockTemp = System.DateTime.Now.AddHours(1).Ticks;
            Assert.Null(GameManager.unlockStage(3));

            GameManager.curStage = second;
            // From the second stage, the threshold is gameConfig.unlockWithStars: one star fewer
            // gives null, and exactly that many unlocks a stage.
            Assert.Null(GameManager.unlockStage(GameManager.gameConfig.unlockWithStars - 1));
            Assert.NotNull(GameManager.unlockStage(GameManager.gameConfig.unlockWithStars));
        }
    }
}
