/// <summary>
/// Vertical direction the MIDI editor camera scrolls in.
/// </summary>
public enum Direction
{
    up,
    down,
}
