/*
 * Initializes the IronSource SDK lazily on the first read of IsInit while the network is
 * connected, using the app key copied in Awake. The state is static, so every reader shares one
 * init flag and one showing flag.
 */
using UnityEngine;

public class IronSourceHelper : MonoBehaviour
{
    [SerializeField] string appKeyAndroid = "YOUR_ANDROID_APP_KEY";
    [SerializeField] string appKeyiOS = "YOUR_IOS_APP_KEY";
    [SerializeField] bool dontDestroyOnLoad;

    public static string ironSourceAppKey { get; set; }

    private static bool isInit { get; set; }

    void Awake()
    {
        if (dontDestroyOnLoad)
            DontDestroyOnLoad(this);

        // The Android key is used on every platform; appKeyiOS is never read. If IsInit is read
        // before any Awake runs, the key is still null when init is called.
        ironSourceAppKey = appKeyAndroid;

        UILog.Log("[IronSourceHelper] AppKey: " + ironSourceAppKey);
    }

    public static bool IsInit
    {
        get
        {
            // When offline, this returns false without attempting init and retries on the next
            // read. Once init is called, isInit becomes true whatever the SDK's outcome.
            if (!isInit && WWWHelper.IsConnected)
            {
                UILog.Log("[IronSource] Start Init");
                IronSourceConfig.Instance.setClientSideCallbacks(true);
                IronSource.Agent.validateIntegration();
                IronSource.Agent.setUserId(SystemInfo.deviceUniqueIdentifier);
                IronSource.Agent.init(ironSourceAppKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);
                string advertiserId = SystemInfo.deviceUniqueIdentifier;

                if (IronSource.Agent != null)
                {
                    advertiserId = IronSource.Agent.getAdvertiserId();
                }

                // The advertiser id falls back to the device identifier when the SDK returns null
                // or empty. It is used only in the log line below.
                if (string.IsNullOrEmpty(advertiserId))
                {
                    advertiserId = SystemInfo.deviceUniqueIdentifier;
                }

                IronSource.Agent.setAdaptersDebug(UILog.isDebugMode);

                UILog.Log("[IronSource] Init  AppKey: " + ironSourceAppKey + " - Version: " + IronSource.unityVersion()
                          + " - AdvertiserId: " + advertiserId + " - UserId: " + SystemInfo.deviceUniqueIdentifier);
                isInit = true;
            }

            return isInit;
        }
    }

    public static bool IsShowing { get; set; }
}
