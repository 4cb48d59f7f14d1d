/*
 * Supplies the shared Android context for the other plugin helpers: the cached current activity,
 * the package identifier, and a check that a native helper class can be loaded.
 */
using UnityEngine;

public class PluginHelper : MonoBehaviour
{
    private static string TAG = "[PluginHelper] ";
    private static AndroidJavaObject activity;

    public static string bundle {
        get => Application.identifier;
    }

    public static AndroidJavaObject Activity
    {
        get
        {
            if (activity == null)
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                // Read once from UnityPlayer.currentActivity and then cached for every later call.
                activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return activity;
        }
    }

    /// <summary>
    /// Returns true only on Android, and only when the class loads and its static Validate call
    /// returns a non-empty string. Load or call errors are logged and give false.
    /// </summary>
    public static bool Validate(string className)
    {
        if (Application.platform == RuntimePlatform.Android && Activity != null)
        {
            try
            {
                AndroidJavaClass ajInfo = new AndroidJavaClass(className);
                var validate = ajInfo.CallStatic<string>("Validate");
                if (!string.IsNullOrEmpty(validate))
                {
                    return true;
                } else
                {
                    UILog.Log("[PluginHelper] " + validate);
                }
            }
            catch (System.Exception ex)
            {
                UILog.LogError("[PluginHelper] Validate " + ex.Message);
            }
        }

        return false;
    }
}
