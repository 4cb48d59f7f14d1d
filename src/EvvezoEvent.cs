/// <summary>
/// Song and purchase analytics events; the name is the event name sent (ToString).
/// </summary>
public enum EvvezoEvent
{
    song_start,
    song_fail,
    song_end,
    level_up,
    iap_success,
}
