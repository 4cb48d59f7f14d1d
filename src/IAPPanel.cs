/*
 * Shows or hides a purchase panel for its IAPType and, while enabled, pulses a list of transforms
 * on the music's beat, one transform per beat in turn. The beat subscription is tied to OnEnable
 * and OnDisable, so hidden panels get no beat events.
 */
using System.Collections.Generic;
using UnityEngine;

public class IAPPanel : MonoBehaviour
{
    public IAPType type;

    public bool IsShow
    {
        get { return gameObject.activeSelf; }
        set
        {
            // Calls SetActive only on a real change, which also triggers the subscribe or
            // unsubscribe above.
            if (value != gameObject.activeSelf)
            {
                gameObject.SetActive(value);
            }
        }
    }

    [Range(0.85f, 1.15f)]
    [SerializeField]
    private float scaleOnBeatSize = 1.1f;
    private int indexScaleOnBeat = 0;
    [SerializeField]
    private List<Transform> scaleOnBeatTrans;

    private void OnEnable()
    {
        RhythmHelper.OnRhythmHandle += OnRhythmHandle;
    }

    private void OnDisable()
    {
        RhythmHelper.OnRhythmHandle -= OnRhythmHandle;
    }

    private void OnRhythmHandle(float obj)
    {
        // Only beat values above 1 trigger a pulse; the index wraps to 0 after the last transform.
        if (scaleOnBeatTrans != null && scaleOnBeatTrans.Count > 0 && obj > 1)
        {
            UIAnimation.DoScale(scaleOnBeatTrans[indexScaleOnBeat], scaleOnBeatSize, 0.25f, 0.01f, true);
            indexScaleOnBeat++;
            if (indexScaleOnBeat >= scaleOnBeatTrans.Count)
            {
                indexScaleOnBeat = 0;
            }
        }
    }
}
