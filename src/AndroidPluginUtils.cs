/*
 * Calls a native Android helper class to open a text share, and silently does nothing on other
 * platforms or when the class fails validation.
 */
using UnityEngine;

public class AndroidPluginUtils : MonoBehaviour
{
    private static string TAG = "[UtilsHelper] ";
    public static string javaClass = "com.melderia.helper.Utils";
    private static AndroidJavaClass ajc;

    public static AndroidJavaClass Ajc
    {
        get
        {
            // The class is cached only after PluginHelper.Validate succeeds, so a failed check is
            // retried on each access.
            if (ajc == null && PluginHelper.Validate(javaClass))
            {
                ajc = new AndroidJavaClass(javaClass);
            }
            return ajc;
        }
    }

    public static void ShareText(string name, string title, string message)
    {
        if (Application.platform == RuntimePlatform.Android && Ajc != null)
        {
            Ajc.CallStatic("ShareText", PluginHelper.Activity, name, title, message);
        }
    }
}
