/*
 * Sends game telemetry to both Unity Analytics and Firebase through one gate, LogEvent. The public
 * Log and Ad methods each start from a fresh dictionary built by logBase, logUser or logStage, add
 * event-specific keys, and pass it to LogEvent. LogEvent drops the event when the name is empty or
 * UILog.isDebugMode is set, and shortens the name before sending. Data comes from the inherited
 * userData and curStage and from GameStatistics. The ad methods also update the curStage and
 * userData ad counters before reading them.
 */
using Firebase.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsHelper : GameData
{    
    /// <summary>
    /// Set in Awake, so it stays null until a component exists; only TAG reads it.
    /// </summary>
    public static AnalyticsHelper instance { get; set; }

    public static string TAG
    {
        get
        {
            // Produces a prefix such as "[AnalyticsHelper] " from the runtime type, or an empty
            // string before Awake has run.
            return instance != null ? "[" + instance.GetType().Name + "] " : "";
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public static void Comback(string from)
    {
        // The int cast truncates the elapsed time, so 90.7 minutes since the last open is reported
        // as 90.
        var diff = (int)(DateTime.Now - GameStatistics.LastTimeOpen).TotalMinutes;
        LogEvent("Comback", new Dictionary<string, object>()
        {
            { "hour", DateTime.Now.Hour},
            { "minute", DateTime.Now.Minute},
            { "minutesAgo", diff },
            { "from", from},
            { "testingAB", userData.ABTesting },
        });
    }

    public static void LogAction(string action)
    {
        // logStage builds a new dictionary on each read, so adding "action" cannot leak into other
        // events; when curStage or userData is null it carries only this key.
        var pars = logStage;
        pars.Add("action", action);
        LogEvent(action, pars);
    }

    public static void LogIAP(string productId, string action)
    {
        // logUser builds a fresh dictionary on every read, so the Add calls below cannot collide
        // with keys from earlier events.
        var pars = logUser;
        pars.Add("productId", productId);
        pars.Add("action", action);
        LogEvent("IAP", pars);
    }

    public static void LogOnQuit(string scence)
    {
        var pars = logUser;
        pars.Add("scence", scence);
        LogEvent("Quit", pars);
    }

    public static void LogOnPause(string scence)
    {
        var pars = logUser;
        pars.Add("scence", scence);
        LogEvent("QuitOnPause", pars);
    }

    public static void LogInGame(InGameEvent action)
    {
        // This check comes before the dictionaries are built, so in debug mode no stage statistics
        // are read at all.
        if (UILog.isDebugMode) return;

        var e = action.ToString();
        var pars = logBase;

        // Failed and CheckPoint_1 share one branch; the obstacle key and the separate "Obstacle"
        // event are only sent when GameStatistics.Obstacle is non-empty.
        if (action == InGameEvent.Failed || action == InGameEvent.CheckPoint_1)
        {
            pars.Add("totalPlay", curStage.totalPlay);
            pars.Add("totalFail", curStage.totalFail);
            pars.Add("process", GameStatistics.Process);
            pars.Add("indexAction", GameStatistics.ObstacleIndex);
            if (!string.IsNullOrEmpty(GameStatistics.Obstacle))
            {
                pars.Add("osbstacle", GameStatistics.Obstacle);
                LogEvent("Obstacle", new Dictionary<string, object>()
                {
                    { "osbstacle", GameStatistics.Obstacle},
                    { "index", GameStatistics.ObstacleIndex},
                });
            }
        }
        else if (action == InGameEvent.CheckPoint_2)
        {
            pars.Add("totalPlay", curStage.totalPlay);
            pars.Add("totalFail", curStage.totalFail);
            pars.Add("totalReborn", curStage.totalReborn);
            pars.Add("totalPass", curStage.totalPass);
            pars.Add("process", GameStatistics.Process);
            pars.Add("indexAction", GameStatistics.ObstacleIndex);
            if (!string.IsNullOrEmpty(GameStatistics.Obstacle))
            {
                pars.Add("osbstacle", GameStatistics.Obstacle);
                LogEvent("Obstacle", new Dictionary<string, object>()
                {
                    { "osbstacle", GameStatistics.Obstacle},
                    { "index", GameStatistics.ObstacleIndex},
                });
            }
        }
        else if (action == InGameEvent.Complete)
        {
            pars.Add("totalPlay", curStage.totalPlay);
            pars.Add("totalFail", curStage.totalFail);
            pars.Add("totalRestart", curStage.totalRestart);
            pars.Add("totalReborn", curStage.totalReborn);
            pars.Add("totalComplete", curStage.totalComplete);
        }

        // The same dictionary is sent twice: first under the stage id, then, after stageId and the
        // ad totals are added, under the action name. The second event therefore holds every key
        // of the first plus these three.
        LogEvent(curStage.id, pars);
        pars.Add("stageId", curStage.id);
        pars.Add("totalAdInterstitial", curStage.totalAdInterstitial);
        pars.Add("totalAdRewarded", curStage.totalAdRewarded);
        LogEvent(e, pars);

        // Fires only when this run's stars beat the stage's stored best; for stage index 3 and 2
        // stars the event is named "First_3_2".
        if (GameStatistics.Stars > curStage.stars)
        {
            var _e = "First_" + curStage.index + "_" + GameStatistics.Stars;
            // A new logBase dictionary is taken here, so none of the keys added above appear in
            // the First_ event.
            pars = logBase;
            pars.Add("stageId", curStage.id);
            pars.Add("totalPlay", curStage.totalPlay);
            pars.Add("totalFail", curStage.totalFail);
            pars.Add("totalRestart", curStage.totalRestart);
            pars.Add("totalReborn", curStage.totalReborn);
            LogEvent(_e, pars);
        }
    }

    internal static void Ad_Interstitial(string placementName, ShowAdsEvent adsEvent)
    {
        var e = "Ad_Interstitial";
        // The counters are increased before logUser reads userData, so the logged
        // totalAdInterstitial already includes this ad.
        if (adsEvent == ShowAdsEvent.Succeeded)
        {
            curStage.totalAdInterstitial++;
            userData.totalAdInterstitial++;
        }

        var pars = logUser;
        pars.Add("placementName", placementName);
        pars.Add("action", adsEvent.ToString());

        // Each ad event is sent twice: once under the shared name and once with the outcome
        // appended, such as "Ad_Interstitial_Succeeded".
        LogEvent(e, pars);
        LogEvent(e + "_" + adsEvent.ToString(), pars);
    }

    internal static void Ad_RewardedVideo(string placementName, ShowAdsEvent adsEvent)
    {
        // As with interstitials, the counters change first, so the logged totalAdRewarded already
        // includes this view.
        if (adsEvent == ShowAdsEvent.Succeeded)
        {
            curStage.totalAdRewarded++;
            userData.totalAdRewarded++;
        }

        var e = "Ad_RewardedVideo";
        var pars = logUser;
        pars.Add("placementName", placementName);
        pars.Add("action", adsEvent.ToString());

        LogEvent(e, pars);
        LogEvent(e + "_" + adsEvent.ToString(), pars);
    }

    public static void Exception(string message, Exception ex)
    {
        var e = "Exception";
        // Only the plain message is capped at 99 characters. When an exception is given, its
        // Message overwrites this text below without a cap.
        if (!string.IsNullOrEmpty(message) && message.Length > 99)
        {
            message = message.Substring(0, 99);
        }
        Dictionary<string, object> pars = new Dictionary<string, object>()
        {
            { "message", message},
        };
        if (ex != null)
        {
            pars.Add("source", ex.Source);
            pars["message"] = ex.Message;
            pars.Add("stackTrace", ex.StackTrace);
        }
        LogEvent(e, pars);
    }

    public static void LogEvent(string eventName, Dictionary<string, object> eventData = null)
    {
        if (string.IsNullOrEmpty(eventName)) { Debug.LogWarning("eventName IsNullOrEmpty"); return; }

        if (UILog.isDebugMode) return;

        // Names of 32 characters or more are cut to their first 32 characters.
        if (eventName.Length >= 32)
        {
            eventName = eventName.Substring(0, 32);
        }

        // Only the data-less path lowercases the name for Unity Analytics. Firebase, and events
        // sent with data, keep the original casing.
        if (eventData == null)
        {
            Analytics.CustomEvent(eventName.ToLower(), null);
            FirebaseHelper.LogEvent(eventName, null);
        }
        else
        {
            Analytics.CustomEvent(eventName, eventData);
            FirebaseHelper.LogEvent(eventName, eventData);
        }

    }
    
    static void DebugLog(string mes, bool isError = false, Exception ex = null)
    {
        if (isError)
        {
            Debug.LogError(TAG + mes + (ex != null ? ex.Message + "\n" + ex.StackTrace : ""));
        }
        else
        {
            Debug.Log(TAG + mes);
        }

        // Also writes to the in-game UILog view, which gets the message without the TAG prefix or
        // exception details.
        UILog.Log(mes, isError);
    }

    /// <summary>
    /// Stage-level counters plus the A/B group. It returns an empty dictionary unless both curStage
    /// and userData are set.
    /// </summary>
    static Dictionary<string, object> logStage
    {
        get
        {
            if (curStage != null && userData != null)
            {
                return new Dictionary<string, object>()
                {
                    {"stageId", curStage.id },
                    {"totalPlay", curStage.totalPlay },
                    {"totalRestart", curStage.totalRestart },
                    {"totalReborn", curStage.totalReborn },
                    {"totalPass", curStage.totalPass },
                    {"totalComplete", curStage.totalComplete },
                    {"totalTimePlay", curStage.totalTimePlay },
                    {"totalInterstitialAd", curStage.totalAdInterstitial },
                    {"totalRewardedAd", curStage.totalAdRewarded },
                    {"testingAB", userData.ABTesting },
                };
            }
            return new Dictionary<string, object>();
        }
    }

    /// <summary>
    /// Extends logBase with user-wide totals. totalStageUnlocked counts the stages whose unlock
    /// flag equals 1.
    /// </summary>
    static Dictionary<string, object> logUser
    {
        get
        {
            if (userData != null)
            {
                var tmp = logBase;
                tmp.Add("lives", userData.lives);
                tmp.Add("totalPlay", userData.totalPlay);
                tmp.Add("totalTimePlay", userData.totalTimePlay);
                tmp.Add("totalAdInterstitial", userData.totalAdInterstitial);
                tmp.Add("totalAdRewarded", userData.totalAdRewarded);
                tmp.Add("totalStageUnlocked", userData.stages.Count(x => x.unlock == 1));
                return tmp;
            }
            return new Dictionary<string, object>();
        }
    }
    /// <summary>
    /// The common keys for most events: A/B group, session and install/current versions. It is
    /// empty when userData is null.
    /// </summary>
    static Dictionary<string,object> logBase
    {
        get
        {
            if (userData != null)
            {
                return new Dictionary<string, object>()
                {
                    { "testingAB", userData.ABTesting },
                    { "session", userData.session },
                    { "versionInstall", userData.versionInstall },
                    { "versionCurrent", userData.versionCurrent },
                };
            }

            return new Dictionary<string, object>();
        }
    }
}
