/*
 * Shows playback progress as text plus a slider holding the fraction of totalTime. init must run
 * before setCurrTime or getCurrTime, since both divide or scale by totalTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimePlayerController : MonoBehaviour
{
    [Header("Components")]
    [SerializeField] private Text txtCurrTime;
    [SerializeField] private Slider sliderTime;
    [SerializeField] private Text txtTotalTime;
    private float totalTime;

    [Header("Config")]
    [SerializeField] private string formatTime = "{0:0.##}";

    public void init(float _totalTime)
    {
        this.totalTime = _totalTime;
        this.txtTotalTime.text = string.Format(this.formatTime, this.totalTime);
        this.sliderTime.value = 0;
    }
    public void setCurrTime(float time)
    {
        // Times past the total are clamped, keeping the slider fraction at most 1.
        if (time > this.totalTime)
        {
            time = this.totalTime;
        }
        this.txtCurrTime.text = string.Format(this.formatTime, time);
        this.sliderTime.value = time / this.totalTime;
    }
    public float getCurrTime()
    {
        // Reads back from the slider, so a user-dragged slider maps to time, e.g. 0.25 of 40 gives
        // 10.
        return this.sliderTime.value * this.totalTime;
    }
}
