// Stand-in for IronSourceEvents (ironSource mediation SDK): the static ad events the game
// subscribes; IronSource.Agent raises them on the frame loop. Engine.Reset drops the subscribers.
using System;

public static class IronSourceEvents
{
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    /// <summary>
    /// Nothing here raises this event or onRewardedVideoAdClickedEvent, as no ad can be clicked;
    /// the SDK raises them when the user taps an ad.
    /// </summary>
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdClosedEvent;

    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;
    public static event Action onRewardedVideoAdClosedEvent;

    internal static void InterstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void InterstitialLoadFailed(IronSourceError error) { onInterstitialAdLoadFailedEvent?.Invoke(error); }
    internal static void InterstitialShowSucceeded() { onInterstitialAdShowSucceededEvent?.Invoke(); }
    internal static void InterstitialShowFailed(IronSourceError error) { onInterstitialAdShowFailedEvent?.Invoke(error); }
    internal static void InterstitialClosed() { onInterstitialAdClosedEvent?.Invoke(); }
    internal static void RewardedVideoAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void RewardedVideoRewarded(IronSourcePlacement placement) { onRewardedVideoAdRewardedEvent?.Invoke(placement); }
    internal static void RewardedVideoShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }
    internal static void RewardedVideoClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }

    static IronSourceEvents() { Stubs.Engine.Resetting += Clear; }

    private static void Clear()
    {
        onInterstitialAdReadyEvent = null; onInterstitialAdLoadFailedEvent = null; onInterstitialAdShowSucceededEvent = null;
        onInterstitialAdShowFailedEvent = null; onInterstitialAdClickedEvent = null; onInterstitialAdClosedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null; onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdShowFailedEvent = null; onRewardedVideoAdClickedEvent = null; onRewardedVideoAdClosedEvent = null;
    }
}
