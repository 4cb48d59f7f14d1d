/// <summary>
/// State of the gameplay hub (GameController.GCState). Player, maps and circles move only in
/// START.
/// </summary>
public enum GCState
{
    NONE,
    INIT,
    START,
    PAUSE,
    END,
}
