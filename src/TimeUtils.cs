/*
 * Logs wall-clock timings as Unity warnings: a start call stamps startTime, and each later call
 * reports seconds since that start and since the previous call. All state is static, so every
 * caller shares one timer.
 */
using System;
using UnityEngine;

public static class TimeUtils
{
    public enum StateEvent { Start, End }
        
    public static DateTime startTime = new DateTime();
    public static DateTime endTime = DateTime.Now;
    private static TimeSpan timeSpan;
    private static string logMes = "";
    private static string lastEventName = "";

    public static void LogTime(bool start, string eventName = "")
    {
        // The first call always starts the timer, because no start time exists yet.
        if(startTime == default(DateTime))
        {
            start = true;
        }
        if (start)
        {
            lastEventName = eventName;
            startTime = DateTime.Now;
            endTime = DateTime.Now;
            logMes = "[TIMER - " + lastEventName.ToUpper() + "] - " + startTime.ToString("HH:mm:ss dd/MM/yyyy");
        }
        else
        {
            // Lap time since the previous call: with a start at 0s, calls at 2s and 5s log totals
            // 2.000 and 5.000 and laps 2.000 and 3.000.
            timeSpan = DateTime.Now - endTime;
            endTime = DateTime.Now;
            if (!string.IsNullOrEmpty(eventName))
            {
                lastEventName = eventName;
            }
            logMes = "[TIMER - " + lastEventName.ToUpper() + "] - " + (endTime - startTime).TotalSeconds.ToString("0.000") + " - " + timeSpan.TotalSeconds.ToString("0.000") + "s  - " + endTime.ToString("HH:mm:ss dd/MM/yyyy");
        }

        Debug.LogWarning(logMes);
    }

    public static TimeSpan TimeSpan
    {
        get
        {
            return endTime - startTime;
        }
    }

    public static void LogTime(StateEvent stateEvent, string eventName = "")
    {
        LogTime(StateEvent.Start == stateEvent, eventName);
    }
}
