/*
 * Wraps the IronSource interstitial ad. It tracks whether an ad is loading or ready, loads and
 * shows ads, and turns SDK callbacks into flag changes, analytics and a one-shot success callback.
 * The show-related SDK events are attached and detached with the component's enable state. The
 * ready and load-failed events are attached once, the first time IsInit is read after both the
 * network and the IronSource SDK are up. Show displays an ad only when the available flag or the
 * SDK reports one ready, and each successful show clears that flag and calls Load for the next ad.
 */
using System;
using UnityEngine;

/// <summary>
/// Interstitial Ad provided by IronSource
/// </summary>
public class AdIronSourceInterstitialHelper : IronSourceBase
{
    #region === MonoBehaviour ============================================

    private void OnEnable()
    {
        try
        {
            IronSourceEvents.onInterstitialAdClosedEvent += ClosedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent += ClickedEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent += ShowFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent += ShowSucceededEvent;
        }
        catch (Exception ex)
        {
            UILog.LogError("[IronSource] Interstitial: OnEnable: " + ex.Message);
        }
    }

    private void OnDisable()
    {
        try
        {
            IronSourceEvents.onInterstitialAdClosedEvent -= ClosedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent -= ClickedEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent -= ShowFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent -= ShowSucceededEvent;
        }
        catch (Exception ex)
        {
            UILog.LogError("[IronSource] Interstitial: OnDisable: " + ex.Message);
        }
    }
    #endregion

    #region === IAds ============================================
    /// <summary>
    /// Set while a loadInterstitial request is outstanding, so Load does not issue a second one.
    /// ReadyEvent, LoadFailedEvent and both show results clear it.
    /// </summary>
    private bool isLoading = false;

    public bool IsInit
    {
        get
        {
            // Reading this property can initialise. When the network is up, the IronSource SDK is
            // initialised and this helper is not, it attaches the ready and load-failed handlers
            // and requests the first ad.
            if (WWWHelper.IsConnected && IronSourceHelper.IsInit && isInit == false)
            {
                Debug.Log("[IronSource] Interstitial: Init: Start");
                try
                {
                    IronSourceEvents.onInterstitialAdReadyEvent += ReadyEvent;
                    IronSourceEvents.onInterstitialAdLoadFailedEvent += LoadFailedEvent;
                    // isInit must be set before Load runs: Load reads IsInit, so the nested call
                    // now sees true and requests an ad instead of re-entering this branch without
                    // end.
                    isInit = true;
                    Load();

                    UILog.Log("[IronSource] Interstitial: Init");
                }
                catch (Exception ex)
                {
                    UILog.LogError("[IronSource] Interstitial: Init: " + ex.Message);
                }
            }
            return isInit;
        }
    }

    /// <summary>
    /// Requests an interstitial when none is loading or ready. Otherwise, with showIfAvailable set,
    /// it goes straight to Show without a callback. Nothing happens at all without a network
    /// connection.
    /// </summary>
    public void Load(bool showIfAvailable = false)
    {
        if (WWWHelper.IsConnected)
        {
            if (IronSourceHelper.IsInit == false)
            {
                Debug.LogWarning("[IronSource] Interstitial: Load But IronSource NOT Init --> Init IronSoure");
            }

            // Reading IsInit here may itself perform initialisation, which runs a nested Load that
            // starts the request.
            if (IronSourceHelper.IsInit && IsInit == false)
            {
                Debug.LogWarning("[IronSource] Interstitial: Load But NOT Init --> Init");
            }

            if (IronSourceHelper.IsInit && IsInit)
            {
                // For example, the first Load(true) after SDK startup initialises at the IsInit
                // check above, and the nested Load sets isLoading. This call then takes the else
                // branch and calls Show(null), which asks the SDK whether an ad is ready.
                if (isLoading == false && available == false)
                {
                    isLoading = true;
                    IronSource.Agent.loadInterstitial();

                    UILog.Log("[IronSource] Interstitial: Load - Loading: " + isLoading + " Available: " + available);
                }
                else if (showIfAvailable)
                {
                    Show(null);
                }
            }
            else
            {
                UILog.Log("[IronSource] Interstitial: Load - Loading: " + isLoading + " Available: " + available);
            }
        }
    }

