/*
 * Keeps three StageLevel lists (stage progression, per-stage level design and process progression)
 * in static fields shared by every instance. It turns them into per-stage difficulty arrays
 * through StageDifficult.processStageLevel. An instance is a lightweight view chosen by its type:
 * the factories build a new one on each call, and GetStageLevels hands back the static list for
 * that type. From the difficulty arrays it derives trap counts per stage, a split of a total
 * across stages and values scaled into a min–max range. Set and the property setters replace a
 * list but ignore null or empty input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

/// <summary>
/// Display strings: strTitle labels the popup, and the config is passed with each scroll item.
/// </summary>
[System.Serializable]
public class StageLevelManagerConfig
{
    public string strTitle = "STAGE LEVEL MANAGER";
    public string strTitleItem = "STEP";
}

[System.Serializable]
public class StageLevelManager
{
    /// <summary>
    /// Set only by the LevelType constructor; it picks which static list GetStageLevels returns.
    /// </summary>
    public readonly LevelType type;

    public StageLevelManagerConfig config;

    //[Stage][CMS] Level progression
    private static List<StageLevel> currLevelStages = new List<StageLevel>
    {
        new StageLevel(0, 1.0f, EasingMode.OUT, EasingType.Sine),
        new StageLevel(4, 2.0f, EasingMode.INOUT, EasingType.Sine),
        new StageLevel(9, 12.0f, EasingMode.IN, EasingType.Sine),
        new StageLevel(14, 14.0f, EasingMode.INOUT, EasingType.Sine)
    };
    /// <summary>
    /// The default entries have strictly rising stages, as validateData requires before charting.
    /// The setter keeps the current list when given null or an empty list.
    /// </summary>
    public static List<StageLevel> CurrLevelStages
    {
        set
        {
            if (value != null && value.Count > 0)
                currLevelStages = value;
        }
        get => currLevelStages;
    }

    //snowball type 1 level: //[CMS][Level Design per Stage]
    private static List<StageLevel> currLevelDesign = new List<StageLevel>
    {
        new StageLevel(1, 125.0f, EasingMode.INOUT, EasingType.Linear),
        new StageLevel(3, 100.0f, EasingMode.INOUT,  EasingType.Linear),
        new StageLevel(5, 75.0f, EasingMode.INOUT, EasingType.Linear),
        new StageLevel(7, 50.0f, EasingMode.INOUT, EasingType.Linear),
        new StageLevel(9, 25.0f, EasingMode.INOUT, EasingType.Linear)
    };
    /// <summary>
    /// getListTrapOfStage reads each entry's stage as the stage where its traps start and its level
    /// as the trap count at peak difficulty.
    /// </summary>
    public static List<StageLevel> CurrLevelDesign
    {
        set
        {
            if (value != null && value.Count > 0)
                currLevelDesign = value;
        }

        get => currLevelDesign;
    }

    //[CMS][Process progression] Light Source Segment, Light Sources, Level Length per Segment
    private static List<StageLevel> currLevelProcess = new List<StageLevel>()
    {
        new StageLevel(0, 1.0f, EasingMode.IN, EasingType.Sine),
        new StageLevel(2, 3.0f, EasingMode.INOUT, EasingType.Sine),
        new StageLevel(5, 15.0f, EasingMode.OUT, EasingType.Sine),
        new StageLevel(9, 20.0f, EasingMode.INOUT, EasingType.Sine)
    }; public static List<StageLevel> CurrLevelProcess
    {
        // Same guard as the other setters: null or empty input is ignored.
        set
        {
            if (value != null && value.Count > 0)
                currLevelProcess = value;
        }

        get => currLevelProcess;
    }

    private StageLevelManager(StageLevelManagerConfig config)
    {
        this.config = config;
    }

    private StageLevelManager(LevelType _type)
    {
        type = _type;
        // Each instance gets a fresh config from getConfig, so editing one manager's title does
        // not change another's.
        config = getConfig(_type);
    }

    public static StageLevelManager getStageLevel()
    {
        return new StageLevelManager(LevelType.Stage);
    }

    public static StageLevelManager getDesignLevel()
    {
        return new StageLevelManager(LevelType.Design);
    }

    public static StageLevelManager getProcessLevel()
    {
        return new StageLevelManager(LevelType.Process);
    }

    public static StageLevelManager get(LevelType _type)
    {
        return new StageLevelManager(_type);
    }

    /// <summary>
    /// Returns 0 before fromStage. Otherwise it clamps stageIndex to the last entry and scales
    /// totalTrap by that stage's share of the peak, truncating: state 6, peak 12 and totalTrap 25
    /// give 12.5, returned as 12.
    /// </summary>
    private int calcNumberTrap(int stageIndex, float[] diffcultState, int fromStage, int totalTrap)
    {
        if (stageIndex < fromStage)//already pass, trap = 0
            return 0;
        var maxDgree = diffcultState.Max();

        if (stageIndex >= diffcultState.Length)
            stageIndex = diffcultState.Length - 1;

        return (int) (diffcultState[stageIndex] / maxDgree * totalTrap);
    }

    /// <summary>
    /// Starts at fromStage - 1, so fromStage is 1-based and must be at least 1. Each value is
    /// truncated before adding, so 2.7 and 3.9 sum to 5.
    /// </summary>
    private int calcTotalDiffcult(int fromStage, float[] diffcultState)
    {
        var totalDiffcult = 0;
        for (var i = fromStage - 1; i < diffcultState.Length; i++)
            totalDiffcult += (int) diffcultState[i];

        return totalDiffcult;
    }

    public List<StageLevel> GetStageLevels()
    {
        if (config == null)
        {
            Debug.LogWarning("[StageLevelManager][GetStageLevels] config is null");
            return null;
        }
        List<StageLevel> stages;
        // Returns the static list itself, not a copy, so callers that add or remove entries change
        // the shared list.
        switch (type)
        {
            case LevelType.Stage:
                stages = CurrLevelStages;
                break;
            case LevelType.Design:
                stages = CurrLevelDesign;
                break;
            case LevelType.Process:
                stages = CurrLevelProcess;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return stages;
    }

    public float[] getDiffcultState()
    {
        var stageLevel = GetStageLevels();
        // A null or empty list gives null instead of being processed.
        if (stageLevel != null && stageLevel.Count > 0)
            return StageDifficult.processStageLevel(stageLevel);
        return null;
    }

    public float[] getDiffcultState(List<StageLevel> stageLevels)
    {
        return StageDifficult.processStageLevel(stageLevels);
    }

    ///<summary>get value in [0, 1]<summary>
    ///<param name="stageIndex">current stage index<param>
    public float getDiffcultState(int stageIndex)
    {
        var levels = GetStageLevels();
        if (levels != null && levels.Count > 0)
        {
            var diffcultState = getDiffcultState(levels);
            // Indexes past the end are clamped to the last state and logged. When there are no
            // levels, -1 is returned instead.
            if (stageIndex >= diffcultState.Length)
            {
                stageIndex = diffcultState.Length - 1;
                UILog.LogError("[getDiffcultState] stageIndex out of index in diffcultState");
            }

            if (diffcultState != null && diffcultState.Length > 0)
                return diffcultState[stageIndex];
        }

        return -1;
    }

    /// <summary>
    /// trap is obstacle to increase level for player 
    /// each stage of StageLevel can be many traps
    /// </summary>
    /// <param name="stage">current stage</param>
    public List<int> getListTrapOfStage(int stage)
    {
        // Only design managers compute traps; the others log and return null.
        if (type != LevelType.Design)
        {
            Debug.LogError("Only getListTrapOfStage for type == Type.GameLevel");
            return null;
        }

        // Difficulty always comes from the stage progression list, while trap totals and starting
        // stages come from this design list. For the default entry (9, 25), stage 5 gives 0 traps
        // and stage 9 gives state[9] / peak * 25.
        var stageManager = new StageLevelManager(LevelType.Stage);
        var stageDifficult = stageManager.getDiffcultState();//[CMS] Stages --> difficulty --> state


        var outputTrap = new List<int>();
        //[CMS][Level Design per Stage]
        var designStages = GetStageLevels();

        for (var i = 0; i < designStages.Count; i++)
        {
            var designStage = designStages[i];
            //[CMS] Stage
            var designStageIndex = designStage.stage;
            //[CMS] Level (length/value)
            //[CMS] Level Design per Stage --> Level (length\/value) --> trap.length/count
            //[CMS]
            //[CMS] --> Stage --> difficulty --> state
            //[CMS] == difficulty of stage / max diffcult (100%)
            var designLevelValue = (int)designStage.level;

            var currStageTrap = calcNumberTrap(stage, stageDifficult, designStageIndex, designLevelValue);
            outputTrap.Add(currStageTrap);
        }

        return outputTrap;
    }

    //[CMS][Process progression]
    public List<float> getValuesDistribution(int total)
    {
        //[CMS][Process progression] --> Level Progression
        //[CMS][Process progression] --> Stage
        var values = new List<float>();
        var diffcultState = getDiffcultState();
        // Shares add up to total; only states that sum to 0 give NaN.
        var sumValueStage = diffcultState.Sum();

        for (var i = 0; i < diffcultState.Length; i++)
        {
            var value = diffcultState[i];
            // Each state's share of the sum scales total: states 1 and 3 with total 100 give 25
            // and 75.
            var percent = value / sumValueStage;
            values.Add(total * percent);
        }

        return values;
    }

    public static StageLevelManagerConfig getConfig(LevelType type)
    {
        switch (type)
        {
            // Each call builds a new config object, so callers may change it freely.
            case LevelType.Stage:
                return new StageLevelManagerConfig()
                {
                    strTitle = "STAGE LEVEL MANAGER",
                    strTitleItem = "STEP"
                };
            case LevelType.Design:
                return new StageLevelManagerConfig()
                {
                    strTitle = "GAME LEVEL MANAGER",
                    strTitleItem = "TRAP"
                };
            case LevelType.Process:
                return new StageLevelManagerConfig()
                {
                    strTitle = "LEVEL MANAGER",
                    strTitleItem = "STEP"
                };
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }
    }

    public static float getValueByStage(int stageIndex, float valueMin, float valueMax, LevelType type)
    {
        List<StageLevel> stagePercent = null;
        switch (type)
        {
            case LevelType.Stage:
                stagePercent = CurrLevelStages;
                break;
            case LevelType.Design:
                stagePercent = CurrLevelDesign;
                break;
            case LevelType.Process:
                stagePercent = CurrLevelProcess;
                break;
        }

        return getValueByStage(stageIndex, valueMin, valueMax, stagePercent);
    }

    /// <summary>
    /// process data in list percent of stage to target value in range (Min-Max)
    /// </summary>
    /// <param name="stageIndex">index of current stage (default = 0)</param>
    /// <param name="valueMin">min value to target</param>
    /// <param name="valueMax">max value to target</param>
    /// <param name="stagePercent">list percent of stages, data can be change from CMS</param>
    /// <param name="countRound">target value will round(x,countRount)</param>
    public static float getValueByStage(int stageIndex, float valueMin, float valueMax, List<StageLevel> stagePercent,
        int countRound = 3)
    {
        var currPercent = getValueInStage(stageIndex, stagePercent);
        //max percent
        var maxPercent = stagePercent.Max((x) => x.level);

        // With min 10, max 20, current state 6 and largest level 12, this gives 10 + 10 * 6 / 12 =
        // 15 before rounding to countRound decimals.
        var tValue = valueMin + (valueMax - valueMin) * currPercent / maxPercent;
        return (float)Math.Round(tValue, countRound);
    }

    /// <summary>
    /// get value index - percent state in StageLevel
    /// </summary>
    /// <param name="stageIndex"></param>
    /// <param name="stageLevels"></param>
    /// <returns></returns>
    public static float getValueInStage(int stageIndex, List<StageLevel> stageLevels)
    {
        var processdState = StageDifficult.processStageLevel(stageLevels);

        var currProcess = processdState.Length;

        // A negative index reads the first state, and one past the end reads the last.
        stageIndex = Mathf.Clamp(stageIndex, 0, currProcess - 1);
        return processdState[stageIndex];
    }

    public static void Set(List<StageLevel> stages, LevelType type)
    {
        // Empty input is logged and ignored, leaving the current list in place.
        if (stages == null || stages.Count <= 0)
        {
            Debug.Log("stages is empty...");
            return;
        }

        switch (type)
        {
            case LevelType.Stage:
                CurrLevelStages = stages;
                break;
            case LevelType.Design:
                CurrLevelDesign = stages;
                break;
            case LevelType.Process:
                CurrLevelProcess = stages;
                break;
            default:
                Debug.Log(type + " is not supported..");
                break;
        }
    }
}
