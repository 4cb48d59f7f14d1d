/*
 * Checks game state around the main menu scene: progress saved on pause or by save and reloaded on
 * restart, the reset, A/B group and unlock-all buttons, remote config fetched at start and
 * throttled by its last check time, the beat pulse and per-stage background colours and sprites,
 * the accent gradient, the snapping lists and tabs, and the vibrate switch. Most tests call
 * StartGame first; the UI-part tests build their objects inactive, set private fields through
 * Player.Scenes, then activate them. Environment variables, static events and the resources folder
 * they change are put back in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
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
            // The pause message alone must write the user data, as the storage read right after
            // shows.
            Engine.Broadcast("OnApplicationPause", true);
            Assert.Equal(7, StorageHelper.LoadData<UserData>("userData").lives);

            // Restart reloads from storage, so the checks after it read saved values, not the ones
            // set in memory.
            Restart();
            Assert.Equal(7, GameManager.userData.lives);
            Assert.Equal(3, GameManager.stages[0].stars);
            Assert.Equal(1, GameManager.stages[1].unlock);
            // The label shows the saved lives over the same maximum of 15 that a reset starts
            // from.
            Assert.Contains("liveText \"7/15", Shown);
        }

        [Fact]
        public void ResetDataStartsAgainFromNothing()
        {
            StartGame();
            GameManager.userData.lives = 7;
            GameManager.stages[0].stars = 3;
            // Saved first so the reset has stored progress to wipe, not just in-memory values.
            GameManager.SaveUserData(false);

            Do("click ResetData", "run 0.5");
            Assert.Contains("title \"<size=32>RESET ALL DATA!?</size>\"", Shown);
            Do("click confirmButton", "run 0.5");
            // The reset reloads user data; the wait lasts until it is back and the game is idle,
            // then one more second lets the labels refresh.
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
            // The button cycles A to B to C and back to A; next is the group one click on.
            string next = group == "A" ? "B" : group == "B" ? "C" : "A";
            Do("click buttonAB", "run 0.5");
            Assert.Equal(next, GameManager.userData.ABTesting);
            Assert.Contains("buttonABContent \"" + next + "\"", Shown);
            // Group A sets a minimum game speed of 1.175, B and C set 1.2.
            Assert.Equal(next == "A" ? 1.175f : 1.2f, GameManager.gameConfig.gameSpeedMin);

            Do("click UnlockStages", "run 0.5");
            Assert.All(GameManager.stages, s => Assert.Equal(1, s.unlock));
            // A second click undoes it: the first stage stays unlocked and the second is locked
            // again.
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
            // The game reads remote values from the JSON file this variable names; it is cleared
            // in finally so later tests do not see it.
            Environment.SetEnvironmentVariable("GAME_REMOTE_CONFIG", file);
            try
            {
                StartGame();
                // Two seconds let the fetch and the start-up analytics calls finish.
                Engine.Run(2f);
                Assert.Equal(45, GameManager.gameConfig.timePlayToShowAds);
                Assert.Equal(2, GameManager.gameConfig.rebornCountOnlyAds);
                Assert.Contains(Engine.Logs, l => l.StartsWith("[Analytics] user ABTesting="));
                Assert.Contains(Engine.Logs, l => l.StartsWith("[UnityAnalytics] Comback"));
                Assert.Contains(Engine.Logs, l => l.StartsWith("[Appsflyer] user"));

                File.WriteAllText(file, "{ \"timePlayToShowAds\": 60 }");
                // The file now says 60, but the restart comes within twelve hours of the first
                // fetch, so the stored 45 stays.
                Restart();
                Assert.Equal(45, GameManager.gameConfig.timePlayToShowAds);

                // Moving the last check 13 h back puts it past the twelve-hour limit, so the next
                // restart fetches again.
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
            // The handlers go on static events, so they are removed in finally to keep counting
            // out of later tests.
            RhythmHelper.OnRhythmHandle += onPulse;
            MusicController.OnBeatHandle += onBeat;
            try
            {
                StartGame();
                Assert.True(Engine.RunUntil(() => MusicController.IsRealPlaying, 5f));
                // The centred row's pulsing transform is private, so reflection reads it.
                var pulsing = (Transform)typeof(StageView).GetField("scaleOnBeatTransform", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(StageListView.curStageView);
                float scale = 1f;
                // 240 frames are stepped one by one, keeping the largest x scale seen, so a pulse
                // in any frame is enough to pass.
                for (int i = 0; i < 240; i++)
                {
                    Engine.Step();
                    scale = Math.Max(scale, pulsing.localScale.x);
                }
                Assert.True(pulses > 0 && beats > 0 && scale > 1.01f, pulses + " " + beats + " " + scale);

                Do("click ScrollDownButton", "run 1.5");
                Assert.Same(GameManager.stages[1], GameManager.curStage);
                Color background = Camera.main.backgroundColor;
                // Colour channels are floats from 0 to 1; times 255 and rounded they compare as
                // bytes, here 50, 0, 110 for the second stage.
                Assert.Equal(new[] { 50f, 0f, 110f }, new[] { background.r, background.g, background.b }.Select(c => (float)Math.Round(c * 255)));
            }
            finally
            {
                RhythmHelper.OnRhythmHandle -= onPulse;
                MusicController.OnBeatHandle -= onBeat;
            }
        }

        [Fact]
        public void AStageSetsTheBackgroundWhenThereAreFewerCentreColoursThanMainOnes()
        {
            StartGame();
            Color centre = new Color32(200, 100, 0, 255);
            Color[] main = { new Color32(50, 0, 110, 255), new Color32(110, 0, 50, 255), new Color32(0, 50, 110, 255) };
            // One centre colour against three main ones; the last argument shows up below as the
            // sprite's alpha of 65.
            UIBackgroundColor.Init(new[] { centre }, main, 65);
            Do("click ScrollDownButton", "run 1.5");

            Assert.Same(GameManager.stages[1], GameManager.curStage);
            Color background = Camera.main.backgroundColor;
            // The second stage takes the second main colour, 110, 0, 50.
            Assert.Equal(new[] { 110f, 0f, 50f }, new[] { background.r, background.g, background.b }.Select(c => (float)Math.Round(c * 255)));
            var sprite = (SpriteRenderer)Player.Scenes.Get(UnityEngine.Object.FindObjectOfType<UIBackgroundColor>(), "targetSprite");
            // With only one centre colour, the second stage still gets it, with the alpha given to
            // Init.
            Assert.Equal(new[] { 200f, 100f, 0f, 65f }, new[] { sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a }.Select(c => (float)Math.Round(c * 255)));
        }

        [Fact]
        public void TheBackgroundSpritesFollowTheirIndexWithAShorterSubList()
        {
            StartGame();
            // The background images, in a Resources folder of their own.
            string resources = AppSettings.ResourcesFolder;
            // Saved first and restored in finally, since the folder is static and shared by later
            // tests.
            AppSettings.ResourcesFolder = Path.Combine(DataPath, "Resources");
            try
            {
                Directory.CreateDirectory(Path.Combine(AppSettings.ResourcesFolder, "bg"));
                foreach (string f in new[] { "main0", "main1", "main2", "sub0" })
                    File.WriteAllBytes(Path.Combine(AppSettings.ResourcesFolder, "bg", f + ".png"), new byte[0]);
                UIBackgroundSprite background = GameManager.UIBackgroundSprite;
                // Private fields are set by name: the subfolder and the two name lists, the sub
                // list one entry long.
                Player.Scenes.Set(background, "resourcesPath", "bg");
                Player.Scenes.Set(background, "spritesListMain", new[] { "main0", "main1", "main2" });
                Player.Scenes.Set(background, "spritesListSub", new[] { "sub0" });
                SpriteRenderer main = (SpriteRenderer)Player.Scenes.Get(background, "spriteRendererMain"), sub = (SpriteRenderer)Player.Scenes.Get(background, "spriteRendererSub");

                background.Set(0);
                background.Next();
                Engine.Run(1f);
                // Next moves from index 0 to 1: main takes main1, and the one-entry sub list still
                // yields sub0.
                Assert.Equal(new[] { "main1", "sub0" }, new[] { main.sprite.name, sub.sprite.name });
                // DoChange jumps straight to an index, here 2.
                background.DoChange(2);
                Engine.Run(1f);
                Assert.Equal("main2", main.sprite.name);
            }
            finally
            {
                AppSettings.ResourcesFolder = resources;
            }
        }

        [Fact]
        public void TheAccentGradientIsRedAndDestroyedElementsLeaveTheAccentLists()
        {
            Color[] reds = { new Color32(165, 0, 75, 255), new Color32(200, 25, 25, 255) };
            // No ColorHelper yet: the built-in gradient.
            Assert.Equal(reds, ColorHelper.AccentGradient.colorKeys.Select(k => k.color));

            StartGame();
            UIGradient gradient = AccentElement("Title").GetComponent<UIGradient>();
            GameObject other = AccentElement("Subtitle");
            // One step lets the new elements start and take the accent gradient.
            Engine.Step();
            Assert.Equal(reds, gradient.EffectGradient.colorKeys.Select(k => k.color));

            UnityEngine.Object.Destroy(gradient.gameObject);
            // Unity completes Destroy after the frame, hence the step; setting the accent colour
            // afterwards must leave no entry with a destroyed image and keep the other element's.
            Engine.Step();
            ColorHelper.AccentColor = Color.blue;
            Assert.DoesNotContain(ColorHelper.images, x => !x.image);
            Assert.Contains(ColorHelper.images, x => x.image.gameObject == other);
        }

        /// <summary>A menu image in the accent colours, with its gradient (as UIAccentColor is set on one).</summary>
        private static GameObject AccentElement(string name)
        {
            // UIAccentColor is added last, once its Image and UIGradient exist.
            var go = new GameObject(name);
            go.transform.SetParent(GameObject.Find("Canvas").transform, false);
            go.AddComponent<Image>();
            go.AddComponent<UIGradient>();
            go.AddComponent<UIAccentColor>();
            return go;
        }

        [Fact]
        public void AHorizontalSnapListShowsItsItemsWithinItsMarksAndKeepsGoingAfterARemoval()
        {
            var snap = SnapList<UIHorizontalScrollSnap>();
            Engine.Step();
            // Child 0 of the content is the template item from SnapList, so the four added items
            // are children 1 to 4.
            for (int i = 0; i < 4; i++) snap.AddChild();
            Engine.Run(0.5f);
            GameObject[] items = Enumerable.Range(1, 4).Select(i => snap.contents.GetChild(i).gameObject).ToArray();
            Assert.All(items, item => Assert.True(item.activeSelf));
            // The first item sits by the centre, the last one past the bottom mark.
            Assert.Equal(new[] { true, true, true, false }, items.Select(item => item.transform.GetChild(0).gameObject.activeSelf));

            // The removal is followed by half a second of frames, so any layout pass after it runs
            // before the log check.
            snap.RemoveChild(0, out _);
            Engine.Run(0.5f);
            Assert.DoesNotContain(Engine.Logs, l => l.Contains("Later update"));
        }

        [Fact]
        public void AVerticalSnapListShowsItsItemsWithinItsMarksAndDetachesItemsItKeeps()
        {
            var snap = SnapList<UIVerticalScrollSnap>();
            for (int i = 0; i < 4; i++) snap.Add<CanvasGroup>();
            Engine.Step();
            // UpdateLayout is called directly after a step, placing the four items before their
            // active states are read.
            snap.UpdateLayout();
            // The first item sits by the centre, the last one past the bottom mark.
            Assert.Equal(new[] { true, true, true, false }, snap.items.Select(item => item.gameObject.activeSelf));

            GameObject[] kept = snap.items.Select(item => item.transform.gameObject).ToArray();
            // false keeps the items' objects: the list empties, yet each object survives the next
            // step, since Unity's bool check on an object turns false once it is destroyed.
            snap.RemoveAllChildren(false);
            Engine.Step();
            Assert.Empty(snap.items);
            Assert.All(kept, item => Assert.True(item));
        }

        /// <summary>A snapping list as a scene holds it, on a panel 500 above the world's origin: its
        /// scroll view's content, an item template (a CanvasGroup with a first child), and marks 660
        /// above, at and 660 below its centre; it wakes once these are set.</summary>
        private static T SnapList<T>() where T : Component
        {
            var panel = new GameObject("Panel");
            panel.SetActive(false);
            ((RectTransform)panel.transform).anchoredPosition = new Vector2(0, 500);
            T snap = Player.Scenes.Child<T>(panel.transform, "List");
            var content = (RectTransform)Player.Scenes.Child<VerticalLayoutGroup>(snap.transform, "Content").transform;
            // With 200-high items and spacing 20, the layout puts each item 220 below the one
            // before.
            content.GetComponent<VerticalLayoutGroup>().spacing = 20;
            snap.GetComponent<ScrollRect>().content = content;
            foreach (var (field, y) in new[] { ("topTransform", 660f), ("centerTransform", 0f), ("bottomTransform", -660f) })
            {
                var mark = Player.Scenes.Child<RectTransform>(snap.transform, field);
                mark.anchoredPosition = new Vector2(0, y);
                Player.Scenes.Set(snap, field, mark);
            }
            var item = (RectTransform)Player.Scenes.Child<CanvasGroup>(content, "Item").transform;
            item.sizeDelta = new Vector2(900, 200);
            new GameObject("View").transform.SetParent(item, false);
            Player.Scenes.Set(snap, "detailView", item.gameObject);
            // Only a snap list that is a UIScrollSnap also takes the detail view's RectTransform.
            if (snap is UIScrollSnap list) list.detailViewRectTransform = item;
            panel.SetActive(true);
            return snap;
        }

        [Fact]
        public void TheTabsSelectionFollowsAClickedTabAndHideAll()
        {
            var bar = new GameObject("Tabs");
            // Built inactive so UITabs starts only once its toggles are set.
            bar.SetActive(false);
            var tabs = bar.AddComponent<UITabs>();
            var group = bar.AddComponent<ToggleGroup>();
            // Switch-off is allowed so HideAll can leave every toggle off.
            group.allowSwitchOff = true;
            var toggles = new System.Collections.Generic.List<UITab>();
            var pages = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                UITab tab = Player.Scenes.Child<UITab>(bar.transform, "Tab" + i);
                tab.GetComponent<Toggle>().group = group;
                Player.Scenes.Set(tab, "panel", pages[i] = new GameObject("Page" + i));
                toggles.Add(tab);
            }
            Player.Scenes.Set(tabs, "toggles", toggles);
            bar.SetActive(true);
            Engine.Step();

            // Select is set directly, then a click on Tab1 through the command must move it and
            // show only the second page.
            tabs.Select = 0;
            Assert.Equal(0, tabs.Select);
            Do("toggle Tab1");
            Assert.Equal(1, tabs.Select);
            Assert.Equal(new[] { false, true }, pages.Select(p => p.activeSelf));
            tabs.HideAll();
            // -1 stands for no tab selected.
            Assert.Equal(-1, tabs.Select);
        }

        [Fact]
        public void VibrateDoesNothingBeforeTheVibrateSwitchHasStarted()
        {
            var settings = new GameObject("Settings");
            // Kept inactive, so the UIVibrate component never starts.
            settings.SetActive(false);
            Player.Scenes.Child<UIVibrate>(settings.transform, "UIVibrate");

            // Vibrate is static and is called here with no started switch: it must throw nothing
            // and log nothing.
            Assert.Null(Record.Exception(() => UIVibrate.Vibrate()));
            Assert.DoesNotContain("Vibrate", Engine.Logs);
        }

        [Fact]
        public void TheVibrateSwitchIsKeptAndLeavesTheMusicPlaying()
        {
            StartGame();
            Assert.True(Engine.RunUntil(() => MusicController.IsRealPlaying, 5f));
            Player.Commands.Execute("toggle UIVibrate", TextWriter.Null);
            Engine.Run(0.5f);
            // The switch is stored in PlayerPrefs under toggle_UIVibrate; the default of 1 in the
            // read means a 0 can only come from the toggle.
            Assert.Equal(0, PlayerPrefs.GetInt("toggle_UIVibrate", 1));
            Assert.True(MusicController.IsRealPlaying);

            Player.Commands.Execute("toggle UIVibrate", TextWriter.Null);
            // Turning it back on logs a vibration.
            Assert.Contains("Vibrate", Engine.Logs);
        }
    }
}
