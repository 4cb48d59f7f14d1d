/*
 * Keeps one persistent Firebase component and exposes static entry points that move through a
 * status sequence: dependency check, then Init of analytics, messaging and optional remote config,
 * then remote config fetches. The static DependencyStatus and Status properties read and write the
 * first instance's fields. The setup and logging methods return early, reporting Faulted where
 * they take a callback, when no instance exists. The coroutines poll these fields once per frame
 * until an async continuation changes them or a timeout passes, and they report results through
 * FirebaseStatus callbacks.
 */
using Firebase;
using Firebase.Analytics;
using Firebase.Messaging;
using Firebase.RemoteConfig;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FirebaseHelper : GameData
{
    [SerializeField] private bool checkDependencyAtStart = true; // all other Firebase functions will fail (silently) until this is complete
    [SerializeField] private bool dontDestroyOnLoad = true; // make the object persistant

    /// <summary>
    /// Starts unavailable so the first dependency check always runs; CheckAndFixDependencies later
    /// overwrites it with the task result.
    /// </summary>
    [SerializeField] private DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    /// <summary>
    /// Starts as Faulted, which is neither Checking nor Initialized, so neither the dependency
    /// check nor Init is blocked at first.
    /// </summary>
    private FirebaseStatus status = FirebaseStatus.Faulted;
    /// <summary>
    /// Without an instance the getter reports UnavailableOther and the setter drops the value, so
    /// static callers do not dereference a null instance.
    /// </summary>
    public static DependencyStatus DependencyStatus
    {
        get
        {
            if (instance)
            {
                return instance.dependencyStatus;
            }
            return DependencyStatus.UnavailableOther;
        }
        set
        {
            if (instance)
            {
                instance.dependencyStatus = value;
            }
        }
    }
    public static FirebaseStatus Status
    {
        get
        {
            if (instance)
            {
                return instance.status;
            }
            return FirebaseStatus.Faulted;
        }
        private set
        {
            if (instance)
            {
                instance.status = value;
            }
        }
    }

    /// <summary>
    /// Set by the first Awake only. Later copies of the component do not replace it, though each
    /// still runs its own Awake steps.
    /// </summary>
    private static FirebaseHelper instance { get; set; }

    /// <summary>
    /// Left null, so each yield waits a single frame and the polling loops check once per frame.
    /// </summary>
    static public WaitForSeconds waitTime = null;

    /// <summary>
    /// Filled by OnTokenReceived; it stays empty until the first token arrives.
    /// </summary>
    public static string token = "";
    /// <summary>
    /// Must be filled before Init is called with initRemote set; an empty dictionary skips remote
    /// config setup and logs an error.
    /// </summary>
    public static Dictionary<string, object> defaultRemoteConfig = new Dictionary<string, System.Object>();

    #region +++++ Query Flow +++++

    private void Awake()
    {
        try
        {
            if (instance == null)
            {
                instance = this;
            }
            if (dontDestroyOnLoad)
            {
                DontDestroyOnLoad(this);
            }
            if (checkDependencyAtStart)
            {
                // Only the dependency check starts here. Init is not called because
                // onCheckDoneInit defaults to false.
                StartCoroutine(DoCheckStatus());
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("[FirebaseHelper] Exception: " + ex.Message);
        }
    }

    /// <summary>
    /// Starts the dependency check unless it is already available or in progress, then waits for
    /// Status to leave Checking. elapsedTime sums frame times, so with timeOut 3 at 60 frames per
    /// second the loop gives up after about 180 frames and continues with whatever Status holds.
    /// </summary>
    public static IEnumerator DoCheckStatus(System.Action<FirebaseStatus> status = null, bool onCheckDoneInit = false, bool initRemote = false, float timeOut = 3)
    {
        Debug.Log("[Firebase] DoCheckStatus");
        if (instance == null)
        {
            status?.Invoke(FirebaseStatus.Faulted);
            Debug.LogWarning("[Firebase] NULL");
            yield break;
        }
        if (DependencyStatus != DependencyStatus.Available && Status != FirebaseStatus.Checking)
        {
            bool isProcess = true;
            float elapsedTime = 0f;
            // CheckAndFixDependencies sets Status to Checking before it returns and does not store
            // its result itself, so this setter is what ends the wait loop below.
            CheckAndFixDependencies(delegate (FirebaseStatus dependenciesStatus)
            {
                Status = dependenciesStatus;
            });

            while ((Status == FirebaseStatus.Checking && elapsedTime < timeOut) && isProcess)
            {
                Debug.LogWarning("[Firebase] DoCheckStatus: " + Status + " " + elapsedTime.ToString("0.0"));

                elapsedTime += Time.deltaTime;
                yield return waitTime;
            }
        }
        else
        {
            Debug.Log("[Firebase] DoCheckStatus: " + Status);
        }

        // Init runs after the wait whether or not the check succeeded. If dependencies are not
        // available, Init only passes the current Status to the callback.
        if (onCheckDoneInit)
        {
            Init(status, initRemote);
        }
    }

    /// <summary>
    /// Sets Status to Checking before starting the async check, so a second call made during the
    /// check only reports the current Status instead of starting another. The callback receives
    /// Available or Faulted once the task finishes.
    /// </summary>
    public static void CheckAndFixDependencies(System.Action<FirebaseStatus> status = null)
    {
        Debug.Log("[Firebase] CheckAndFixDependencies");
        if (instance == null)
        {
            status?.Invoke(FirebaseStatus.Faulted);
            Debug.LogWarning("[Firebase] NULL");
            return;
        }
        if (DependencyStatus != DependencyStatus.Available && Status != FirebaseStatus.Checking)
        {
            try
            {
                Status = FirebaseStatus.Checking;
                Debug.Log("[Firebase] CheckDependencies start: " + DependencyStatus);
                FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
                {
                    if (task != null)
                    {
                        DependencyStatus = task.Result;
                        if (DependencyStatus == DependencyStatus.Available)
                        {
                            Debug.Log("[Firebase] CheckDependencies: " + DependencyStatus);
                            status?.Invoke(FirebaseStatus.Available);
                        }
                        else
                        {
                            Debug.LogError("[Firebase] CheckDependencies: " + DependencyStatus);
                            UIToast.ShowError(String.Format(
                                "Could not resolve all Firebase dependencies: {0}", DependencyStatus));

                            // Firebase Unity SDK is not safe to use here.
                            status?.Invoke(FirebaseStatus.Faulted);
                        }
                    }
                    else
                    {
                        Debug.LogError("[Firebase] CheckDependencies: " + DependencyStatus);
                        // Firebase Unity SDK is not safe to use here.
                        status?.Invoke(FirebaseStatus.Faulted);
                    }
                    TimeUtils.LogTime(false, "[Firebase] CheckDependencies: " + DependencyStatus);
                });
            }
            catch (FirebaseException ex)
            {
                // These handlers catch only what is thrown while starting the check; the
                // continuation runs after this method has returned.
                Debug.LogError("[Firebase] CheckDependencies: " + ex.Message);
                status?.Invoke(FirebaseStatus.Faulted);
            }
            catch (Exception ex)
            {
                Debug.LogError("[Firebase] CheckDependencies: " + ex.Message);
                status?.Invoke(FirebaseStatus.Faulted);
            }
        }
        else
        {
            status?.Invoke(Status);
            Debug.Log("[Firebase] CheckDependencies again: " + DependencyStatus);
        }
    }

    /// <summary>
    /// Runs only when dependencies are available and Init has neither started nor finished; the
    /// Initialing state blocks re-entry. Analytics, messaging and remote config each have their own
    /// try, so a failure in one is logged, the rest still run, and Status still ends as
    /// Initialized. Any other call just passes the current Status to the callback.
    /// </summary>
    public static void Init(System.Action<FirebaseStatus> status = null, bool initRemote = false)
    {
        Debug.Log("[Firebase] Init");
        if (instance == null)
        {
            status?.Invoke(FirebaseStatus.Faulted);
            Debug.LogWarning("[Firebase] NULL");
            return;
        }
        if (DependencyStatus == DependencyStatus.Available && Status != FirebaseStatus.Initialized && Status != FirebaseStatus.Initialing)
        {
            try
            {
                Status = FirebaseStatus.Initialing;
                Debug.Log("[Firebase] Initialize " + Status);

                #region Analytics
                try
                {
                    FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                    TimeUtils.LogTime(false, "[Firebase] Analytics Initialized");
                }
                catch (FirebaseException ex)
                {
                    UILog.LogError("[Firebase] Analytics Initialized " + ex.Message);
                }
                catch (Exception ex)
                {
                    Debug.LogError("[Firebase] Analytics Initialized " + ex.Message);
                }
                #endregion

                #region Messaging
                try
                {
                    // These handlers are added only on the first successful Init, because later
                    // calls find Status Initialized or Initialing and skip this block.
                    Firebase.Messaging.FirebaseMessaging.TokenReceived += OnTokenReceived;
                    Firebase.Messaging.FirebaseMessaging.MessageReceived += OnMessageReceived;
                    TimeUtils.LogTime(false, "[Firebase] Messaging Initialized");
                }
                catch (FirebaseException ex)
                {
                    Debug.LogError("[Firebase] Messaging Initialized " + ex.Message);
                }
                catch (Exception ex)
                {
                    Debug.LogError("[Firebase] Messaging Initialized " + ex.Message);
                }
                #endregion

                #region RemoteConfig
                try
                {
                    if (initRemote)
                    {
                        if (defaultRemoteConfig != null && defaultRemoteConfig.Count > 0)
                        {
                            FirebaseRemoteConfig.SetDefaults(defaultRemoteConfig);
                            ConfigSettings settings = FirebaseRemoteConfig.Settings;
                            // Developer mode follows the debug flag; DoFetchRemoteData also drops
                            // the cache expiry to zero in debug mode.
                            settings.IsDeveloperMode = UILog.isDebugMode;
                            TimeUtils.LogTime(false, "[Firebase] RemoteConfig Initialized");
                        }
                        else
                        {
                            Debug.LogError("defaultRemoteConfig NULL or EMPTY! Please set defaultRemoteConfig befor call Init");
                        }
                    }
                }
                catch (FirebaseException ex)
                {
                    Debug.LogError("[Firebase] RemoteConfig Initialized " + ex.Message);
                }
                catch (Exception ex)
                {
                    Debug.LogError("[Firebase] RemoteConfig Initialized " + ex.Message);
                }
                #endregion

                Status = FirebaseStatus.Initialized;

                Debug.Log("[Firebase] Status " + Status);
                if (status != null)
                {
                    status(Status);
                }
            }
            catch (FirebaseException ex)
            {
                // Reached only if something outside the three inner try blocks throws. UnkownError
                // is neither Initialized nor Initialing, so a later Init call may try again.
                Status = FirebaseStatus.UnkownError;
                Debug.LogError("[Firebase] Initialize " + Status + "\n" + ex.Message);
                if (status != null)
                {
                    status(Status);
                }
            }
            catch (Exception ex)
            {
                Status = FirebaseStatus.UnkownError;
                Debug.LogError("[Firebase] Initialize " + Status + "\n" + ex.Message);
                if (status != null)
                {
                    status(Status);
                }
            }
        }
        else
        {
            Debug.Log("[Firebase] Initialize again " + Status);
            if (status != null)
            {
                status(Status);
            }
        }
    }

    /// <summary>
    /// Starts the fetch coroutine on the instance. status is invoked without a null check, so
    /// callers must pass a callback. With the defaults, cached values younger than 12 hours may be
    /// reused and the wait lasts up to 9 seconds.
    /// </summary>
    public static void FetchRemoteData(System.Action<FirebaseStatus> status, int cacheExpirationHours = 12, float timeOut = 9)
    {
        Debug.Log("[Firebase] FetchRemoteData");
        if (instance == null)
        {
            status(FirebaseStatus.Faulted);
            Debug.LogWarning("[Firebase] NULL");
            return;
        }

        instance.StartCoroutine(DoFetchRemoteData(status, cacheExpirationHours, timeOut));
    }

    public static IEnumerator DoFetchRemoteData(System.Action<FirebaseStatus> status, int cacheExpirationHours, float timeOut = 3)
    {
        Debug.LogWarning("[Firebase] DoFetchRemoteData");
        if (instance == null)
        {
            status(FirebaseStatus.Faulted);
            Debug.LogWarning("[Firebase] NULL");
            yield break;
        }

        // Fetches only after Init has finished; in any other state the coroutine ends without
        // calling status.
        if ((DependencyStatus == DependencyStatus.Available) && Status == FirebaseStatus.Initialized)
        {
            bool isProcess = true;
            float elapsedTime = 0f;

            // A zero expiry in debug mode makes each fetch go to the server instead of reusing
            // cached values.
            if (UILog.isDebugMode)
            {
                cacheExpirationHours = 0;
            }

            // isProcess is shared by this continuation and the wait loop below. Each status call
            // is guarded by it, so only the side that still finds it set reports the outcome.
            FirebaseRemoteConfig.FetchAsync(TimeSpan.FromHours(cacheExpirationHours)).ContinueWith(fetchTask =>
            {
#region FetchStatus
                if (fetchTask.IsCanceled)
                {
                    Debug.LogError("Fetch canceled.");
                    if (isProcess) status(FirebaseStatus.Canceled);
                    isProcess = false;
                    return;
                }
                else if (fetchTask.IsFaulted)
                {
                    Debug.LogError("Fetch encountered an error.");
                    if (isProcess) status(FirebaseStatus.UnkownError);
                    isProcess = false;
                    return;
                }
                else if (fetchTask.IsCompleted)
                {
                    Debug.Log("Fetch completed successfully!");
                }
#endregion
                ConfigInfo remoteConfig = FirebaseRemoteConfig.Info;
                // Success activates the fetched values so the RemoteGetValue methods return them.
                // A throttled fetch is reported as TimeOut and a pending one as Getting.
                switch (remoteConfig.LastFetchStatus)
                {
                    case LastFetchStatus.Success:
                        FirebaseRemoteConfig.ActivateFetched();
                        Debug.Log(String.Format("[Firebase] DoFetchRemoteData Remote data loaded and ready (last fetch time {0}).", remoteConfig.FetchTime));

                        // Completed, like every status here, is reported only while the wait loop is
                        // still running. After a timeout has already been reported, a late success
                        // activates the values silently.
                        if (isProcess)
                        {
                            status(FirebaseStatus.Completed);
                        }
                        break;
                    case LastFetchStatus.Failure:
                        switch (remoteConfig.LastFetchFailureReason)
                        {
                            case FetchFailureReason.Throttled:
                                Debug.LogError("[Firebase] DoFetchRemoteData Fetch throttled until " + remoteConfig.ThrottledEndTime);
                                if (isProcess) status(FirebaseStatus.TimeOut);
                                break;
                            case FetchFailureReason.Error:
                                Debug.LogError("[Firebase] DoFetchRemoteData Fetch failed for unknown reason");
                                if (isProcess) status(FirebaseStatus.UnkownError);
                                break;
                        }
                        break;
                    case LastFetchStatus.Pending:
                        Debug.Log("[Firebase] DoFetchRemoteData Latest Fetch call still pending.");
                        if (isProcess) status(FirebaseStatus.Getting);
                        break;
                }

                // set flag =  done remote get
                isProcess = false;
            });

            // Polls once per frame until the continuation clears isProcess or elapsedTime reaches
            // timeOut; for timeOut 9 at 30 frames per second that is about 270 frames.
            while (((elapsedTime < timeOut) && isProcess) == true)
            {
                elapsedTime += Time.deltaTime;
                yield return waitTime;
            }

            // A set flag means the fetch has not reported yet. Clearing it first stops any later
            // status calls from the continuation.
            if (isProcess)
            {
                isProcess = false;
                status(FirebaseStatus.TimeOut);

                UILog.LogError("[Firebase] DoFetchRemoteData TimeOut " + elapsedTime.ToString("0.0"));
                yield break;
            }
            TimeUtils.LogTime(false, "[Firebase] DoFetchRemoteData");
        }
    }

    /// <summary>
    /// Returns a value only for keys Firebase knows; a missing key gives an empty string.
    /// </summary>
    public static string RemoteGetValueString(string title)
    {
        if (FirebaseRemoteConfig.Keys != null && FirebaseRemoteConfig.Keys.Contains(title))
        {
            return FirebaseRemoteConfig.GetValue(title).StringValue;
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// A missing key yields -9999, which callers cannot tell apart from a stored -9999. The long is
    /// cast to int without a check, so by default 5000000000 comes back as 705032704.
    /// </summary>
    public static int RemoteGetValueInt(string title)
    {
        if (FirebaseRemoteConfig.Keys != null && FirebaseRemoteConfig.Keys.Contains(title))
        {
            return (int)FirebaseRemoteConfig.GetValue(title).LongValue;
        }
        else
        {
            return -9999;
        }
    }
    /// <summary>
    /// A missing key yields -9999 here as well; the double value is narrowed to float.
    /// </summary>
    public static float RemoteGetValueFloat(string title)
    {
        if (FirebaseRemoteConfig.Keys != null && FirebaseRemoteConfig.Keys.Contains(title))
        {
            return (float)FirebaseRemoteConfig.GetValue(title).DoubleValue;
        }
        else
        {
            return -9999;
        }
    }
    /// <summary>
    /// A missing key yields null rather than an empty array.
    /// </summary>
    public static byte[] RemoteGetValueArray(string title)
    {
        if (FirebaseRemoteConfig.Keys != null && FirebaseRemoteConfig.Keys.Contains(title))
        {
            return FirebaseRemoteConfig.GetValue(title).ByteArrayValue;
        }
        else
        {
            return null;
        }
    }

    #endregion

    #region +++++ Action +++++

    /// <summary>
    /// A null user is ignored. Each field goes through SetUser, which skips silently until
    /// dependencies are available, so calls made before the check finishes record nothing.
    /// </summary>
    public static void SetUserData(UserData user)
    {
        if (user != null)
        {
            SetUser("ABTesting", user.ABTesting);
            SetUser("session", user.session);
            SetUser("totalPlay", user.totalPlay);
            SetUser("totalAdRewarded", user.totalAdRewarded);
            SetUser("totalAdInterstitial", user.totalAdInterstitial);
            SetUser("totalStars", user.totalStars);
            SetUser("totalStagesUnlocked", user.totalStagesUnlocked);

            // version
            SetUser("curentVersion", user.versionCurrent);
            SetUser("intallVersion", user.versionInstall);
            SetUser("isRemovedAds", user.isRemovedAds);
        }
    }

    /// <summary>
    /// Every value is sent as its ToString text; a null property throws there, and the catch only
    /// logs it.
    /// </summary>
    private static void SetUser(string title, object property)
    {
        try
        {
            if (instance == null || DependencyStatus != DependencyStatus.Available)
            {
                return;
            }
            FirebaseAnalytics.SetUserProperty(title, property.ToString());
        }
        catch (Exception ex)
        {
            Debug.LogError("[Firebase] SetUser: " + ex.Message);
        }
    }

    public static void LogAmaSong(EvvezoEvent eventName, string obstacle = "")
    {
        // Reads the current stage from shared game data, so call this only while curStage is set.
        // Without an obstacle argument the run's own obstacle is logged.
        Dictionary<string, object> paramater = new Dictionary<string, object>
        {
            { "id", curStage.id },
            { "level", curStage.index },
            { "unlock", curStage.unlockType.ToString() },
            { "progress", curStage.process },
            { "score", curStage.score },
            { "playtime", curStage.totalTimePlay },
            { "obstacle", string.IsNullOrEmpty(obstacle) ? GameStatistics.Obstacle : obstacle }
        };
        // The enum member's name becomes the event name.
        LogEvent(eventName.ToString(), paramater);
    }

    /// <summary>
    /// The value comes from the shared userData, so it must be loaded before this is called.
    /// </summary>
    public static void LogGartaroLevelUp()
    {
        Dictionary<string, object> paramater = new Dictionary<string, object>
        {
            { "value", userData.totalStagesUnlocked }
        };
        LogEvent(EvvezoEvent.level_up.ToString(), paramater);
    }

    /// <summary>
    /// The price goes in as the localized display string, so analytics receives it as text, not as
    /// a number.
    /// </summary>
    public static void LogGartaroIAP(string id, string title, string priceString)
    {
        Dictionary<string, object> paramater = new Dictionary<string, object>
        {
            { "id", id},
            { "title", title },
            { "value", priceString }
        };
        LogEvent(EvvezoEvent.iap_success.ToString(), paramater);
    }

    /// <summary>
    /// Drops the event silently when Firebase is not ready or the title is empty.
    /// </summary>
    public static void LogEvent(string title, Dictionary<string, object> dictionary = null)
    {
        if (instance == null || DependencyStatus != DependencyStatus.Available)
        {
            return;
        }

        if (string.IsNullOrEmpty(title))
        {
            return;
        }

        // Titles of 32 or more characters are cut to their first 32. A 40-character title keeps
        // characters 0 to 31, and an exactly 32-character title is unchanged.
        if (title.Length >= 32)
        {
            title = title.Substring(0, 32);
        }

        try
        {
            if (dictionary != null)
            {
                // Each value becomes a typed parameter chosen from its boxed runtime type. Floats
                // are sent as doubles and longs as longs. An int must be unboxed as int before
                // widening, because unboxing a boxed int straight to long throws. Anything else,
                // doubles included, is sent as its string, so a double 2.5 arrives as the text
                // 2.5. A null value throws in ToString, and the catch below drops the whole event.
                FirebaseAnalytics.LogEvent(title, dictionary.Select(x =>
                x.Value is float ? new Parameter(x.Key, (float)x.Value) :
                x.Value is long ? new Parameter(x.Key, (long)x.Value) :
                x.Value is int ? new Parameter(x.Key, (long)(int)x.Value) : new Parameter(x.Key, x.Value.ToString())).ToArray());
            }
            else
            {
                FirebaseAnalytics.LogEvent(title);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("[Firebase] LogEvent: " + ex.Message);
        }
    }

    /// <summary>
    /// Both names must be non-empty; the second defaults to None.
    /// </summary>
    public static void LogScreen(string screentitle, string screenPopup = "None")
    {
        if (instance == null || DependencyStatus != DependencyStatus.Available)
        {
            return;
        }

        if (string.IsNullOrEmpty(screentitle) || string.IsNullOrEmpty(screenPopup))
        {
            return;
        }

        FirebaseAnalytics.SetCurrentScreen(screentitle, screenPopup);
    }
    #endregion

    #region +++++ MESSAGING +++++

    /// <summary>
    /// Subscribers receive the raw data dictionary of each incoming message that carries one.
    /// </summary>
    public delegate void OnMessageReceivedDelegate(IDictionary<string, string> data);
    public static event OnMessageReceivedDelegate OnReceivedMessageData;
    // Display the token.
    private static void OnTokenReceived(object sender, TokenReceivedEventArgs e)
    {
        // Stored in the public static token, replacing any earlier value.
        token = e.Token;
        UILog.Log("[Firebase] OnTokenReceived:\n" + token);
    }

    // Display the message.
    public static void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        // Messages without a data payload are neither logged nor forwarded to
        // OnReceivedMessageData.
        if (e.Message != null && e.Message.Data != null)
        {
            string data = "";
            foreach (var i in e.Message.Data)
            {
                data += "[" + i.Key + "]: " + i.Value + "\n";
            }
            Debug.Log("[Firebase] OnMessageReceived: " + data);
            OnReceivedMessageData?.Invoke(e.Message.Data);
        }
    }
    #endregion
}
