using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Keeps the UIAnimations that are popups or screens (by their navigation), keyed by instance id,
/// and the popup shown last (CurPopup). Also the screen ratio and the screenshot used by the
/// result screen's share button.
/// </summary>
public static class UIManager
{
    /// <summary>Version code of this build, stored in the save as versionInstall / versionCurrent.</summary>
    public static int BuildVersion
    {
        get { return 1; }
    }

    private static readonly Dictionary<int, UIAnimation> popups = new Dictionary<int, UIAnimation>();
    private static readonly Dictionary<int, UIAnimation> screens = new Dictionary<int, UIAnimation>();
    // Popups in the order they were shown; the last one still shown is CurPopup.
    private static readonly List<UIAnimation> popupOrder = new List<UIAnimation>();
    private static float ratio;
    private static Texture2D screenShot;

    public static Dictionary<int, UIAnimation> listPopup
    {
        get { return Alive(popups); }
    }

    public static Dictionary<int, UIAnimation> listScreen
    {
        get { return Alive(screens); }
    }

    /// <summary>The popup shown last that is not hidden yet, or null.</summary>
    public static UIAnimation CurPopup
    {
        get
        {
            popupOrder.RemoveAll(x => !x);
            return popupOrder.LastOrDefault();
        }
    }

    /// <summary>Screen height over width (2 on a 1080x2160 phone), as of the last UpdateUIScreenRect.</summary>
    public static float screenRatio
    {
        get
        {
            if (ratio <= 0) UpdateUIScreenRect();
            return ratio;
        }
    }

    // Destroyed objects (a scene change) leave the lists here, as no OnDestroy tells of them.
    private static Dictionary<int, UIAnimation> Alive(Dictionary<int, UIAnimation> list)
    {
        foreach (int key in list.Where(x => !x.Value).Select(x => x.Key).ToList())
        {
            list.Remove(key);
        }
        return list;
    }

    internal static void Register(UIAnimation anim)
    {
        if (anim.navigation == UIAnimation.NavigationType.Popup)
        {
            popups[anim.GetInstanceID()] = anim;
        }
        else if (anim.navigation == UIAnimation.NavigationType.Screen)
        {
            screens[anim.GetInstanceID()] = anim;
        }
    }

    internal static void Unregister(UIAnimation anim)
    {
        popups.Remove(anim.GetInstanceID());
        screens.Remove(anim.GetInstanceID());
        popupOrder.Remove(anim);
    }

    /// <summary>Called by UIAnimation.Show: a popup becomes CurPopup.</summary>
    internal static void Showing(UIAnimation anim)
    {
        if (anim.navigation != UIAnimation.NavigationType.Popup) return;
        Register(anim);
        popupOrder.Remove(anim);
        popupOrder.Add(anim);
    }

    /// <summary>Called when a UIAnimation has hidden: the popup shown before it is CurPopup again.</summary>
    internal static void Hidden(UIAnimation anim)
    {
        popupOrder.Remove(anim);
    }

    public static void UpdateUIScreenRect()
    {
        ratio = Screen.width > 0 ? (float)Screen.height / Screen.width : 1f;
    }

    /// <summary>
    /// Ends every running popup or screen animation at once, closes every popup without a
    /// tween, then calls onDone.
    /// </summary>
    public static void ResetAllUIAnimaion(Action onDone)
    {
        foreach (UIAnimation anim in listScreen.Values.Concat(listPopup.Values).ToList())
        {
            if (anim.Status == UIAnimStatus.IsAnimation)
            {
                DOTween.Complete(anim);
            }
        }
        foreach (UIAnimation anim in listPopup.Values.ToList())
        {
            if (anim.Status != UIAnimStatus.IsHide)
            {
                anim.gameObject.SetActive(false);
            }
        }
        popupOrder.Clear();
        if (onDone != null) onDone();
    }

    private static string ScreenShotPath
    {
        get { return Path.Combine(Application.persistentDataPath, "screenshot.png"); }
    }

    /// <summary>
    /// Captures the screen and writes it to persistentDataPath/screenshot.png for sharing;
    /// saveToGallery also keeps a dated copy.
    /// </summary>
    public static void TakeScreenShot(bool saveToGallery = false)
    {
        screenShot = new Texture2D(Screen.width, Screen.height);
        screenShot.name = "screenshot";
        byte[] png = screenShot.EncodeToPNG();
        try
        {
            File.WriteAllBytes(ScreenShotPath, png);
            if (saveToGallery)
            {
                string path = Path.Combine(Application.persistentDataPath, "screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png");
                File.WriteAllBytes(path, png);
                Debug.Log("[UIManager] Screenshot saved: " + path);
            }
        }
        catch (Exception ex)
        {
            UILog.LogError("[UIManager] TakeScreenShot: " + ex.Message);
        }
    }

    /// <summary>Gives the last screenshot as a sprite, or null when none was taken.</summary>
    public static void GetScreenShot(Action<Sprite> onDone)
    {
        if (onDone == null) return;
        if (screenShot == null)
        {
            onDone(null);
            return;
        }
        onDone(Sprite.Create(screenShot, new Rect(0, 0, screenShot.width, screenShot.height), new Vector2(0.5f, 0.5f)));
    }

    /// <summary>Shares the last screenshot (taken now if there is none) through the Android share plugin.</summary>
    public static void ShareScreenshotInGame(string title, string message)
    {
        if (screenShot == null || !File.Exists(ScreenShotPath))
        {
            TakeScreenShot();
        }
        Debug.Log("[UIManager] Share: " + title + " " + message + " " + ScreenShotPath);
        AndroidPluginUtils.ShareText(ScreenShotPath, title, message);
    }
}
