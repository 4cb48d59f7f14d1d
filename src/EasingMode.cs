/// <summary>
/// Side of an easing curve. Stored as a byte in the level tables (RemoteConfig
/// gameLevelStages/Designs/Process, 4 bytes a point: stage, level, mode, type), where the
/// stage table's points read OUT = 0, INOUT = 2, IN = 1.
/// </summary>
public enum EasingMode
{
    OUT = 0,
    IN = 1,
    INOUT = 2,
}
