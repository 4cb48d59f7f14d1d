using System;
using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class DataRuleTests : GameTest
    {
        [Fact]
        public void LevelTablesSetFromBytesServeValuesAndTrapDistribution()
        {
            List<StageLevel> before = StageLevelManager.CurrLevelStages;
            var stage = new List<StageLevel> { new StageLevel(0, 10), new StageLevel(4, 50, EasingMode.IN, EasingType.Linear) };
            LevelManager.Set(StageLevel.convertToList(stage), LevelType.Stage);
            // Stage 2 of a linear curve from 10 to 50 over stages 0..4 is 30, so 30/50 of [0, 100].
            Assert.Equal(60f, LevelManager.GetValue(LevelType.Stage, 2, 0, 100), 3);

            LevelManager.Set(new byte[0], LevelType.Stage);
            Assert.Equal(60f, LevelManager.GetValue(LevelType.Stage, 2, 0, 100), 3);

            List<float> distribution = LevelManager.GetTrapDistribution(4, 1);
            Assert.NotEmpty(distribution);
            StageLevelManager.CurrLevelStages = before;
        }

        [Fact]
        public void StagesWithATimedUnlockStillAheadAreNotCounted()
        {
            var user = new UserData
            {
                stages = new List<Stage>
                {
                    new Stage { unlock = 1 },
                    new Stage { unlock = 1, unlockTemp = DateTime.Now.AddHours(1).Ticks },
                    new Stage { unlock = 0 }
                }
            };
            Assert.Equal(1, user.totalStagesUnlocked);
        }
    }
}
