/// <summary>
/// Key of a note (NoteData.noteKey): the onset band it was found in, the index of the list in
/// MidiHelper.GetTimeNotes' result (low, mid, high). The MIDI editor lists every name.
/// </summary>
public enum NoteKey
{
    Low = 0,
    Mid = 1,
    High = 2,
}
