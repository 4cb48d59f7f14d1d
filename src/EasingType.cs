/// <summary>
/// Shape of an easing curve. Stored as a byte in the level tables (see EasingMode), where
/// Linear is 1 and Sine is 2. The item-step tool lists every name in a drop-down.
/// </summary>
public enum EasingType
{
    Linear = 1,
    Sine = 2,
    Cubic = 4,
}