    /// <summary>
    /// Stores onSuccess for ShowSucceededEvent to call once. Without a network connection nothing
    /// happens and the callback is not stored.
    /// </summary>
    public void Show(Action<bool> onSuccess)
    {
        try
        {
            if (WWWHelper.IsConnected)
            {
                ShowSuccess = onSuccess;
                // In the Windows editor no SDK ad is shown; the success path runs directly, so
                // flags, analytics and the caller's callback behave as after a real show.
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    ShowSucceededEvent();
                    return;
                }

                if (IronSourceHelper.IsInit && IsInit)
                {
                    // Check availability
                    if (available == false)
                    {
                        // Queries the SDK only while the flag is false, so an ad the SDK already
                        // holds is shown even if ReadyEvent has not set the flag.
                        available = IronSource.Agent.isInterstitialReady();
                    }

                    if (available == true)
                    {

                        IronSource.Agent.showInterstitial(placementName);

                        AnalyticsHelper.Ad_Interstitial(placementName, ShowAdsEvent.Show);
                    }
                    else
                    {
                        // The callback stored above stays pending here and is only called by a
                        // later successful show.
                        UILog.Log("[IronSource] Interstitial: Show: NOT Availability");
                    }
                }

            }
        }
        catch (Exception ex)
        {
            Debug.LogError("[IronSource] Interstitial: Show Exception: " + ex.Message + "\n" + ex.StackTrace);
        }
    }
    #endregion

    #region Callback
    /// <summary>
    /// Clearing isLoading lets the next Load call issue a fresh request; a null error object is
    /// logged as unknown rather than dereferenced.
    /// </summary>
    private void LoadFailedEvent(IronSourceError obj)
    {
        available = false;
        isLoading = false;
        if (obj != null)
        {
            UILog.LogError("[IronSource] Interstitial: LoadFailedEvent: " + obj.getErrorCode() + " - Description: " + obj.getDescription());
        }
        else
        {
            UILog.LogError("[IronSource] Interstitial: LoadFailedEvent: Unknow Error");
        }
    }

    private void ReadyEvent()
    {
        available = true;
        isLoading = false;
        UILog.Log("[IronSource] Interstitial: ReadyEvent: " + available);
    }
    /// <summary>
    /// Clears the shared showing flag that ShowSucceededEvent set.
    /// </summary>
    private void ClosedEvent()
    {
        Debug.Log("[IronSource] Interstitial: ClosedEvent");
        IronSourceHelper.IsShowing = false;
    }

    private void ClickedEvent()
    {
        Debug.Log("[IronSource] Interstitial: ClickedEvent");
        AnalyticsHelper.Ad_Interstitial(placementName, ShowAdsEvent.Clicked);
        AppsflyerHelper.Log(AppsflyerHelper.eventId.interstitial_ads_click);
    }

    /// <summary>
    /// Resets the flags as a load failure does, and also clears the shared showing flag because no
    /// ad is on screen.
    /// </summary>
    private void ShowFailedEvent(IronSourceError obj)
    {
        available = false;
        isLoading = false;
        IronSourceHelper.IsShowing = false;
        if (obj != null)
        {
            UILog.LogError("[IronSource] Interstitial: ShowFailedEvent: " + obj.getErrorCode() + " - Description: " + obj.getDescription());
        }
        else
        {
            UILog.LogError("[IronSource] Interstitial: ShowFailedEvent: Unknow Error");
        }

        AnalyticsHelper.Ad_Interstitial(placementName, ShowAdsEvent.Failed);
    }

    /// <summary>
    /// Runs for a real SDK show and for the editor shortcut in Show. OnFinished fires on every
    /// success, while ShowSuccess is invoked once and then cleared, so a later show cannot call it
    /// again.
    /// </summary>
    private void ShowSucceededEvent()
    {
        available = false;
        isLoading = false;
        IronSourceHelper.IsShowing = true;

        if (OnFinished != null)
        {
            OnFinished.Invoke();
        }

        if (ShowSuccess != null)
        {
            ShowSuccess(true);
            ShowSuccess = null;
        }

        UILog.Log("[IronSource] Interstitial: ShowSucceededEvent");
        // available was cleared above, so this Load is not blocked and requests the next
        // interstitial right away.
        Load();
        AnalyticsHelper.Ad_Interstitial(placementName, ShowAdsEvent.Succeeded);
        AppsflyerHelper.Log(AppsflyerHelper.eventId.interstitial_ads);
    }
    #endregion
}
