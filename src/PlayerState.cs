/// <summary>
/// State of the player ball (PlayerManager.state).
/// </summary>
public enum PlayerState
{
    RUN,
    JUMP,
    DIE,
}
