using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level design by stage: values along the stage difficulty curve, and the beats (or fake-map
/// times) that each trap kind may take. Trap kind k (MapKind 1-4) appears from stage index k on.
/// </summary>
public static class GameLevelHelper
{
    /// <summary>A trap needs this rest before its beat, in seconds.</summary>
    private const double TrapGapBefore = 1.0;
    /// <summary>A trap needs this rest after its beat, in seconds.</summary>
    private const double TrapGapAfter = 0.5;

    /// <summary>
    /// The value for the stage on the stage difficulty curve, from valueAtEasiest (curve at 0) to
    /// valueAtHardest (curve at its top); either may be the larger.
    /// </summary>
    public static float GetSpeedByIndex(int stageIndex, float valueAtEasiest, float valueAtHardest)
    {
        return LevelManager.GetValue(LevelType.Stage, stageIndex, valueAtEasiest, valueAtHardest);
    }

    /// <summary>Beats that follow a rest of two seconds or more.</summary>
    public static List<double> GetCameraValid(int stageIndex, List<double> beats)
    {
        List<double> valids = new List<double>();
        for (int i = 1; i < beats.Count; i++)
        {
            if (beats[i] - beats[i - 1] >= 2.0)
            {
                valids.Add(beats[i]);
            }
        }
        return valids;
    }

    /// <summary>Every 4th (run left) or 5th (run right) beat with room for a trap, not excluded.</summary>
    public static List<double> GetRunValid(int stageIndex, List<double> beats, List<double> exclude, MapKind kind)
    {
        if (stageIndex < (int)kind)
        {
            return new List<double>();
        }
        return PickTrapBeats(beats, exclude, kind == MapKind.SPIKE_RUN_LEFT ? 4 : 5);
    }

    /// <summary>Every 3rd beat with room for a trap.</summary>
    public static List<double> GetFallValid(int stageIndex, List<double> beats)
    {
        if (stageIndex < (int)MapKind.SPIKE_FALL_DOWN)
        {
            return new List<double>();
        }
        return PickTrapBeats(beats, null, 3);
    }

    /// <summary>
    /// Every 2nd fake-map time. Fake maps fill long gaps every fakeRotate degrees after the
    /// previous beat, as CircleManager places them.
    /// </summary>
    public static List<double> GetFakeJumpValid(int stageIndex, List<double> beats, float fakeRotate)
    {
        List<double> valids = new List<double>();
        if (stageIndex < (int)MapKind.SPIKE_FAKE_ACTION)
        {
            return valids;
        }
        float step = fakeRotate / (GameController.Player.currSpeed * 60f);
        float lastTime = 0f;
        int count = 0;
        for (int i = 0; i < beats.Count; i++)
        {
            float steps = ((float)beats[i] - lastTime) / step;
            int fakeCount = steps - Mathf.FloorToInt(steps) > 0.5f ? Mathf.FloorToInt(steps) : Mathf.FloorToInt(steps) - 1;
            for (int j = i == 0 ? 1 : 0; j < fakeCount; j++)
            {
                if (count++ % 2 == 1)
                {
                    valids.Add(lastTime + step * (j + 1));
                }
            }
            lastTime = (float)beats[i];
        }
        return valids;
    }

    /// <summary>
    /// Each period-th beat (not the first beat) that has a rest before and after it and is not
    /// within 0.1 s of an excluded beat.
    /// </summary>
    private static List<double> PickTrapBeats(List<double> beats, List<double> exclude, int period)
    {
        List<double> valids = new List<double>();
        int count = 0;
        for (int i = 1; i < beats.Count; i++)
        {
            bool roomBefore = beats[i] - beats[i - 1] >= TrapGapBefore;
            bool roomAfter = i == beats.Count - 1 || beats[i + 1] - beats[i] >= TrapGapAfter;
            bool excluded = exclude != null && exclude.Exists(x => System.Math.Abs(x - beats[i]) < 0.1);
            if (roomBefore && roomAfter && !excluded && ++count % period == 0)
            {
                valids.Add(beats[i]);
            }
        }
        return valids;
    }
}
