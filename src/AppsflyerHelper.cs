using UnityEngine;

/// <summary>
/// Attribution events. No attribution SDK is part of the game, so the events go to the log.
/// </summary>
public static class AppsflyerHelper
{
    public enum eventId
    {
        interstitial_ads_click,
        interstitial_ads,
        videorewared_ads_click,
        videorewared_ads,
        level_up,
    }

    public static void Log(eventId id)
    {
        Debug.Log("[Appsflyer] " + id);
    }

    public static void LogUser(UserData user)
    {
        if (user == null) return;
        Debug.Log("[Appsflyer] user " + user.id + " session: " + user.session
            + " totalPlay: " + user.totalPlay + " stars: " + user.totalStars + " lives: " + user.lives);
    }
}
