/*
 * Samples the spectrum of one AudioSource in Update or LateUpdate, as chosen in the inspector, and
 * turns its peak into a rhythm trigger. Each sample takes the highest of a strided set of spectrum
 * bins and scales it by sensibility. It fires OnRhythm and OnRhythmHandle when that value exceeds
 * three quarters of a slowly decaying running maximum. After a trigger, sampling waits maxInterval
 * seconds. OnAudioTimeChanged reports the playback time on each sampled frame once the clip is
 * past its first second.
 */
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using UnityEngine;

public class RhythmHelper : MonoBehaviour
{
    private enum AnalysisIn
    {
        None,
        Update,
        LateUpdate
    }

    [Serializable]
    public class RhythmEvent : UnityEvent { }

    [SerializeField]
    private AnalysisIn analysis = AnalysisIn.LateUpdate;

    [Space(10)]
    [Tooltip("FFTWindow to use, it is a type of filter. Rectangular = Very Low filter, BlackmanHarris = Very High filter. Recommended = Blackman")]
    [SerializeField]
    private FFTWindow method = FFTWindow.Blackman;

    /// <summary>
    /// Length of the spectrum buffer; Unity's GetSpectrumData needs a power of two between 64 and
    /// 8192.
    /// </summary>
    [SerializeField]
    private int channelValue = 2048;
    /// <summary>
    /// Half of this is the number of bins read per sample, so 128 gives 64 bins.
    /// </summary>
    [SerializeField]
    private int spectrumQuantity = 128;

    [Tooltip("Rhythm Particles Interval Time (Recommended: 0.05 Seconds).")]
    [Range(0.01f, 1f)]
    [SerializeField]
    private float maxInterval = 0.05f;

    [Tooltip("Rhythm Sensibility, highter values is equal to more particles. Recommended: 5")]
    [Range(0f, 20f)]
    [SerializeField]
    private float sensibility = 5f;

    /// <summary>
    /// Stride between the bins read, which are at index i times this value; with 64 bins and a
    /// stride of 5 the highest index is 315, so (halfValue - 1) times this value must stay below
    /// channelValue.
    /// </summary>
    [Range(1, 20)]
    [SerializeField]
    private int musicDataScale = 5;

    [Tooltip("Rhythm Minimum Sensibility. This don't need to change, use Rhythm Sensibility instead. Recommended: 1.5")]
    [Range(0.1f, 2f)]
    [SerializeField]
    private float minValue = 1.5f;

    [SerializeField]
    private AudioSource audioSource;

    [Space(10)]
    [SerializeField]
    private float lastValue;
    [SerializeField]
    private float maxValue;

    /// <summary>
    /// Seconds left before the next sample; analysis runs only once this reaches zero or below.
    /// </summary>
    private float remainingTime;
    private bool rhythmSurpassed;
    private int halfValue;
    private int spectrumLeft;
    private float[] spectrumLeftData;
    private int spectrumRight;
    private float[] spectrumRightData;

    [SerializeField]
    private RhythmEvent m_RhythmEvent = new RhythmEvent();
    private List<float> spectrumList = new List<float>();

    #region STATIC VARIABLES

    private static RhythmHelper instance;

    #endregion

    #region RHYTHM EVENT VARIABLES

    private RhythmEvent OnRhythm
    {
        get { return m_RhythmEvent; }
        set { m_RhythmEvent = value; }
    }

    #endregion

    #region STATIC EVENTS

    public static event Action<float> OnRhythmHandle;

    public static event Action<float> OnAudioTimeChanged;

    #endregion

    /// <summary>
    /// Buffer sizes come from inspector values here, so later changes to channelValue or
    /// spectrumQuantity take effect only after another Awake.
    /// </summary>
    void Awake()
    {
        instance = this;

        halfValue = spectrumQuantity / 2;
        spectrumLeftData = new float[channelValue];
        spectrumRightData = new float[channelValue];
    }

    void Update()
    {
        if (analysis == AnalysisIn.Update)
            UpdateAnalysis();
    }

    void LateUpdate()
    {
        if (analysis == AnalysisIn.LateUpdate)
            UpdateAnalysis();
    }

    void UpdateAnalysis()
    {
        if (remainingTime <= 0)
        {
            // A missing, clipless or silent source yields minValue, which lets the decaying
            // maximum settle at its floor.
            if (audioSource != null && audioSource.clip != null && audioSource.volume > 0)
            {
                audioSource.GetSpectrumData(spectrumLeftData, 0, method);

                spectrumList.Clear();

                for (int i = 0; i < halfValue; i++)
                {
                    spectrumLeft = i * musicDataScale;

                    spectrumList.Add(spectrumLeftData[spectrumLeft]);
                }

                // With sensibility 5, a peak bin of 0.4 gives lastValue 2.
                lastValue = Mathf.Max(spectrumList.ToArray()) * sensibility;
            }
            else
            {
                lastValue = minValue;
            }

            if (maxValue < lastValue)
                maxValue = lastValue;

            // Trigger threshold: with maxValue 4, any lastValue above 3 triggers.
            if (lastValue > maxValue * 0.75f)
                rhythmSurpassed = true;

            // The first second of playback is ignored for both events.
            if (rhythmSurpassed && audioSource && audioSource.time >= 1f)
            {
                if (OnRhythm != null)
                    OnRhythm.Invoke();

                OnRhythmHandle?.Invoke(lastValue);
            }

            if (OnAudioTimeChanged != null && audioSource && audioSource.time >= 1f)
            {
                OnAudioTimeChanged(audioSource.time);
            }
        }

        // A trigger resets the wait to maxInterval and leaves maxValue unchanged. Otherwise
        // maxValue drops by maxInterval times 0.05 each frame, which is 0.0025 with the default,
        // down to minValue, and the wait counts down by the frame time.
        if (rhythmSurpassed)
        {
            rhythmSurpassed = false;
            remainingTime = maxInterval;
        }
        else
        {
            maxValue -= maxInterval * 0.05f;

            if (maxValue < minValue)
                maxValue = minValue;

            remainingTime -= Time.deltaTime;
        }
    }
}
