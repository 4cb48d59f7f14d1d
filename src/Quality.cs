/// <summary>
/// Graphic quality level, on the same scale as GraphicManager.quality (an int that also
/// multiplies particle counts). UIOnBeat effects run only above their onlyEmitHigherThan.
/// </summary>
public enum Quality
{
    None = 0,
    Low = 1,
    Medium = 2,
    High = 3,
}
