/*
 * Drives the game from the main menu to check lives and their refill over time, the lives shop,
 * passes, rewarded videos, the automatic pass offer, a video reborn at a checkpoint and stage
 * unlocks. Tests that need a given save write it with SaveUser before StartGame. They advance time
 * with Engine.Run or RunUntil, and read results from the screen text, GameManager's user data and
 * Engine.Logs. A purchase is made to succeed by calling SucceedNextPurchaseForTest just before the
 * buying click.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Lives, the shop and its offers, and stage unlocks, from the main menu.</summary>
    public class LivesShopTests : GameTest
    {
        /// <summary>
        /// The whole current screen as text; asserts look in it for an object name and its quoted
        /// text, such as liveText "15/15".
        /// </summary>
        internal static string Shown { get { return Player.Commands.Screen(); } }

        /// <summary>
        /// Replaces the stored userData with a new one after the test's edit, and has to run before
        /// StartGame for the game to load it.
        /// </summary>
        internal static void SaveUser(Action<UserData> edit)
        {
            var user = new UserData { totalPlay = 1, updateTime = DateTime.Now.ToString() };
            edit(user);
            StorageHelper.SaveData("userData", user);
        }

        [Fact]
        public void LivesRefillOnTheirOwnAndNoLifeLeftOpensTheShop()
        {
            // Three seconds a life: the save's time is kept to the second, so up to one of them may count as passed.
            SaveUser(u => u.gameConfig.liveBySeconds = 3);
            StartGame();
            // The fresh save has no lives, so it shows 0/15 over a countdown whose minutes are 00
            // and whose seconds start with 0, which holds for a 3 s interval.
            Assert.Contains("liveText \"0/15\\n<size=16>00:0", Shown);

            Do("click buttonPlay", "run 0.5");
            Assert.Contains("message \"Not enough lives to play!\"", Shown);
            Assert.Contains("buttonLiveByAds", Shown);
            Assert.Equal(GameStatus.IDLE, GameManager.GameStatus);

            // With the 0.5 s already run this makes 3 s, one whole interval, so at least one life
            // has come back.
            Engine.Run(2.5f);
            Assert.True(GameManager.userData.lives >= 1);
            Assert.Contains("liveText \"" + GameManager.userData.lives + "/15", Shown);
        }

        [Fact]
        public void TimeAwayCountsWholeIntervalsUpToTheMaximum()
        {
            SaveUser(u => { u.lives = 3; u.updateTime = DateTime.Now.AddSeconds(-650).ToString(); });
            StartGame();
            // 650 s at 300 s a life: two lives.
            Assert.Equal(5, GameManager.userData.lives);

            // Two hours away is 24 intervals of 300 s, more than the 10 lives missing, so Check
            // stops at 15.
            GameManager.userData.updateTime = DateTime.Now.AddHours(-2).ToString();
            GameManager.UILive.Check();
            Assert.Equal(15, GameManager.userData.lives);

            GameManager.userData.lives = 2;
            // A future update time gives negative time away, which neither adds nor takes lives.
            GameManager.userData.updateTime = DateTime.Now.AddHours(1).ToString();
            GameManager.UILive.Check();
            Assert.Equal(2, GameManager.userData.lives);
        }

        [Fact]
        public void TimeAwayShortensARunningCountdownOnce()
        {
            SaveUser(u => { u.lives = 3; u.liveCountDown = 200; u.updateTime = DateTime.Now.AddSeconds(-50).ToString(); });
            StartGame();
            // 200 s left less 50 s away, less the start's own seconds.
            Assert.Equal(3, GameManager.userData.lives);
            // 200 less 50 gives the top of 150. Taking the 50 s off twice would give 100, below
            // the bottom, and 50 s ends no countdown, so lives stay 3.
            Assert.InRange(GameManager.userData.liveCountDown, 120, 150);
        }

        [Fact]
        public void APassCountsDownAndLivesAreNotSpentMeanwhile()
        {
            StartGame();
            Do("click liveButton", "run 0.5");
            Store.SucceedNextPurchaseForTest();
            Do("click buyUnlimitedPass24h", "run 2.5");

            Assert.Contains("Limited</size>\\n<size=16>23:59:5", Shown);
            // During the pass, spending a life still leaves 15, and play is allowed even with
            // lives forced to 0.
            GameManager.UILive.AddLife(-1);
            Assert.Equal(15, GameManager.userData.lives);
            GameManager.userData.lives = 0;
            Assert.True(GameManager.UILive.IsCanPlay);
        }

        [Fact]
        public void APurchaseIsRefusedUnpaidAndGrantedOnlyWhenPaid()
        {
            StartGame();
            Do("click liveButton", "run 0.5");
            Assert.Contains("title \"Lives\"", Shown);
            Assert.Contains("title \"Get 15 lives free\"", Shown);

            // No purchase was set to succeed, so the buy fails: lives stay 15, an error shows and
            // a fail event is logged.
            Do("click buyLives", "run 0.5");
            Assert.Equal(15, GameManager.userData.lives);
            Assert.Contains("message \"Something wrongs... please try again!\"", Shown);
            Assert.Contains(Engine.Logs, l => l.StartsWith("[Analytics] IAP") && l.EndsWith("productId=Lives action=fail"));
            Do("run 3");
            Assert.DoesNotContain("Something wrongs", Shown);

            Store.SucceedNextPurchaseForTest();
            Do("click buyLives", "run 0.5");
            // The pack adds 50 lives, taking 15 to 65, which passes the 15 that refills stop at,
            // and the new count is saved at once.
            Assert.Equal(65, GameManager.userData.lives);
            Assert.Contains("message \"Thanks for loving me!\"", Shown);
            Assert.Equal(65, StorageHelper.LoadData<UserData>("userData").lives);
            Assert.Contains(Engine.Logs, l => l.StartsWith("[Analytics] iap_success") && l.Contains("lives"));
        }

        [Fact]
        public void AVideoInTheShopGivesLives()
        {
            StartGame();
            Do("click liveButton", "run 0.5");
            Do("click buttonLiveByAds", "run 2.5");

            // The video adds 15 lives, taking 15 to 30.
            Assert.Equal(30, GameManager.userData.lives);
            Assert.DoesNotContain("buttonLiveByAds", Shown);
            Assert.Contains("[IronSource] rewarded video shown: Lives", Engine.Logs);
        }

        [Fact]
        public void AVideoTheNetworkFailsToShowAnswersNo()
        {
            StartGame();
            // The network still shows an interstitial, so it refuses the video it had ready.
            GameManager.AdInterstitial.Load();
            Engine.Run(0.5f);
            // Loaded, given 0.5 s and then shown, the interstitial is on screen when the video is
            // asked for.
            GameManager.AdInterstitial.Show(ok => { });
            Engine.Run(0.1f);
            // Nullable so the wait can tell no answer from an answer of false.
            bool? rewarded = null;
            GameManager.AdVideoReward.Show(ok => rewarded = ok, "Lives");

            Assert.True(Engine.RunUntil(() => rewarded != null, 3f), "the video's caller got no answer");
            Assert.False(rewarded.Value);
        }

        [Fact]
        public void TheAutoOfferPicksItsPassByThePlayersCountersAndWaitsBeforeTheNext()
        {
            StartGame();
            UserData user = GameManager.userData;
            user.stages[0].stars = 1;
            user.totalPlay = 7;
            user.session = 6;
            // One star, 7 plays and session 6 make the auto offer pick the 6 h pass, whose
            // countdown has run about a second.
            GameManager.UIIAP.ShowOffferAuto();
            Engine.Run(1f);
            Assert.Contains("panelUnlimitedPass6h", Shown);
            Assert.Contains("limitedTimeOfferTxt \"End in 05:59:5", Shown);

            Player.Commands.Execute("key Escape", TextWriter.Null);
            Engine.Run(1f);
            user.session = 12;
            // A second auto offer soon after shows no pass panel, while limitedTimeButton reopens
            // the 6 h pass.
            GameManager.UIIAP.ShowOffferAuto();
            Engine.Run(1f);
            Assert.DoesNotContain("panelUnlimitedPass", Shown);

            Do("click limitedTimeButton", "run 0.5");
            Assert.Contains("panelUnlimitedPass6h", Shown);
        }

        [Fact]
        public void AVideoRebornsFromTheCheckpointWithoutSpendingLives()
        {
            StartGame();
            // Three reborns by lives already used on this stage: only the video is offered.
            typeof(UIGameOver).GetField("rebornCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, GameManager.gameConfig.rebornCountOnlyAds);
            Do("click buttonPlay", "run 0.5");
            Assert.True(Engine.RunUntil(() => Engine.FindGameObject("playButton", false) != null, 10f), "the stage did not load");
            Do("click playButton", "run 0.5");
            var maps = GameController.Circles.spawnMapDatas;
            // FindIndex gives the first spawn marked as a checkpoint, or -1 if there is none, in
            // which case the loop does not run.
            int checkpoint = maps.FindIndex(m => m.checkPoint == 1);
            for (int i = 0; i <= checkpoint; i++)
            {
                // Each tap waits, up to 5 s, for the player's play time to reach that spawn's
                // time.
                Engine.RunUntil(() => GameController.Player.timePlay >= maps[i].atTime, 5f);
                Player.Commands.Execute("tap TouchPanel", TextWriter.Null);
            }
            RunToGameOver();
            int lives = GameManager.userData.lives;

            Do("click buttonRebornAds", "run 0.5");
            Assert.True(Engine.RunUntil(() => Engine.FindGameObject("playButton", false) != null, 5f));
            Assert.Equal(GameStatus.REBORNCHECKPOINT, GameManager.GameStatus);
            Assert.Equal(lives, GameManager.userData.lives);
            Assert.Contains("[IronSource] rewarded video shown: Reborn", Engine.Logs);
        }

        [Fact]
        public void ALockedStageOpensByAVideoOrPointsToTheStageBefore()
        {
            StartGame();
            TapStage(4);
            Assert.Contains("Do you want to unlock\\n\\n<size=32>“FALLING RAIN„", Shown);
            Do("click watchAdsButton", "run 2.5");
            Assert.Equal(1, GameManager.stages[4].unlock);

            TapStage(1);
            Assert.Contains("You must get 1 stars of\\n\\n<size=32>“MORNING STEP„", Shown);
        }

        [Fact]
        public void ThePreviousStagesStarsOrATimedUnlockOpenAStage()
        {
            StartGame();
            var stages = GameManager.stages;
            stages[2].stars = 2;
            StageListView.FillData();
            Assert.Equal(1, stages[3].unlock);

            // unlockTemp holds DateTime ticks; set an hour ahead, it keeps stage 5 open, so
            // tapping the stage starts loading instead of showing a popup.
            stages[5].unlockTemp = DateTime.Now.AddHours(1).Ticks;
            TapStage(5);
            Assert.Equal(GameStatus.LOADING, GameManager.GameStatus);
        }
    }
}
