// Stand-in for RhythmEventProvider (the code's fork of the RhythmTool asset): the events of the
// RhythmTool on the same GameObject, raised by it as playback passes the analysed frames.
using System;
using UnityEngine;

public class RhythmEventProvider : MonoBehaviour
{
    public event Action SongLoaded;
    public event Action SongEnded;
    public event Action<Beat> OnBeat;
    public event Action<OnsetType, Onset> OnSet;

    internal void RaiseSongLoaded() { if (enabled) SongLoaded?.Invoke(); }
    internal void RaiseSongEnded() { if (enabled) SongEnded?.Invoke(); }
    internal void RaiseBeat(Beat beat) { if (enabled) OnBeat?.Invoke(beat); }
    internal void RaiseOnset(OnsetType type, Onset onset) { if (enabled) OnSet?.Invoke(type, onset); }
}
