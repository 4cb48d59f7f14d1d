/// <summary>
/// Steps of showing an ad, for the analytics of the ad helpers; the name is logged.
/// </summary>
public enum ShowAdsEvent
{
    Show,
    Clicked,
    Succeeded,
    Failed,
}
