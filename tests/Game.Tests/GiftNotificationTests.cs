/*
 * Checks the timed gift and the local notifications. The gift's next time is kept in PlayerPrefs
 * under timeClamp. Tests either set it in the past before StartGame to make the gift due, or call
 * Gift.SetHappyTime and GetHappyTime directly. The notification tests pause the app so that
 * notifications get scheduled on Device, rewrite one notification's Data with Due, fire them and
 * restart on the same save folder, so the next start acts on them. Shown, searched as text, comes
 * from LivesShopTests through the static using.
 */
using System;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;
using static Game.Tests.LivesShopTests;

namespace Game.Tests
{
    /// <summary>The happy-time gift and the local notifications, from the main menu.</summary>
    public class GiftNotificationTests : GameTest
    {
        private static void GiftTimeHasCome()
        {
            // Stores the time a minute in the past, in DateTime's default string form, which
            // DateTime.Parse in the tests reads back. Save makes it visible to the next start.
            PlayerPrefs.SetString("timeClamp", DateTime.Now.AddMinutes(-1).ToString());
            PlayerPrefs.Save();
        }

        [Fact]
        public void AGiftWhoseTimeHasComeIsClaimedAndTheNextHappyTimeSaved()
        {
            GiftTimeHasCome();
            StartGame();
            Assert.Contains("showButtonStatus \"infinite live\"", Shown);

            Do("click showButton", "run 0.5");
            Assert.Contains("clampButtonStatus \"infinite live in 15 minutes\"", Shown);
            Do("click clampButton", "run 2");

            // Fifteen minutes is 900 seconds; the lower bound leaves up to ten seconds for the
            // engine time already run.
            Assert.InRange(GameManager.userData.liveInfinityCountDown, 890, 900);
            // Only the prefix of the countdown is checked, so any display from 00:14:50 to
            // 00:14:59 passes.
            Assert.Contains("liveText \"999+\\n<size=16>00:14:5", Shown);
            Assert.DoesNotContain("clampButton", Shown);
            DateTime next = DateTime.Parse(PlayerPrefs.GetString("timeClamp"));
            Assert.True(next > DateTime.Now);
            // The next happy time must be in the future and fall at 11:30 or 19:30.
            Assert.Contains(next.TimeOfDay, new[] { new TimeSpan(11, 30, 0), new TimeSpan(19, 30, 0) });
        }

        [Fact]
        public void AGiftClaimedBeforeTheMorningSlotComesBackThatSameMorning()
        {
            // A happy time nine hours after this hour puts its morning slot, eight hours before it,
            // within the coming hour.
            int hour = DateTime.Now.Hour + 9;
            // For example, at 10:40, hour is 19 and the morning slot is 11:00 today. An hour past
            // 23, as at 20:00 giving 29, still adds up from today's midnight.
            DateTime morning = DateTime.Today.AddHours(hour - 8);
            Gift next = Gift.SetHappyTime(hour, 0, 15, true);
            Assert.Equal(morning, next.timeClamp);
            Assert.Equal(RewardType.Live, next.rewardType);

            // An unreadable stored time must be rebuilt to the same morning slot.
            PlayerPrefs.SetString("timeClamp", "not a time");
            Assert.Equal(morning, Gift.GetHappyTime(hour, 0).timeClamp);
        }

        [Fact]
        public void AVideoDoublesTheGift()
        {
            GiftTimeHasCome();
            StartGame();
            Do("click showButton", "run 0.5");
            Assert.Contains("x2ButtonContent \"X2 +15 minutes\"", Shown);
            Do("click x2Button", "run 3.5");

            // A doubled gift is 30 minutes, which is 1800 seconds.
            Assert.InRange(GameManager.userData.liveInfinityCountDown, 1790, 1800);
        }

        [Fact]
        public void TheFirstGiftComesAtTheNextFiveMinuteMarkAndAnUnreadableTimeIsRebuilt()
        {
            DateTime before = DateTime.Now;
            // With no stored time, the first gift is not due yet. It lands on the next five-minute
            // mark, at most five minutes ahead (10:42 gives 10:45), and is stored as timeClamp.
            Gift first = Gift.GetHappyTime(19, 30);
            Assert.Equal(GiftStatus.NotTime, first.status);
            Assert.Equal(0, first.timeClamp.Minute % 5);
            Assert.InRange(first.timeClamp, before, before.AddMinutes(5));
            Assert.Equal(first.timeClamp.ToString(), PlayerPrefs.GetString("timeClamp"));

            PlayerPrefs.SetString("timeClamp", "not a time");
            // An unreadable value is replaced by a future time at minute 30, which is also written
            // back.
            Gift rebuilt = Gift.GetHappyTime(19, 30);
            Assert.True(rebuilt.timeClamp > DateTime.Now);
            Assert.Equal(30, rebuilt.timeClamp.Minute);
            Assert.Equal(rebuilt.timeClamp.ToString(), PlayerPrefs.GetString("timeClamp"));
        }

