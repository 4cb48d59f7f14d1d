/*
 * Tracks a run's score, combo, perfect hits, combo multiplier and checkpoint progress in static
 * state, and turns them into progress percentages, an accuracy rank and analytics events. Init
 * stores the song length, which every percentage divides by, so it must run before Set or the
 * ProcessTo properties. Reset clears a run, SetScore feeds each hit or miss through UpdateRank,
 * and SetCheckPoint snapshots the counters for GetCheckPoint to restore. Most changes are pushed
 * straight to GameManager's UIScore and UIProcess.
 */
using System;
using UnityEngine;

public class GameStatistics : GameData
{
    /// <summary>
    /// Highest tier index reached this run, used by RankMax; it only rises during a run and is
    /// cleared in Reset.
    /// </summary>
    static int rankScoreMax = 0;

    /// <summary>
    /// Combo thresholds per multiplier tier: tier i is active while Combo is below
    /// perfectRankScore[i], so Combo 5 to 9 is tier 1 and Combo 10 to 14 is tier 2.
    /// </summary>
    static int[] perfectRankScore = new int[]
    {
        5,
        10,
        15,
        20,
        25,
        30,
        35,
        40,
        45,
        50
    };
    /// <summary>
    /// Toast names indexed by tier minus one, so tier 1 shows "Nice".
    /// </summary>
    static string[] perfectRankScoreString = new string[]
    {
        "Nice",
        "Good",
        "Great",
        "Excellent",
        "Superb",
        "Wonderful",
        "Godlike",
        "Funky",
        "Fantatic"
    };

    public static DateTime LastTimeOpen { get; set; }
    public static int Score { get; set; }
    public static int Combo { get; set; }
    public static int ComboMax { get; set; }
    /// <summary>
    /// Stars is checkpoint shifted by one, so the starting checkpoint of -1 means 0 stars.
    /// </summary>
    public static int Stars
    {
        get { return checkpoint + 1; }
        set { checkpoint = value - 1; }
    }
    public static int Process { get; set; }
    //Tinh % de len duoc 1 sao~PercentToStar
    public static int ProcessToStar
    {
        get
        {
            // Percent of the song where the next checkpoint lies, minus percent already played;
            // e.g. song 100 s, next checkpoint at 60 s, played 45 s gives 60 - 45 = 15.
            float processCheckPoint = (GameManager.UIProcess.checkPointTimes[checkpoint + 1] / timeProcess) * 100;
            float processPlay = (TimePlay / timeProcess) * 100;
            float process = processCheckPoint - processPlay;
            // Results below 1, including a passed checkpoint, are clamped to 1.
            if (process < 1)
            {
                process = 1;
            }
            return Mathf.FloorToInt(process);
        }
    }
    public static int ProcessToBest
    {
        get
        {
            float processPlay = (TimePlay / timeProcess) * 100;
            // Same subtraction against the stage's stored process value rather than a checkpoint
            // time.
            float process = GameManager.curStage.process - processPlay;
            if (process < 1)
            {
                process = 1;
            }
            return Mathf.FloorToInt(process);
        }
    }
    public static float TimePlay { get; set; }
    public static string Obstacle { get; set; }
    //==============
    static int perfect { get; set; }
    static int scaleScore { get; set; }
    static string perfectRank { get; set; }
    //======
    static float timeProcess { get; set; }
    static int checkpoint { get; set; }
    //=====
    static int checkPointCombo { get; set; }
    static int checkPointScore { get; set; }
    static int checkPointPerfect { get; set; }
    static int checkPointScaleScore { get; set; }
    //---------
    public static int ObstacleIndex { get; set; }
    public static int totalAction { get; set; }
    public static int Accurate
    {
        get
        {
            // A zero totalAction is replaced by 100 and kept, so the divide never hits zero; e.g.
            // perfect 45 of 60 actions gives floor(75.0) = 75.
            if (totalAction == 0)
            {
                totalAction = 100;
            }
            return Mathf.FloorToInt(((perfect * 1f) / totalAction) * 100);
        }
    }
    public static string Rank
    {
        get { return GetRank(Accurate); }
    }
    public static string RankMax
    {
        get { return perfectRankScoreString[rankScoreMax]; }
    }
    //==============

