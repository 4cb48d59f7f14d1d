using UnityEngine;

/// <summary>
/// The game's log. isDebugMode marks a developer build: it shows unpublished stages, forces a
/// remote-config fetch and keeps analytics quiet.
/// </summary>
public static class UILog
{
    public static bool isDebugMode;

    public static void Log(string message, bool isError = false)
    {
        if (isError)
        {
            LogError(message);
            return;
        }
        Debug.Log(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
