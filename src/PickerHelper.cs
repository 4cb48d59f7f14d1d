/*
 * Opens a native Android file picker and turns its success or failure callbacks into the static
 * events OnPickCompleted and OnPickFailed.
 */
using UnityEngine;

public class PickerHelper : MonoBehaviour
{
    public delegate void OnPickerDelegate(string data);
    public static event OnPickerDelegate OnPickCompleted;
    public static event OnPickerDelegate OnPickFailed;

    private static string TAG = "["+ nameof(PickerHelper) + "] ";
    public static string javaClass = "com.melderia.helper.Picker";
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

    private static PickerHelper instance;
    private void Awake()
    {
        instance = this;
        SetListener();
    }

    private void SetListener()
    {
        if (Application.platform == RuntimePlatform.Android && Ajc != null)
        {
            // The plugin is given the component's type name and the two private method names
            // below, which have no caller in this class.
            Ajc.CallStatic("SetCallbackObject", nameof(PickerHelper));
            Ajc.CallStatic("SetCallbackMethodSuccess", new object[] { "OnPickerComplete" });
            Ajc.CallStatic("SetCallbackMethodFailure", new object[] { "OnPickerFailure" });
        }
    }

    public static void PickFile(string title, string fileType, bool copyToLocal = true, string fileNameCopyToLocal = "")
    {
        // Needs a live instance as well as the plugin, because the results come back through that
        // instance's methods.
        if (Application.platform == RuntimePlatform.Android && Ajc != null && instance)
        {
            Ajc.CallStatic("Show", PluginHelper.Activity, title, fileType, copyToLocal, fileNameCopyToLocal);
        }
    }

    void OnPickerComplete(string data)
    {
        // Subscribers get the raw string returned by the plugin; the failure path does the same
        // with OnPickFailed.
        OnPickCompleted?.Invoke(data);
        UILog.Log("[PluginHelper] " + data);
    }

    void OnPickerFailure(string data)
    {
        OnPickFailed?.Invoke(data);
        UILog.Log("[PluginHelper] " + data);
    }
}