    public static string GetRank(int accurate)
    {
        // Bounds are strict: 96 gives "SS", 95 gives "S", 25 or less gives "- -".
        if (accurate > 95)
        {
            return "SS";
        }
        else if (accurate > 90)
        {
            return "S";
        }
        else if (accurate > 75)
        {
            return "A";
        }
        else if (accurate > 50)
        {
            return "B";
        }
        else if (accurate > 25)
        {
            return "C";
        }
        return "- -";
    }
    public static void Init(float endTime, float[] checkPoints)
    {
        // Stored as the divisor for Process, ProcessToStar and ProcessToBest.
        timeProcess = endTime;
        GameManager.UIProcess.Init(endTime, checkPoints);
    }
    public static void Set(float timePlay, int indexAction, int actionTotal, string obstacle = "")
    {
        TimePlay = timePlay;
        ObstacleIndex = indexAction;
        totalAction = actionTotal;
        Obstacle = obstacle;
        // Song length 120 s, stopped at 54 s gives Process 45.
        Process = Mathf.FloorToInt((timePlay / timeProcess) * 100);
        // Outcome by stars: 0 and 1 count as a fail, 2 as a pass, 3 or more as complete, each with
        // its own analytics event.
        if (Stars == 0)
        {
            curStage.totalFail += 1;
            AnalyticsHelper.LogInGame(InGameEvent.Failed);
            FirebaseHelper.LogAmaSong(EvvezoEvent.song_fail);
        }
        else
        {
            if (Stars == 1)
            {
                curStage.totalFail += 1;
                AnalyticsHelper.LogInGame(InGameEvent.CheckPoint_1);
                FirebaseHelper.LogAmaSong(EvvezoEvent.song_fail);
            }
            else
            {
                if (Stars == 2)
                {
                    curStage.totalPass += 1;
                    AnalyticsHelper.LogInGame(InGameEvent.CheckPoint_2);
                    FirebaseHelper.LogAmaSong(EvvezoEvent.song_fail);
                }
                else
                {
                    curStage.totalComplete += 1;
                    AnalyticsHelper.LogInGame(InGameEvent.Complete);
                    FirebaseHelper.LogAmaSong(EvvezoEvent.song_end);
                }
            }
        }
        Debug.Log("Process: " + Process + " Stars: " + Stars + " ObstacleIndex: " + ObstacleIndex);
    }
    public static void Reset()
    {
        Score = 0;
        checkPointScore = 0;

        Combo = 0;
        ComboMax = 0;
        checkPointCombo = 0;

        perfect = 0;

        checkPointPerfect = 0;

        scaleScore = 0;
        checkPointScaleScore = 0;

        perfectRank = "";

        totalAction = 0;
        ObstacleIndex = 0;

        rankScoreMax = 0;
        // Stars = 0 below writes the same -1 back into checkpoint.
        checkpoint = -1;
        Stars = 0;
        Process = 0;
        TimePlay = 0;
        Obstacle = "";

        // With Combo and scaleScore at 0 this leaves the multiplier at tier 0 without showing a
        // toast.
        UpdateRank();

        GameManager.UIProcess.SetCheckPoint(-1);

        GameManager.UIScore.SetComboScaleAnimation(Combo, 0.025f);
        GameManager.UIScore.SetScaleScoreScaleAnimation(Combo, scaleScore, 0.05f);
        GameManager.UIScore.ShowToastPerfect("", 0.1f);
    }

