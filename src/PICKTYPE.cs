/// <summary>
/// Which kind of file the picker was opened for.
/// </summary>
public enum PICKTYPE
{
    MP3,
    MIDI,
}
