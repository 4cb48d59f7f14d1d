/*
 * Wraps the IronSource rewarded-video ad unit. Show checks connectivity and both init flags,
 * stores the caller's callback, and then either starts the SDK video or reports false after half a
 * second. The SDK events subscribed in OnEnable settle that stored callback: RewardedEvent passes
 * true and fires OnFinished, and ShowFailedEvent passes false and clears the cached availability.
 * Availability is tracked through the SDK's availability-changed event, which is hooked up the
 * first time IsInit sees the network connected and the SDK initialized. In the Windows editor no
 * ad plays, and RewardedEvent is called directly.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class AdIronSourceVideoRewardHelper : IronSourceBase
{
    /// <summary>
    /// These subscriptions are paired with the removals in OnDisable, so a disabled component
    /// receives no reward, failure, close or click callbacks.
    /// </summary>
    private void OnEnable()
    {
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += ShowFailedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += ClosedEvent;
        IronSourceEvents.onRewardedVideoAdClickedEvent += ClickedEvent;
    }

    private void OnDisable()
    {
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent -= ShowFailedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= ClosedEvent;
        IronSourceEvents.onRewardedVideoAdClickedEvent -= ClickedEvent;
    }

    /// <summary>
    /// Reading this has side effects. Reading IronSourceHelper.IsInit may start SDK initialization,
    /// and the availability handler is attached once because isInit then stays true. If attaching
    /// throws, isInit stays false and a later read tries again.
    /// </summary>
    public bool IsInit
    {
        get
        {
            if (WWWHelper.IsConnected && IronSourceHelper.IsInit && !isInit)
            {
                try
                {
                    IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += AvailabilityChangedEvent;
                    isInit = true;
                    UILog.Log("[IronSource] RewardedVideo: Init");
                }
                catch (Exception e)
                {
                    UILog.LogError("[IronSource] RewardedVideo: Init: " + e.Message);
                }
            }
            return isInit;
        }
    }

    /// <summary>
    /// onSuccess gets false at once when offline or when an exception is thrown. It gets false
    /// after 0.5 s when initialization or an ad is missing. Otherwise it gets its result later from
    /// RewardedEvent or ShowFailedEvent.
    /// </summary>
    public void Show(Action<bool> onSuccess, string placement = "DefaultRewardedVideo")
    {
        try
        {
            if (WWWHelper.IsConnected)
            {
                // The reads of IronSourceHelper.IsInit and IsInit here and below start
                // initialization themselves, so the check that follows can already succeed on the
                // first call.
                if (!IronSourceHelper.IsInit)
                {
                    Debug.Log("[IronSource] RewardedVideo: Show But NOT Init IronSoure --> Init IronSoure");
                }
                if (IronSourceHelper.IsInit && !IsInit)
                {
                    UILog.Log("[IronSource] RewardedVideo: Show But NOT Init --> Init");
                }

                if (IronSourceHelper.IsInit && IsInit)
                {
                    // Held until RewardedEvent or ShowFailedEvent arrives from the SDK. A second
                    // Show replaces an earlier pending callback.
                    ShowSuccess = onSuccess;
                    placementName = placement;
                    if (Application.platform == RuntimePlatform.WindowsEditor)
                    {
                        UIToast.ShowLoading(LocalizedManager.Key("base_Loading") +
                                            LocalizedManager.Key("base_PleaseWait"), 3f);
                        // Passing null skips the placement log line inside RewardedEvent, while
                        // the rest of the reward path still runs.
                        RewardedEvent(null);
                    }
                    else
                    {
                        // The cached flag is trusted when true. When it is false, the SDK is
                        // polled directly, in case the availability event has not arrived yet.
                        if (!available)
                            available = IronSource.Agent.isRewardedVideoAvailable();

                        if (available)
                        {
                            UIToast.ShowLoading(LocalizedManager.Key("base_Loading") +
                                                LocalizedManager.Key("base_PleaseWait"), 3f);
                            IronSource.Agent.showRewardedVideo(placementName);
                            AnalyticsHelper.Ad_RewardedVideo(placementName, ShowAdsEvent.Show);
                        }
                        else
                        {
                            UILog.Log("[IronSource] RewardedVideo: Show But NOT Availability --> Change Network");
                            // In this branch false is delivered through a DOTween delayed call, so
                            // the caller receives it asynchronously, unlike the offline branch
                            // below.
                            DOVirtual.DelayedCall(0.5f, delegate
                            {
                                onSuccess(false);
                                UIToast.ShowNotice(LocalizedManager.Key("base_ShowVideoAdNotReady"));
                            });
                        }
                    }
                }
                else
                {
                    DOVirtual.DelayedCall(0.5f, delegate
                    {
                        onSuccess(false);
                        UIToast.ShowNotice(LocalizedManager.Key("base_ShowVideoAdNotReady"));
                    });
                }
            }
            else
            {
                onSuccess(false);
                UIToast.ShowError(LocalizedManager.Key("base_PleaseCheckYourInternetConnection"));
            }
        }
        catch (Exception e)
        {
            onSuccess(false);
            UILog.LogError("[IronSource] RewardedVideo: Show Exception: " + e.Message);
        }
    }

    private void AvailabilityChangedEvent(bool obj)
    {
        available = obj;
    }

    /// <summary>
    /// Closing only clears the showing flag. The stored callback is settled only by the rewarded or
    /// show-failed events.
    /// </summary>
    private void ClosedEvent()
    {
        Debug.Log("[IronSource] RewardedVideo: ClosedEvent");
        IronSourceHelper.IsShowing = false;
    }

    private void ClickedEvent(IronSourcePlacement obj)
    {
        Debug.Log("[IronSource] RewardedVideo: ClickedEvent");
        AnalyticsHelper.Ad_RewardedVideo(placementName, ShowAdsEvent.Clicked);
        AppsflyerHelper.Log(AppsflyerHelper.eventId.videorewared_ads_click);
    }

    /// <summary>
    /// The availability flag is reset, so the next Show polls the SDK again instead of trusting the
    /// stale cached value.
    /// </summary>
    private void ShowFailedEvent(IronSourceError obj)
    {
        available = false;
        IronSourceHelper.IsShowing = false;
        if (ShowSuccess != null)
        {
            ShowSuccess(false);
            ShowSuccess = null;
        }

        if (obj != null)
            UILog.LogError("[IronSource] RewardedVideoShowFailedEvent: " + obj.getErrorCode() + " - Description: " + obj.getDescription());
        else
            UILog.LogError("[IronSource] RewardedVideoShowFailedEvent: Unknow Error");
    }

    /// <summary>
    /// OnFinished listeners run before the stored callback. If a listener throws, the catch below
    /// skips the callback, the showing-flag reset and analytics. The callback is nulled after use,
    /// so a repeated reward event does not invoke it twice.
    /// </summary>
    private void RewardedEvent(IronSourcePlacement placement)
    {
        try
        {
            if (OnFinished != null)
                OnFinished.Invoke();

            if (ShowSuccess != null)
            {
                ShowSuccess(true);
                ShowSuccess = null;
            }

            if (placement != null)
                UILog.Log("[IronSource] RewardedVideo: Rewarded " + placementName + "/" + placement.getPlacementName());

            IronSourceHelper.IsShowing = false;
            AnalyticsHelper.Ad_RewardedVideo(placementName, ShowAdsEvent.Succeeded);
            AppsflyerHelper.Log(AppsflyerHelper.eventId.videorewared_ads);
            UIToast.ShowNotice(LocalizedManager.Key("base_ThankYouForWatchingAds"));
        }
        catch (Exception e)
        {
            UILog.LogError("RewardedEvent: " + e.Message);
        }
    }
}
