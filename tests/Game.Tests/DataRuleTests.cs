using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class DataRuleTests : GameTest
    {
        [Fact]
        public void LevelTablesSetFromBytesServeValuesAndTrapDistribution()
        {
            List<StageLevel> before = StageLevelManager.CurrLevelStages, design = StageLevelManager.CurrLevelDesign, process = StageLevelManager.CurrLevelProcess;
            var stage = new List<StageLevel> { new StageLevel(0, 10), new StageLevel(4, 50, EasingMode.IN, EasingType.Linear) };
            LevelManager.Set(StageLevel.convertToList(stage), LevelType.Stage);
            // Stage 2 of a linear curve from 10 to 50 over stages 0..4 is 30, so 30/50 of [0, 100].
            Assert.Equal(60f, LevelManager.GetValue(LevelType.Stage, 2, 0, 100), 3);

            LevelManager.Set(new byte[0], LevelType.Stage);
            Assert.Equal(60f, LevelManager.GetValue(LevelType.Stage, 2, 0, 100), 3);

            // A design point from stage 1 with 22 traps: stage 2 is 30 of the peak 50, so 13 traps,
            // shared out by the process curve's states 1 and 3.
            LevelManager.Set(new List<StageLevel> { new StageLevel(1, 22) }, LevelType.Design);
            LevelManager.Set(new List<StageLevel> { new StageLevel(0, 1), new StageLevel(1, 3) }, LevelType.Process);
            Assert.Equal(new[] { 3.25f, 9.75f }, LevelManager.GetTrapDistribution(2, 1));
            StageLevelManager.CurrLevelStages = before;
            StageLevelManager.CurrLevelDesign = design;
            StageLevelManager.CurrLevelProcess = process;
        }
    }
}