        /// <summary>As if the notification's own time had come and gone.</summary>
        private static void Due(string name, int minutesAgo, RewardType type, int value)
        {
            // Single throws unless exactly one notification has that name. The name must also be a
            // DataType member, or Enum.Parse throws. The data's time is set minutesAgo before now.
            Device.Notifications.Single(n => n.Name == name).Data =
                JsonUtility.ToJson(new NotiData((DataType)Enum.Parse(typeof(DataType), name), DateTime.Now.AddMinutes(-minutesAgo), type, value));
        }

        [Fact]
        public void NotificationsSetOnPauseAreActedOnAtTheNextStart()
        {
            StartGame();
            GameManager.userData.lives = 5;
            Engine.Broadcast("OnApplicationPause", true);
            // Assert.Subset takes the superset first, so all five names must be among the
            // notifications scheduled on pause, and others may be scheduled too.
            Assert.Subset(Device.Notifications.Select(n => n.Name).ToHashSet(),
                new[] { "RemiderOne", "RemiderTwo", "RemiderThree", "HappyTime", "LiveIsFull" }.ToHashSet());

            // RemiderTwo is made due a minute ago with 15 minutes of infinite lives, so the
            // restart shows that gift and logs a comeback from that push.
            Due("RemiderTwo", 1, RewardType.LiveInfinite, 15);
            Device.FireNotifications();
            Restart();
            Engine.Run(1f);

            Assert.Contains("clampButtonTitle \"SPECIAL FOR YOU\"", Shown);
            Assert.Contains("message \"Woo.... You've got 15 minutes Infinite live ...!\"", Shown);
            Assert.Contains(Engine.Logs, l => l.StartsWith("[Analytics] Comback") && l.Contains("from=PushLocal_RemiderTwo"));
        }

        [Fact]
        public void RemindersSetOnPauseFireAtHalfPastFiveOfTheirDay()
        {
            StartGame();
            Engine.Broadcast("OnApplicationPause", true);
            foreach (var (name, days) in new[] { ("RemiderOne", 1), ("RemiderTwo", 2), ("RemiderThree", 3) })
            {
                DateTime fireAt = Device.Notifications.Single(n => n.Name == name).FireAt;
                // Each reminder must fire within five seconds of 17:30 on the day that many days
                // ahead of today.
                Assert.InRange(fireAt - DateTime.Today.AddDays(days).AddHours(17.5), TimeSpan.FromSeconds(-5), TimeSpan.FromSeconds(5));
            }
        }

        [Fact]
        public void ANotificationReceivedWhileRunningReachesItsSubscribers()
        {
            StartGame();
            NotiData received = null;
            NotifiHelper.instance.OnNotifiReceice += n => received = n;

            // The plugin answers as UnitySendMessage does, through the object and method the game registered.
            var calls = Device.Calls.Where(c => c.ClassName == NotifiHelper.javaClass).ToList();
            // The last registration wins, so the callback object and method are taken from the
            // latest calls made to the Java class.
            string receiver = (string)calls.Last(c => c.Method == "SetCallbackObject").Args[0];
            string method = (string)calls.Last(c => c.Method == "SetCallbackMethodSuccess").Args[0];
            GameObject.Find(receiver).SendMessage(method, JsonUtility.ToJson(new NotiData(DataType.HappyTime, DateTime.Now, RewardType.Live, 15)));

            // If the event never fires, received stays null and the null-conditional gives null,
            // which fails the comparison instead of throwing.
            Assert.Equal(DataType.HappyTime, received?.id);
        }

        [Fact]
        public void TheOldestDueNotificationDecidesAndOneWithoutRewardShowsTheOffer()
        {
            StartGame();
            GameManager.userData.lives = 5;
            Engine.Broadcast("OnApplicationPause", true);
            // LiveIsFull is due 10 minutes ago with value 0, and RemiderOne is due 5 minutes ago
            // with 15 minutes. The older one decides, and without a reward the pass offer is shown
            // instead of the gift.
            Due("LiveIsFull", 10, RewardType.LiveInfinite, 0);
            Due("RemiderOne", 5, RewardType.LiveInfinite, 15);
            Device.FireNotifications();
            Restart();
            Engine.Run(1f);

            Assert.Contains("panelUnlimitedPass12h", Shown);
            Assert.DoesNotContain("clampButton", Shown);
        }
    }
}
