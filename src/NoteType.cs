/// <summary>
/// Type of a note (NoteData.noteType). The MIDI editor lists every name and parses the chosen
/// one back; a number without a name shows blank.
/// </summary>
public enum NoteType
{
    Single = 0,
    Multi = 1,
}
