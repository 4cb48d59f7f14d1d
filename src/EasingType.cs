/// <summary>
/// Shape of an easing curve. Stored as a byte in the level tables (see EasingMode), where
/// Linear is 1 and Sine is 2. The item-step tool lists every name in a drop-down.
/// </summary>
public enum EasingType
{
    Step = 0,
    Linear = 1,
    Sine = 2,
    Quadratic = 3,
    Cubic = 4,
    Quartic = 5,
    Quintic = 6,
}
