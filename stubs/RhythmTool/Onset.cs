// Stand-in for RhythmTool's Onset, OnsetType and Beat (the code's fork of the RhythmTool asset):
// what the analysis finds, handed to RhythmEventProvider's listeners.

/// <summary>A sudden rise of energy in one band, at analysis frame index.</summary>
public class Onset
{
    public int index;
    /// <summary>How far the rise passes the local threshold, relative to the band's mean (about 5..20 for clear hits).</summary>
    public float strength;
    /// <summary>1..5 by strength against the onsets around it: 5 when none within 0.6 s is stronger, 4 within 0.35 s,
    /// 3 within 0.2 s, 2 within 0.1 s.</summary>
    public int rank;
}

public enum OnsetType { Low, Mid, High, All }

/// <summary>An estimated beat: analysis frame index, time in seconds and the song's estimated tempo.</summary>
public class Beat
{
    public int index;
    public float time;
    public float bpm;
}
