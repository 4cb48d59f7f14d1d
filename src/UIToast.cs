using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One message bar for the whole game, driven by static calls on the last instance awake. A
/// loading toast stays until hidden (or its time runs out); the others hide after showTime.
/// Every toast also goes to the log, so it is seen without an instance.
/// </summary>
public class UIToast : MonoBehaviour
{
    /// <summary>
    /// UIToast.ToastType.Loading names the same value as the top-level ToastType.Loading.
    /// </summary>
    public static class ToastType
    {
        public const global::ToastType Loading = global::ToastType.Loading;
    }

    [SerializeField] private UIAnimation anim;
    [SerializeField] private Text message;
    [SerializeField] private GameObject loadingIcon;
    [SerializeField] private float showTime = 2.5f;

    /// <summary>Kind of the toast shown last; it keeps its value after the toast hides.</summary>
    public static global::ToastType toastType;

    private static UIToast instance;
    private const string TimerId = "UIToast";

    public static UIAnimStatus Status
    {
        get { return instance && instance.anim ? instance.anim.Status : UIAnimStatus.IsHide; }
    }

    private void Awake()
    {
        if (!anim) anim = GetComponent<UIAnimation>();
        instance = this;
        // Nothing is shown until the first Show call.
        if (anim) anim.gameObject.SetActive(false);
    }

    /// <summary>A loading toast; with a time above 0 it hides itself after that many seconds.</summary>
    public static void ShowLoading(string mes, float time = 0f)
    {
        Show(global::ToastType.Loading, mes, time);
    }

    public static void ShowError(string mes)
    {
        Show(global::ToastType.Error, mes, -1f);
    }

    public static void ShowNotice(string mes)
    {
        Show(global::ToastType.Notice, mes, -1f);
    }

    public static void ShowUnlock(string mes)
    {
        Show(global::ToastType.Unlock, mes, -1f);
    }

    /// <summary>Hides the toast; with onlyLoading, only when it is a loading toast.</summary>
    public static void Hide(bool onlyLoading = false)
    {
        if (onlyLoading && toastType != global::ToastType.Loading) return;
        DOTween.Kill(TimerId);
        if (instance && instance.anim) instance.anim.Hide();
    }

    /// <summary>time -1 means the instance's showTime, 0 means until hidden.</summary>
    private static void Show(global::ToastType type, string mes, float time)
    {
        toastType = type;
        Debug.Log("[UIToast] " + type + ": " + mes);
        DOTween.Kill(TimerId);
        if (!instance || !instance.anim) return;

        if (instance.message) instance.message.text = mes;
        if (instance.loadingIcon) instance.loadingIcon.SetActive(type == global::ToastType.Loading);
        instance.anim.Show();

        if (time < 0) time = instance.showTime;
        if (time > 0)
        {
            DOVirtual.DelayedCall(time, () => Hide()).SetId(TimerId);
        }
    }
}
