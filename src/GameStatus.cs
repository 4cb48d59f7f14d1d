/// <summary>
/// State of the main game flow, held by GameManager.GameStatus (which starts at LOADING).
/// ERROR is also the "any state" value of UIOnBeat.onlyBeatIn.
/// </summary>
public enum GameStatus
{
    LOADING,
    IDLE,
    INIT,
    START,
    PLAY,
    PAUSE,
    RESUME,
    RESTART,
    REBORNCHECKPOINT,
    REBORNCONTINUE,
    PREGAMEOVER,
    GAMEOVER,
    ERROR,
}