    public static void SetScore(int score, bool isPerfect)
    {
        //hit note
        //combo++
        if (isPerfect)
        {
            Combo += 1;
            if (ComboMax < Combo)
            {
                ComboMax = Combo;
            }
            perfect += 1;
            // The first perfect of a streak shows a plain toast; later ones add the streak count.
            if (Combo > 1)
            {
                GameManager.UIScore.ShowToastPerfect(("Perfectx" + Combo).ToUpper(), 1);
            }
            else
            {
                GameManager.UIScore.ShowToastPerfect(("Perfect").ToUpper(), 1);
            }
        }
        //fail
        else
        {
            //combo = 0
            Combo = 0;
            // A miss drops the multiplier straight to tier 0, because UpdateRank only scans upward
            // from the current tier.
            scaleScore = 0;
        }

        // The tier is updated before scoring, so a hit that raises the tier is already paid at the
        // new multiplier.
        UpdateRank();

        // Points are multiplied by tier plus one; e.g. 10 points at tier 2 add 30, and a miss adds
        // the bare points.
        Score = Score + score * (scaleScore + 1);

        GameManager.UIScore.SetComboScaleAnimation(Combo, 0.025f);
        GameManager.UIScore.SetScaleScoreScaleAnimation(Combo, scaleScore, 0.05f);
    }

    //check rank
    //show fx combo
    private static void UpdateRank()
    {
        // Finds the lowest tier from the current one whose threshold is still above Combo; e.g.
        // Combo 10 at tier 1 skips tier 1 (limit 9) and stops at tier 2 (limit 14). Past 49 no
        // tier matches and the tier is kept.
        for (int i = scaleScore; i < perfectRankScore.Length; i++)
        {
            int scoreToUp = perfectRankScore[i] - 1;

            if (Combo <= scoreToUp)
            {
                //fail
                if (i == 0)
                {
                    scaleScore = 0;
                }
                //scale up
                else
                {
                    // Staying in the same tier returns early, so the toast and background change
                    // fire only on a tier change.
                    if (scaleScore == i)
                    {
                        return;
                    }
                    scaleScore = i;

                    // Tier i maps to name i - 1, so tier 2 shows "Good".
                    int indexRank = Mathf.Min(i - 1, perfectRankScore.Length - 1);
                    if (rankScoreMax < indexRank)
                    {
                        rankScoreMax = indexRank;
                    }
                    perfectRank = perfectRankScoreString[indexRank];
                    GameManager.UIScore.ShowToastPerfect(perfectRank.ToUpper(), 1.5f);

                    UIBackgroundColor.CheckToChange(true, 0.25f);
                }
                break;
            }
        }
    }
    
    public static void SetCheckPoint(int point)
    {
        checkpoint = point;
        // Snapshot of the counters at this checkpoint; ComboMax and rankScoreMax are not part of
        // it.
        checkPointScore = Score;
        checkPointCombo = Combo;
        checkPointPerfect = perfect;
        checkPointScaleScore = scaleScore;
        GameManager.UIProcess.SetCheckPoint(point);
    }

    /// <summary>
    /// Checkpoint restores the snapshot taken in SetCheckPoint. Any other reborn type lowers each
    /// counter by one instead, down to 0.
    /// </summary>
    public static void GetCheckPoint(RebornType type = RebornType.Checkpoint)
    {
        if (type == RebornType.Checkpoint)
        {
            Score = checkPointScore;
            Combo = checkPointCombo;
            scaleScore = checkPointScaleScore;
            perfect = checkPointPerfect;
        }
        else
        {
            Score = Mathf.Max(0, Score - 1);
            Combo = Mathf.Max(0, Combo - 1);
            scaleScore = Mathf.Max(0, scaleScore - 1);
            perfect = Mathf.Max(0, perfect - 1);
        }
        // The stored checkpoint is re-sent unchanged so the progress UI matches the restored
        // state.
        GameManager.UIProcess.SetCheckPoint(checkpoint);

        GameManager.UIScore.SetComboScaleAnimation(Combo, 0.025f);
        GameManager.UIScore.SetScaleScoreScaleAnimation(Combo, scaleScore, 0.05f);
    }
}
