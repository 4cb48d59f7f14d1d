using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loading bar shown while a stage is prepared. currentProcess runs from 0 to 1; callers advance
/// it a step a frame (Process(-1, ...)) or set download progress, and wait on it in loops.
/// </summary>
public class UILoadGame : MonoBehaviour
{
    [SerializeField] private Image processImage;
    [SerializeField] private Text processText;
    [SerializeField] private Text messageText;
    [SerializeField] private Transform scaleOnBeatTransform;
    /// <summary>Bar filled per second by Process(-1, ...).</summary>
    [SerializeField] private float speed = 1.5f;
    [SerializeField] private float rollBackTime = 0.5f;

    public float currentProcess { get; private set; }

    /// <summary>Shows the bar empty; Init(false) empties and hides it.</summary>
    public void Init(bool show = true)
    {
        SetProcess(0f, "");
        UIAnimation anim = GetComponent<UIAnimation>();
        if (anim)
        {
            if (show) anim.Show(); else anim.Hide();
        }
        else
        {
            gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// percent below 0 advances the bar by one frame's step, at most to maxFill; percent 0..1 is
    /// a download's progress, shown up to maxFill. The bar never goes back here.
    /// </summary>
    public void Process(float percent, float maxFill, string message)
    {
        float target = percent < 0 ? currentProcess + speed * Time.deltaTime : percent;
        target = Mathf.Min(target, maxFill);
        SetProcess(Mathf.Max(currentProcess, target), message);
    }

    /// <summary>Runs the bar back to empty with the message, hides it when asked, then calls onDone.</summary>
    public IEnumerator DoRollBack(bool hide, string message, Action onDone)
    {
        float from = currentProcess;
        float elapsed = 0f;
        while (elapsed < rollBackTime && currentProcess > 0)
        {
            elapsed += Time.deltaTime;
            SetProcess(Mathf.Lerp(from, 0f, elapsed / rollBackTime), message);
            yield return null;
        }
        SetProcess(0f, message);
        if (hide) Init(false);
        if (onDone != null) onDone();
    }

    public void ScaleOnBeat(float scale)
    {
        if (!gameObject.activeInHierarchy) return;
        UIAnimation.DoScale(scaleOnBeatTransform ? scaleOnBeatTransform : transform, scale, 0.25f, 0f, true);
    }

    private void SetProcess(float value, string message)
    {
        currentProcess = Mathf.Clamp01(value);
        if (processImage) processImage.fillAmount = currentProcess;
        if (processText) processText.text = Mathf.FloorToInt(currentProcess * 100) + "%";
        if (messageText) messageText.text = message;
    }
}
