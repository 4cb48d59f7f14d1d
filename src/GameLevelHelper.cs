using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Level design by stage: values along the stage difficulty curve, and the beats (or fake-map
/// times) that each trap kind takes, as many as the Design and Process tables give the stage.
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

    /// <summary>Beats with room for a trap, not excluded, as many a part of the stage as the tables give.</summary>
    public static List<double> GetRunValid(int stageIndex, List<double> beats, List<double> exclude, MapKind kind)
    {
        return Spread(stageIndex, kind, RoomyBeats(beats, exclude), beats);
    }

    /// <summary>Beats with room for a trap, as many a part of the stage as the tables give.</summary>
    public static List<double> GetFallValid(int stageIndex, List<double> beats)
    {
        return Spread(stageIndex, MapKind.SPIKE_FALL_DOWN, RoomyBeats(beats, null), beats);
    }

    /// <summary>
    /// Fake-map times, as many in each part of the stage as the level tables give. Fake maps fill
    /// long gaps every fakeRotate degrees after the previous beat, as CircleManager places them.
    /// </summary>
    public static List<double> GetFakeJumpValid(int stageIndex, List<double> beats, float fakeRotate)
    {
        List<double> fakes = new List<double>();
        float step = fakeRotate / (GameController.Player.currSpeed * 60f);
        float lastTime = 0f;
        for (int i = 0; i < beats.Count; i++)
        {
            float steps = ((float)beats[i] - lastTime) / step;
            int fakeCount = steps - Mathf.FloorToInt(steps) > 0.5f ? Mathf.FloorToInt(steps) : Mathf.FloorToInt(steps) - 1;
            for (int j = i == 0 ? 1 : 0; j < fakeCount; j++)
            {
                fakes.Add(lastTime + step * (j + 1));
            }
            lastTime = (float)beats[i];
        }
        return Spread(stageIndex, MapKind.SPIKE_FAKE_ACTION, fakes, beats);
    }

    /// <summary>
    /// The stage's beats split in equal parts, one a value of LevelManager.GetTrapDistribution (a
    /// time belongs to the part of the beat at or after it); each part takes its first times, as
    /// many as its share, rounded so that the shares add up.
    /// </summary>
    private static List<double> Spread(int stageIndex, MapKind kind, List<double> times, List<double> beats)
    {
        List<float> parts = LevelManager.GetTrapDistribution(stageIndex, (int)kind);
        List<double> valids = new List<double>();
        float sum = 0f;
        for (int p = 0; p < parts.Count; p++)
        {
            int count = Mathf.RoundToInt(sum + parts[p]) - Mathf.RoundToInt(sum);
            sum += parts[p];
            valids.AddRange(times.Where(t => beats.FindIndex(b => b > t - 0.1) * parts.Count / beats.Count == p).Take(count));
        }
        Debug.Log("[GameLevelHelper] " + kind + " traps at: " + string.Join(" ", valids.Select(t => t.ToString("0.00"))));
        return valids;
    }

    /// <summary>
    /// Beats (not the first beat) that have a rest before and after them and are not within 0.1 s
    /// of an excluded beat.
    /// </summary>
    private static List<double> RoomyBeats(List<double> beats, List<double> exclude)
    {
        List<double> valids = new List<double>();
        for (int i = 1; i < beats.Count; i++)
        {
            bool roomBefore = beats[i] - beats[i - 1] >= TrapGapBefore;
            bool roomAfter = i == beats.Count - 1 || beats[i + 1] - beats[i] >= TrapGapAfter;
            bool excluded = exclude != null && exclude.Exists(x => System.Math.Abs(x - beats[i]) < 0.1);
            if (roomBefore && roomAfter && !excluded)
            {
                valids.Add(beats[i]);
            }
        }
        return valids;
    }
}
