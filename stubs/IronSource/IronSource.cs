// Stand-in for IronSource.Agent (ironSource mediation SDK): a plain ad network. A load makes the
// interstitial ready a frame later; a show raises its events on the frame loop and closes after
// AdSeconds; a rewarded show rewards, then closes; rewarded videos are available after init.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class IronSource
{
    /// <summary>How long a shown ad stays on screen (unscaled seconds).</summary>
    internal const float AdSeconds = 1f;

    private static IronSource agent;
    private static List<(int frame, float at, Action action)> queue = new List<(int, float, Action)>();
    private bool initialized, interstitialLoading, interstitialReady, rewardedAvailable, showing;

    static IronSource()
    {
        Stubs.Engine.Updating += Tick;
        Stubs.Engine.Resetting += () => { agent = null; queue.Clear(); };
    }

    public static IronSource Agent { get { return agent ?? (agent = new IronSource()); } }

    /// <summary>
    /// A fixed string here, where the SDK answers with its own plugin version.
    /// </summary>
    public static string unityVersion() { return "7.2.1-stand-in"; }

    public void init(string appKey, params string[] adUnits)
    {
        Debug.Log("[IronSource] init " + appKey + " " + string.Join(",", adUnits));
        initialized = true;
        if (adUnits.Contains(IronSourceAdUnits.REWARDED_VIDEO)) Later(0f, () => SetRewardedAvailable(true));
    }

    /// <summary>
    /// Does nothing here; the SDK checks the adapters' integration and logs the result.
    /// </summary>
    public void validateIntegration() { }
    public void setUserId(string userId) { }
    /// <summary>
    /// Always empty here, where the SDK gives the device's advertising ID.
    /// </summary>
    public string getAdvertiserId() { return ""; }
    public void setAdaptersDebug(bool enabled) { }
    /// <summary>
    /// Ignored here, where the SDK uses it to follow the app's pause and resume.
    /// </summary>
    public void onApplicationPause(bool isPaused) { }

    public void loadInterstitial()
    {
        if (!initialized) { Later(0f, () => IronSourceEvents.InterstitialLoadFailed(new IronSourceError(508, "Init failure: call init first"))); return; }
        if (interstitialLoading || interstitialReady) return;
        interstitialLoading = true;
        Later(0f, () => { interstitialLoading = false; interstitialReady = true; IronSourceEvents.InterstitialReady(); });
    }

    public bool isInterstitialReady() { return interstitialReady; }

    public void showInterstitial(string placementName)
    {
        if (!interstitialReady || showing) { Later(0f, () => IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "No ads to show"))); return; }
        interstitialReady = false;
        showing = true;
        Debug.Log("[IronSource] interstitial shown: " + placementName);
        Later(0f, IronSourceEvents.InterstitialShowSucceeded);
        Later(AdSeconds, () => { showing = false; IronSourceEvents.InterstitialClosed(); });
    }

    public bool isRewardedVideoAvailable() { return rewardedAvailable; }

    public void showRewardedVideo(string placementName)
    {
        if (!rewardedAvailable || showing) { Later(0f, () => IronSourceEvents.RewardedVideoShowFailed(new IronSourceError(509, "No ads to show"))); return; }
        showing = true;
        Debug.Log("[IronSource] rewarded video shown: " + placementName);
        Later(0f, () => SetRewardedAvailable(false));
        Later(AdSeconds, () =>
        {
            showing = false;
            IronSourceEvents.RewardedVideoRewarded(new IronSourcePlacement(placementName));
            IronSourceEvents.RewardedVideoClosed();
        });
        Later(AdSeconds + 0.5f, () => SetRewardedAvailable(true));
    }

    private void SetRewardedAvailable(bool value)
    {
        if (rewardedAvailable == value) return;
        rewardedAvailable = value;
        IronSourceEvents.RewardedVideoAvailabilityChanged(value);
    }

    /// <summary>Runs an SDK callback on the frame loop, no sooner than the next frame.</summary>
    private static void Later(float seconds, Action action)
    {
        queue.Add((Stubs.Engine.FrameCount, Stubs.Engine.UnscaledTime + seconds, action));
    }

    private static void Tick()
    {
        foreach (var item in queue.ToArray())
        {
            if (item.frame >= Stubs.Engine.FrameCount || item.at > Stubs.Engine.UnscaledTime + 1e-4f) continue;
            queue.Remove(item);
            try { item.action(); }
            catch (Exception e) { Stubs.Engine.ReportException(e); }
        }
    }
}

public sealed class IronSourceConfig
{
    private static IronSourceConfig instance;
    public static IronSourceConfig Instance { get { return instance ?? (instance = new IronSourceConfig()); } }
    public void setClientSideCallbacks(bool status) { }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
}

public sealed class IronSourceError
{
    private readonly int code;
    private readonly string description;
    public IronSourceError(int errorCode, string errorDescription) { code = errorCode; description = errorDescription; }
    public int getErrorCode() { return code; }
    public string getDescription() { return description; }
    public override string ToString() { return code + " : " + description; }
}

public sealed class IronSourcePlacement
{
    private readonly string placementName;
    public IronSourcePlacement(string placementName) { this.placementName = placementName; }
    public string getPlacementName() { return placementName; }
}
