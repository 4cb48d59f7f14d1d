// Stand-in for one band analysis of RhythmTool (the code's fork of the RhythmTool asset: its low /
// mid / high): spectral flux per frame and the onsets picked from it by an adaptive threshold.
using System;
using System.Collections.Generic;
using System.Linq;

public class Analysis
{
    private const int ThresholdWindow = 10;   // frames each side for the local mean
    private const float ThresholdMultiplier = 1.5f;
    private const int PeakWindow = 3;         // an onset is the largest flux within this many frames
    // rank: 1 + how many of these reaches (seconds each side) the onset is the strongest within
    private static readonly float[] RankWindows = { 0.1f, 0.2f, 0.35f, 0.6f };

    public string name { get; private set; }
    /// <summary>Onsets by frame index, in frame order.</summary>
    public Dictionary<int, Onset> onsets { get; } = new Dictionary<int, Onset>();
    internal readonly List<float> flux = new List<float>();

    public Analysis(string name) { this.name = name; }

    internal void FindOnsets(float frameLength)
    {
        onsets.Clear();
        int n = flux.Count;
        float mean = n > 0 ? flux.Average() : 0f;
        if (mean <= 0) return;
        for (int i = 0; i < n; i++)
        {
            float local = 0;
            int from = Math.Max(0, i - ThresholdWindow), to = Math.Min(n - 1, i + ThresholdWindow);
            for (int j = from; j <= to; j++) local += flux[j];
            float threshold = ThresholdMultiplier * local / (to - from + 1) + 0.1f * mean;
            if (flux[i] <= threshold) continue;
            bool peak = true;
            for (int j = Math.Max(0, i - PeakWindow); j <= Math.Min(n - 1, i + PeakWindow) && peak; j++)
                peak = j < i ? flux[j] < flux[i] : flux[j] <= flux[i];
            if (peak) onsets[i] = new Onset { index = i, strength = (flux[i] - threshold) / mean };
        }
        Onset[] all = onsets.Values.ToArray();
        foreach (Onset o in all)
        {
            o.rank = 1;
            foreach (float seconds in RankWindows)
            {
                int reach = (int)Math.Round(seconds / frameLength);
                if (all.Any(x => x != o && Math.Abs(x.index - o.index) <= reach && x.strength > o.strength)) break;
                o.rank++;
            }
        }
    }
}
