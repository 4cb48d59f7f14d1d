/*
 * Checks the main scene after StartGame. It covers the stage list taken from the tracks resource
 * of the user's A/B group, the stage selected first, what a restart keeps, and how a short saved
 * list is replaced.
 */
using System.Collections.Generic;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MainSceneTests : GameTest
    {
        private static string[] ListedNames()
        {
            return Object.FindObjectsOfType<StageView>().Select(v => v.stage.name).ToArray();
        }

        [Fact]
        public void StartShowsTheStageListOfTheUsersGroup()
        {
            StartGame();

            string group = GameManager.userData.ABTesting;
            var bundled = JsonUtility.FromJson<TracksData>(Resources.Load<TextAsset>("tracks_" + group).text).tracks;
            // Stages with index 9999 or more are left out, and the rest must match the bundled
            // names in any order.
            Assert.Equal(bundled.Select(s => s.name).OrderBy(n => n), GameManager.stages.Where(s => s.index < 9999).Select(s => s.name).OrderBy(n => n));
            // Every bundled stage has a view in the list.
            Assert.Subset(new HashSet<string>(ListedNames()), new HashSet<string>(bundled.Select(s => s.name)));
            // With no earlier save, the current stage is the bundled one at index 0.
            Assert.Equal(bundled.First(s => s.index == 0).id, GameManager.curStage.id);
            Assert.Contains("MORNING STEP", Player.Commands.Screen());
            Assert.Contains("liveText \"15/15\"", Player.Commands.Screen());
        }

        [Fact]
        public void ASecondStartKeepsTheGroupAndTheLastPlayedStage()
        {
            StartGame();
            string group = GameManager.userData.ABTesting;
            GameManager.userData.lastPlayStage = "s03";
            GameManager.SaveUserData(false);

            Restart();

            Assert.Equal(group, GameManager.userData.ABTesting);
            Assert.Equal("s03", GameManager.curStage.id);
            // The restart also records the build version as the install version.
            Assert.Equal(UIManager.BuildVersion, GameManager.userData.versionInstall);
        }

        [Fact]
        public void FewerThanTenSavedStagesAreReplacedByTheBundledList()
        {
            // A save with one stage, under ten, is dropped for the bundled list.
            var user = new UserData { stages = new List<Stage> { new Stage { id = "old", name = "Old", unlock = 1 } } };
            StorageHelper.SaveData("userData", user);

            StartGame();

            Assert.DoesNotContain(GameManager.stages, s => s.id == "old");
            Assert.True(GameManager.stages.Count >= 10);
        }
    }
}
