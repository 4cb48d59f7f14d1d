/// <summary>
/// What the player pays a reborn with on the game-over screen.
/// </summary>
public enum RebornBy
{
    Lives,
    Ads,
}
