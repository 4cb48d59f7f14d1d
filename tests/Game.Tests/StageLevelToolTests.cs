/*
 * These tests drive the level-curve popup through scripted clicks, typing and timed runs. They
 * check its rows, the chart's LineRenderer points, the log lines it writes and the values
 * LevelManager returns once a table is saved. The fields snapshot the three level tables and the
 * current stage, and Dispose writes them back with LevelManager.Set, so a save in one test does
 * not carry into the next. The constructor starts the game and selects the stage whose index is 2
 * before any test body runs.
 */
using System.IO;
using System.Linq;
using Player;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level-curve popup, on the game's level tables as GameManager sets them from GameConfig.</summary>
    public class StageLevelToolTests : GameTest
    {
        private static readonly LevelType[] Types = { LevelType.Stage, LevelType.Design, LevelType.Process };
        /// <summary>
        /// Field initializers run before the constructor body, so this copy is taken before
        /// StartGame.
        /// </summary>
        private readonly byte[][] tablesBefore = Types.Select(t => StageLevel.convertToList(StageLevelManager.get(t).GetStageLevels())).ToArray();
        private readonly Stage stageBefore = GameManager.curStage;

        public StageLevelToolTests()
        {
            StartGame();
            GameManager.curStage = GameManager.stages.First(s => s.index == 2);
        }

        public override void Dispose()
        {
            // Types and tablesBefore share their order, so each saved table goes back to its own
            // level type.
            for (int i = 0; i < Types.Length; i++) LevelManager.Set(tablesBefore[i], Types[i]);
            GameManager.curStage = stageBefore;
            base.Dispose();
        }

        /// <summary>Opens the popup by the tools hub's button for that table.</summary>
        private static void Open(LevelType type)
        {
            // Stage, Design and every other type open through three different hub buttons, and the
            // half-second run lets the popup appear before the test looks for its parts.
            Do("click " + (type == LevelType.Stage ? "btnStageLevel" : type == LevelType.Design ? "btnGameLevel" : "btnLevel"));
            Engine.Run(0.5f);
        }

        private static LineRenderer Line() { return Object.FindObjectOfType<ChartController>().GetComponentInChildren<LineRenderer>(); }

        private static ItemStepController[] Rows()
        {
            return Engine.FindGameObject("scrollStepsController/content", false).GetComponentsInChildren<ItemStepController>();
        }

        private static void AssertNoErrors()
        {
            Assert.Empty(Engine.Exceptions);
            Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void AStepEditedInThePopupChangesTheGameValueForThatStage()
        {
            Open(LevelType.Stage);
            // This is the stored value before the edit, so the final check proves the save changed
            // it.
            Assert.Equal(12f, LevelManager.GetValue(LevelType.Stage, 9, 0, 14));

            Do("click Item3", "type Item3/ifLevel 7", "click btnDrawChart", "click btnSave");

            // After the click, the selected row's image alpha reads as 128 out of 255.
            Assert.Equal(128f / 255f, Engine.FindGameObject("Item3", false).GetComponent<RawImage>().color.a, 4);
            // With the chart spanning 0 to 14 over 300 units, level 7 maps to 7 * 300 / 14 - 150 =
            // 0.
            Assert.Equal(0f, Line().GetPosition(9).y, 3);
            Assert.Contains("Save finished!", Engine.Logs);
            Assert.Equal(7f, LevelManager.GetValue(LevelType.Stage, 9, 0, 14));
            AssertNoErrors();
        }

        [Fact]
        public void TheChartFollowsTheEasingOfTheStep()
        {
            Open(LevelType.Stage);

            Do("type Item2/ddMode IN", "type Item2/ddType Cubic", "click btnDrawChart");

            // Stage 4 (level 2) to stage 9 (level 12), eased as t cubed; the top value 14 is the chart's top.
            float[] levels = { 2.08f, 2.64f, 4.16f, 7.12f };
            for (int i = 0; i < levels.Length; i++)
                Assert.Equal(levels[i] * 300f / 14f - 150f, Line().GetPosition(5 + i).y, 3);
            // The easing is stored on the second step, the one the typing edited.
            Assert.Equal(EasingType.Cubic, StageLevelManager.CurrLevelStages[1].easingType);
            AssertNoErrors();
        }

        [Fact]
        public void EachLevelTypeOpensItsOwnTable()
        {
            var expected = new[]
            {
                (title: "STAGE LEVEL MANAGER", item: "STEP", stages: new[] { 0, 4, 9, 14 }),
                (title: "GAME LEVEL MANAGER", item: "TRAP", stages: new[] { 1, 3, 5, 7, 9 }),
                (title: "LEVEL MANAGER", item: "STEP", stages: new[] { 0, 3, 6, 9 }),
            };
            for (int t = 0; t < Types.Length; t++)
            {
                Open(Types[t]);

                Assert.Equal(expected[t].title, Engine.FindGameObject("txtTile", false).GetComponent<Text>().text);
                ItemStepController[] rows = Rows();
                // The rows must list exactly these stages, in this order, for each table.
                Assert.Equal(expected[t].stages, rows.Select(r => int.Parse(r.transform.Find("ifStage").GetComponent<InputField>().text)));
                // The last row's title is the item word plus the row count, such as "STEP 4".
                Assert.Equal(expected[t].item + " " + rows.Length, rows.Last().transform.Find("lblTitle").GetComponent<Text>().text);
                // The chart has one point for each stage from 0 to the last step, so 14 gives 15
                // points.
                Assert.Equal(expected[t].stages.Last() + 1, Line().positionCount);

                Do("click btnClose", "run 0.5");
                Assert.Null(Object.FindObjectOfType<PopupStageLevelManagerController>());
            }
            AssertNoErrors();
        }

        [Fact]
        public void AnAddedStepMustFollowTheLastStageBeforeTheChartIsDrawn()
        {
            Open(LevelType.Stage);

            Do("click btnAddItem", "run 0.1");
            Assert.True(Engine.FindGameObject("Item4/ddMode", false) != null);
            Assert.Null(Engine.FindGameObject("Item5/ddMode", false));
            Do("click btnDrawChart");
            // A new step that does not come after the last stage makes the draw log a warning and
            // leave the line empty.
            Assert.Contains("Warning: data stageLevels is wrong", Engine.Logs);
            Assert.Equal(0, Line().positionCount);

            Do("type Item5/ifStage 20", "click btnDrawChart");
            // Once that step is moved to stage 20, the chart covers stages 0 through 20, which is
            // 21 points.
            Assert.Equal(21, Line().positionCount);
            AssertNoErrors();
        }

        [Fact]
        public void DeleteRemovesTheSelectedStepOnly()
        {
            Open(LevelType.Stage);

            Do("click btnDeleteItem");
            // Without a selection, delete only logs, and all four rows stay.
            Assert.Contains("No item selected to remove!", Engine.Logs);
            Assert.Equal(4, Rows().Length);

            Do("click Item2", "click btnDeleteItem", "run 0.1");
            // Item2 is the stage-4 step, so removing it leaves 0, 9 and 14.
            Assert.Equal(new[] { 0, 9, 14 }, StageLevelManager.CurrLevelStages.Select(s => s.stage));
            Assert.Equal(3, Rows().Length);
            AssertNoErrors();
        }

        [Fact]
        public void StepValuesAreKeptWithinAByte()
        {
            Open(LevelType.Stage);

            Do("type Item2/ifLevel 300");
            // An entry over 255 is shown as 255 and logs an error, while a negative entry is
            // stored as 0.
            Assert.Equal("255", Engine.FindGameObject("Item2/ifLevel", false).GetComponent<InputField>().text);
            Assert.Contains("Error: [InputFieldOnEndEdit] level > 255", Engine.Logs);
            Do("type Item2/ifLevel -5");
            Assert.Equal(0f, StageLevelManager.CurrLevelStages[1].level);
        }

        /// <summary>Taps the stage's play from the menu and counts the fall traps of the level it builds.</summary>
        private static int FallsOfStage(int index)
        {
            TapStage(index);
            // Waits up to ten seconds for the play button, which marks the stage as loaded.
            Assert.True(Engine.RunUntil(() => Engine.FindGameObject("playButton", false) != null, 10f), "the stage did not load");
            return GameController.Circles.spawnMapDatas.Count(m => m.mapKind == MapKind.SPIKE_FALL_DOWN);
        }

        [Fact]
        public void MoreTrapsOfAKindInTheDesignTableGiveAStageMoreOfThem()
        {
            Do("toggle UnlockStages");
            int falls = FallsOfStage(7);
            // Starts play, pauses, backs out and confirms, returning to the menu so the tools hub
            // can be opened.
            Do("click playButton", "run 0.5", "click pauseButton", "click backButton", "click confirmButton", "run 1");

            Open(LevelType.Design);
            Do("click Item3", "type Item3/ifLevel 255", "click btnSave", "click btnClose", "run 0.5");

            // Exactly one more fall trap is expected after the design table's Item3 is raised to
            // 255; Dispose restores that table afterward.
            Assert.Equal(falls + 1, FallsOfStage(7));
        }
    }
}
