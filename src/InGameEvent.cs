/// <summary>
/// In-game analytics events for AnalyticsHelper.LogInGame; the name is the event name sent.
/// </summary>
public enum InGameEvent
{
    Start,
    CheckPoint_1,
    CheckPoint_2,
    Complete,
    Failed,
    RebornAds,
    RebornLives,
    Restart,
    Next,
    Back,
}
