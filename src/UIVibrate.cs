using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(UIToggle))]
public class UIVibrate : MonoBehaviour
{
    public static string TAG
    {
        get
        {
            // Empty until an instance has woken.
            if (instance != null) return "[" + instance.GetType().Name + "] ";
            return "";
        }
    }

    /// <summary>
    /// Static so that Vibrate can be called without a reference. It is set in Start; until a
    /// UIVibrate has started, Vibrate does nothing.
    /// </summary>
    private static UIToggle vibrateToggle;
    private static UIVibrate instance { get; set; }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        vibrateToggle = GetComponent<UIToggle>();
        vibrateToggle.OnChangedAction(ToggleVibrate);
    }

    private void ToggleVibrate(bool isOn)
    {
        // Turning the setting on vibrates once as feedback.
        if (isOn)
        {
            Handheld.Vibrate();
        }
    }

    public static void Vibrate()
    {
        if (vibrateToggle && vibrateToggle.isOn)
        {
            Handheld.Vibrate();
        }
    }
}
