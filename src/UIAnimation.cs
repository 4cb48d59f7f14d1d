using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows and hides a UI object with a fade on its CanvasGroup. Hidden means
/// the GameObject is inactive; while a tween runs the status is IsAnimation. Popups and screens
/// (by navigation) are listed in UIManager, and a shown popup becomes UIManager.CurPopup.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UIAnimation : MonoBehaviour
{
    public enum NavigationType
    {
        None, Screen, Popup
    }

    /// <summary>
    /// Either fade may be used for showing or hiding, the direction comes from Show or Hide.
    /// </summary>
    public enum Type
    {
        FadeIn, FadeOut
    }

    public NavigationType navigation = NavigationType.None;
    public Type animationIn = Type.FadeIn;
    public Type animationOut = Type.FadeOut;
    public float timeIn = 0.25f;
    public float timeOut = 0.2f;
    public float timeDelayIn;
    public float timeDelayOut;
    /// <summary>When false, a parent UIAnimation replays this object's show tween with its own.</summary>
    public bool dontPlayWithParent;

    public UnityEvent OnStart = new UnityEvent();
    public UnityEvent OnShowCompleted = new UnityEvent();
    public UnityEvent OnHideCompleted = new UnityEvent();
    public event Action<UIAnimStatus> OnStatusChanged;

    private bool isAnimating;
    private bool initialized;
    private CanvasGroup canvasGroup;

    /// <summary>
    /// IsAnimation while a show or hide tween runs; otherwise follows the GameObject's own active
    /// flag, so an object activated or deactivated from outside reads right.
    /// </summary>
    public UIAnimStatus Status
    {
        get
        {
            if (isAnimating) return UIAnimStatus.IsAnimation;
            return gameObject.activeSelf ? UIAnimStatus.IsShow : UIAnimStatus.IsHide;
        }
    }

    public UIAnimStatus status
    {
        get { return Status; }
    }

    private void OnEnable()
    {
        Init();
    }

    private void OnDestroy()
    {
        UIManager.Unregister(this);
    }

    /// <summary>
    /// Runs once, on the first enable or the first call, since an object that starts inactive
    /// gets no messages before it is shown.
    /// </summary>
    private void Init()
    {
        if (initialized) return;
        initialized = true;
        canvasGroup = GetComponent<CanvasGroup>();
        UIManager.Register(this);
    }

    private void SetStatus(bool animating)
    {
        UIAnimStatus before = Status;
        isAnimating = animating;
        if (Status != before && OnStatusChanged != null)
        {
            OnStatusChanged(Status);
        }
    }

    /// <summary>
    /// Activates the object and plays animationIn after timeDelayIn. onStart runs when the tween
    /// starts and onDone when it ends. An object already shown plays again only with force;
    /// otherwise both callbacks run at once.
    /// </summary>
    public void Show(TweenCallback onStart = null, TweenCallback onDone = null, bool force = false)
    {
        Init();
        if (Status == UIAnimStatus.IsShow && !force)
        {
            if (onStart != null) onStart();
            if (onDone != null) onDone();
            return;
        }

        DOTween.Kill(this);
        gameObject.SetActive(true);
        UIManager.Showing(this);
        SetStatus(true);
        if (onStart != null) onStart();
        OnStart.Invoke();

        foreach (UIAnimation child in GetComponentsInChildren<UIAnimation>(true))
        {
            if (child != this && !child.dontPlayWithParent && child.gameObject.activeSelf && child.Status == UIAnimStatus.IsShow)
            {
                child.Init();
                child.Play(true, child.timeIn, child.timeDelayIn, null);
            }
        }

        Play(true, timeIn, timeDelayIn, () =>
        {
            SetStatus(false);
            OnShowCompleted.Invoke();
            if (onDone != null) onDone();
        });
    }

    /// <summary>
    /// Plays animationOut after timeDelayOut, then deactivates the object. On an object already
    /// hidden onDone runs at once.
    /// </summary>
    public void Hide(TweenCallback onDone = null)
    {
        Init();
        if (Status == UIAnimStatus.IsHide)
        {
            if (onDone != null) onDone();
            return;
        }

        DOTween.Kill(this);
        SetStatus(true);
        Play(false, timeOut, timeDelayOut, () =>
        {
            gameObject.SetActive(false);
            Apply(1f);
            SetStatus(false);
            UIManager.Hidden(this);
            OnHideCompleted.Invoke();
            if (onDone != null) onDone();
        });
    }

    /// <summary>
    /// Tweens the look from hidden (0) to shown (1) when showing, or back when hiding. No time
    /// with no delay ends at once.
    /// </summary>
    private void Play(bool show, float time, float delay, TweenCallback onComplete)
    {
        if (time <= 0)
        {
            Apply(1f);
            if (delay <= 0)
            {
                if (onComplete != null) onComplete();
            }
            else
            {
                DOVirtual.DelayedCall(delay, () => { if (onComplete != null) onComplete(); }).SetId(this);
            }
            return;
        }

        Apply(show ? 0f : 1f);
        Tween tween = DOVirtual.Float(show ? 0f : 1f, show ? 1f : 0f, time, v => Apply(v))
            .SetDelay(delay).SetEase(Ease.OutQuad).SetId(this);
        if (onComplete != null) tween.OnComplete(onComplete);
    }

    /// <summary>Sets the look: 1 is fully shown, 0 fully hidden.</summary>
    private void Apply(float visible)
    {
        if (canvasGroup) canvasGroup.alpha = visible;
    }

    #region Helpers

    /// <summary>Shakes the position for time seconds, after delay; a running shake is completed first.</summary>
    public static void DoShakeScreen(Transform target, float time, float strength, float delay)
    {
        if (!target) return;
        target.DOKill(true);
        target.DOShakePosition(time, strength, 10).SetDelay(delay);
    }

    /// <summary>
    /// Scales to scale (uniform) in time seconds after delay. With pingPong it goes there and back
    /// to the current scale within the same time, as a beat pulse; a running pulse is completed
    /// first.
    /// </summary>
    public static void DoScale(Transform target, float scale, float time, float delay = 0f, bool pingPong = false)
    {
        if (!target) return;
        target.DOKill(true);
        if (pingPong)
        {
            target.DOScale(scale, time * 0.5f).SetDelay(delay).SetLoops(2, LoopType.Yoyo);
        }
        else
        {
            target.DOScale(scale, time).SetDelay(delay);
        }
    }

    /// <summary>Rotates to the local z angle (degrees, past 360 spins on).</summary>
    public static void DoRotateZ(Transform target, float rotateZ, float time, float delay)
    {
        if (!target) return;
        target.DOKill(true);
        target.DOLocalRotate(new Vector3(0, 0, rotateZ), time, RotateMode.FastBeyond360).SetDelay(delay);
    }

    /// <summary>Sets the local z to from, then moves it to to; with no time and no delay it is set at once.</summary>
    public static void DoMoveZ(Transform target, float from, float to, float time, float delay)
    {
        if (!target) return;
        target.DOKill();
        target.SetLocalZ(from);
        if (time <= 0 && delay <= 0)
        {
            target.SetLocalZ(to);
            return;
        }
        target.DOLocalMoveZ(to, time).SetDelay(delay);
    }

    /// <summary>Sets the image's alpha to from, then fades it to to; with no time and no delay it is set at once.</summary>
    public static void DoAlpha(Image image, float from, float to, float time, float delay)
    {
        if (!image) return;
        image.DOKill();
        image.SetAlpha(from);
        if (time <= 0 && delay <= 0)
        {
            image.SetAlpha(to);
            return;
        }
        image.DOFade(to, time).SetDelay(delay);
    }

    /// <summary>Counts the text from one whole number to another in half a second, written with format ({0}).</summary>
    public static void DoNumber(Text text, int from, int to, string format, TweenCallback onDone = null)
    {
        if (!text) return;
        DOVirtual.Float(from, to, 0.5f, v => text.text = string.Format(format, Mathf.RoundToInt(v)))
            .OnComplete(() =>
            {
                text.text = string.Format(format, to);
                if (onDone != null) onDone();
            });
    }

    #endregion
}
