/*
 * Schedules, reads and cancels local notifications through a native Android class, with each
 * notification keyed by a DataType value. The reminder and lives methods compute a delay in
 * milliseconds, wrap the reward in a NotiData, and pass both to SetNotification. That method
 * serializes the NotiData to JSON for the plugin to store. CheckNotifiData and GetNotifiData later
 * read the JSON back through FromString, which discards expired entries. When a notification
 * arrives while running, the plugin calls OnReceive, which raises OnNotifiReceice. The first
 * SetNotification overload reads instance.smallIcon, so Awake must have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotifiHelper : MonoBehaviour
{
    public delegate void OnNotifiDelegate(NotiData notiData);
    public event OnNotifiDelegate OnNotifiReceice;

    private static string TAG = "[" + nameof(NotifiHelper) + "] ";
    public static string javaClass = "com.melderia.helper.Notifer";
    private static AndroidJavaClass ajc;

    public static AndroidJavaClass Ajc
    {
        get
        {
            if (ajc == null && PluginHelper.Validate(javaClass))
            {
                ajc = new AndroidJavaClass(javaClass);
            }
            return ajc;
        }
    }
    [SerializeField] private string smallIcon = "ic_stat_album";

    public static NotifiHelper instance;
    private void Awake()
    {
        instance = this;
        // Registers the callback target by the literal name "NotifiHelper" and the method name
        // OnReceive. OnReceive is private and has no caller in this class, so it is reached only
        // by that name.
        SetListener();
    }

    private void SetListener()
    {
        if (Application.platform == RuntimePlatform.Android && Ajc != null)
        {
            Ajc.CallStatic("SetCallbackObject", "NotifiHelper");
            Ajc.CallStatic("SetCallbackMethodSuccess", new object[] { nameof(OnReceive) });
        }
    }

    public void SetTest()
    {
        // With zero days the target is today at 00:01, 00:02 and 00:03. Once those times have
        // passed, each reminder rolls to the same time tomorrow.
        SetOneDayReminder(0,0,1,0);
        SetTwoDayReminder(0,0,2,0);
        SetThreeDayReminder(0,0,3,0);
    }

    public static void SetDailyReminder()
    {
        SetOneDayReminder(1, 17, 30, 0);
        SetTwoDayReminder(2, 17, 30, 0);
        SetThreeDayReminder(3, 17, 30, 0);
    }

    public static void SetOneDayReminder(int days = 1, int hours = 17, int minutes = 30, int seconds = 0)
    {
        // Offsets are added to midnight today, so (1, 17, 30, 0) means tomorrow at 17:30.
        var time = DateTime.Today.AddDays(days).AddHours(hours).AddMinutes(minutes).AddSeconds(seconds);
        // A target that is not in the future moves one day ahead, so the delay below is always
        // positive.
        if (time <= DateTime.Now)
        {
            time = time.AddDays(1);
        }

        // The delay is measured from now; an int holds about 24.8 days of milliseconds, which
        // covers these offsets.
        var milliseconds = (int)(time - DateTime.Now).TotalMilliseconds;
        // The reward is LiveInfinite with value 15 and the default 24-hour expiry measured from
        // the target time.
        SetNotification(new NotiData(DataType.RemiderOne, time, RewardType.LiveInfinite, 15),
            milliseconds,
            "😎 HEY... did you miss something?",
            "Take this booster and explore...");
    }

    public static void SetTwoDayReminder(int days = 2, int hours = 17, int minutes = 30, int seconds = 0)
    {
        var time = DateTime.Today.AddDays(days).AddHours(hours).AddMinutes(minutes).AddSeconds(seconds);
        if (time <= DateTime.Now)
        {
            time = time.AddDays(1);
        }

        var milliseconds = (int)(time - DateTime.Now).TotalMilliseconds;
        SetNotification(new NotiData(DataType.RemiderTwo, time, RewardType.LiveInfinite, 15),
            milliseconds,
            "Someone send you a 🎁 with love!",
            "Check it right now!");
    }
    public static void SetThreeDayReminder(int days = 3, int hours = 17, int minutes = 30, int seconds = 0)
    {
        var time = DateTime.Today.AddDays(days).AddHours(hours).AddMinutes(minutes).AddSeconds(seconds);
        if (time <= DateTime.Now)
        {
            time = time.AddDays(1);
        }

        var milliseconds = (int)(time - DateTime.Now).TotalMilliseconds;
        SetNotification(new NotiData(DataType.RemiderThree, time, RewardType.LiveInfinite, 15),
            milliseconds,
            "🎁 You've got 15 minutes UNLIMITED live!",
            "Get it right now and let's play!");
    }

    public static void SetLivesIsFull(int livesMaxInSeconds = 30)
    {
        int delayMs = 0;
        // Schedules only when full lives are at least 300 seconds away; with the default of 30
        // seconds nothing is scheduled.
        if (livesMaxInSeconds >= TimeSpan.FromMinutes(5).TotalSeconds)
        {
            delayMs = (int)TimeSpan.FromSeconds(livesMaxInSeconds).TotalMilliseconds;
            SetNotification(new NotiData(DataType.LiveIsFull, DateTime.Now.AddMilliseconds(delayMs), RewardType.LiveInfinite, 0, 24),
            delayMs,
            "👆 keep TAPPING!",
            "FULL lives! Let't music!!!");
        }
    }

    public static void SetHappyTime(System.DateTime time, RewardType rewardType, 
        int rewardValue = 15, string title = "Now is the HAPPY TIMES!", string message = "Reflex yourself with music!")
    {
        // A time already in the past gives a negative delay, which is passed to the plugin
        // unchanged.
        int delayMs = (int)(time - DateTime.Now).TotalMilliseconds;
        SetNotification(new NotiData(DataType.HappyTime, DateTime.Now.AddMilliseconds(delayMs), rewardType, rewardValue, 24),
            delayMs, title, message);
        UILog.Log("SetHappyTime: " + time.ToString() + " " + rewardType.ToString());
    }

    public static void SetNotification(NotiData notiData, int delayMs, string title, string message)
    {
        // Uses the DataType as both the numeric notification id and the storage name. A new
        // notification with the same type therefore shares the id and name of any earlier one.
        SetNotification(notiData.id, delayMs, title, message, instance.smallIcon, "app_icon", "default", "default", notiData.id.ToString(), JsonUtility.ToJson(notiData));
    }

    public static void SetNotification(DataType id , int delayMs, string title, string message, string smallIconResource, string largeIconResource, string soundName, string channel, string notiName, string notiData = "{}")
    {
        // On Android a failed plugin lookup is reported as an error; on other platforms the call
        // does nothing.
        if (Application.platform == RuntimePlatform.Android && Ajc == null)
        {
            Debug.LogError("SetNotification: Ajc NULL");
            return;
        }

        if (Application.platform == RuntimePlatform.Android && Ajc != null)
        {
            Ajc.CallStatic("SetNotification", PluginHelper.Activity, (int)id, delayMs, title, message, smallIconResource, largeIconResource, soundName, PluginHelper.bundle, channel, notiName, notiData);
            Debug.Log("SetNotification " + id.ToString());
        }
    }

    public static void CheckNotifiData(Action<List<NotiData>> actionOnDone, bool autoDel = true, bool autoClear = true, bool autoCancel = true)
    {
        // Off Android the loop below finds nothing, and the callback still runs with an empty
        // list.
        if (Application.platform == RuntimePlatform.Android && Ajc == null)
        {
            Debug.LogError("CheckNotifiData: Ajc NULL");
            return;
        }

        var notis = new List<NotiData>();
        foreach (DataType type in Enum.GetValues(typeof(DataType)))
        {
            // autoClear is false here so the tray is cleared at most once, after the loop. With
            // autoDel, each stored entry is deleted as it is read.
            var notifiData = GetNotifiData(type, autoDel, false);
            if (notifiData != null)
            {
                // FromString already drops entries whose expiry is earlier than now. This strict
                // comparison also drops an entry expiring at this exact tick.
                if (notifiData.expires > DateTime.Now.Ticks)
                {
                    notis.Add(notifiData);
                }
            }
        }

        if (autoClear)
        {
            Clear();
        }

        if (autoCancel)
        {
            // Cancels every DataType, so any pending reminders are removed after the read and the
            // caller must schedule them again.
            CancelAll();
        }

        // The callback runs synchronously before this method returns.
        actionOnDone(notis);
    }

    public static void Cancel(DataType id)
    {
        if (Application.platform == RuntimePlatform.Android && Ajc != null)
        {
            Ajc.CallStatic("CancelNotification", PluginHelper.Activity, (int)id);
        }
    }

    public static void CancelAll()
    {
        foreach (DataType id in Enum.GetValues(typeof(DataType)))
        {
            Cancel(id);
        }
    }

    public static void Clear()
    {
        if (Application.platform == RuntimePlatform.Android && Ajc != null)
        {
            Ajc.CallStatic("ClearNotifications", PluginHelper.Activity);
        }
    }

    public static NotiData GetNotifiData(DataType id, bool autoDel = true, bool autoClear = false)
    {
        NotiData notiData = null;
        try
        {
            if (Application.platform == RuntimePlatform.Android && Ajc != null)
            {
                // The stored entry is deleted after reading even when it parses to null, for
                // example because it has expired.
                notiData = FromString(Ajc.CallStatic<string>("GetNotifiData", PluginHelper.Activity, id.ToString()));

                if (autoDel) DelNotifiData(id);
                if (autoClear) Clear();
            }
        }
        catch (Exception e)
        {
            Debug.LogError(TAG + "GetNotifiData: " + e.Message);
        }

        return notiData;
    }

    public static void DelNotifiData(DataType id)
    {
        if (Application.platform == RuntimePlatform.Android && Ajc != null)
        {
            Ajc.CallStatic("DelNotifiData", PluginHelper.Activity, id.ToString());
        }
    }

    private void OnReceive(string stringData)
    {
        var notiData = FromString(stringData);
        if (OnNotifiReceice != null && notiData != null)
        {
            OnNotifiReceice.Invoke(notiData);
        }

        Debug.Log(TAG + nameof(OnReceive) + ": " + stringData);
    }

    public static NotiData FromString(string stringData)
    {
        NotiData notiData = null;
        try
        {
            if (!string.IsNullOrEmpty(stringData))
            {
                Debug.Log(stringData);
                // An empty or null string yields null without parsing.
                notiData = JsonUtility.FromJson<NotiData>(stringData);
            }

            if (notiData != null)
            {
                // An expired entry is treated as missing and returned as null.
                if (notiData.expires < DateTime.Now.Ticks)
                {
                    Debug.Log(TAG + notiData.id.ToString() + " is expires");
                    notiData = null;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(TAG + "FromString: " + e.Message);
        }

        return notiData;
    }
}
