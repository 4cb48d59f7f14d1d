/*
 * Computes a piecewise, eased scale curve over a run of totalTime and its running sum. scalePoints
 * holds four scales, giving three segments that end at percentPoints percent of totalTime, counted
 * in whole steps. Inside a segment the scale moves between its two scale points with a cubic
 * ease-in. Init must run first to set totalTime; GetTotalScaleAtTime then adds one scale value per
 * whole step.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ScaleSpeed
{
    public string currScaleStr;
    public float[] percentPoints = new float[3]
    {
        30f,
        60f,
        100f
    };
    public float step = 1f;
    private float[] scalePoints = new float[4]
    {
        0.8f,
        0.95f,
        1.1f,
        1.25f
    };
    public float currScale;
    private float totalTime;
    private float elapsedTime;
    private int pointIndex;
    private int curPoint;
    private int totalPoint;
    private int lastPoint;

    public float scaleAtIndex(int i)
    {
        return scalePoints[i];
    }

    public void Init(float time, float elapsedAtReborn)
    {
        currScale = scalePoints[0];
        pointIndex = 0;
        elapsedTime = 0f;
        curPoint = Mathf.FloorToInt(elapsedAtReborn / step);
        totalTime = time;
        currScaleStr = "";
        lastPoint = 0;
        // Whole steps in the first segment: totalTime 10 and step 1 give floor(3) = 3.
        totalPoint = Mathf.FloorToInt(percentPoints[0] * 0.01f * totalTime / step);
    }

    public void Update(float delta)
    {
    }

    public float GetTotalScaleAtTime(float time)
    {
        float totalScale = 0f;
        float stepCount = Mathf.FloorToInt(time / step);
        float remainder = time / step - stepCount;
        int segmentIndex = 0;
        float segmentStart = 0f;
        float segmentElapsed = 0f;
        float segmentLength = 0f;
        float scale = 0f;
        for (int i = 0; i < stepCount; i++)
        {
            // Segment length in steps: with totalTime 10 and step 1, the segments span 3, 3 and 4
            // steps.
            segmentLength = Mathf.FloorToInt((percentPoints[segmentIndex] * 0.01f) * totalTime / step) - segmentStart;
            if (segmentElapsed >= segmentLength)
            {
                segmentIndex++;
                // The last segment is never left and segmentElapsed keeps growing, so its eased
                // fraction passes 1 once time exceeds totalTime.
                if (segmentIndex > scalePoints.Length - 2)
                {
                    segmentIndex = scalePoints.Length - 2;
                }
                else
                {
                    segmentElapsed = 0f;
                    segmentStart += segmentLength;
                }
            }
            // On the step where a segment begins, segmentElapsed is 0, so the fraction is 0
            // whatever segmentLength holds.
            float easedStep = Easing.GetEasedStep(segmentElapsed * 1f / segmentLength, EasingMode.IN, EasingType.Cubic);
            scale = Mathf.Lerp(scalePoints[segmentIndex], scalePoints[segmentIndex + 1], easedStep);
            totalScale += scale;
            segmentElapsed += 1f;
        }
        // With step 1 and time 2.5, two whole steps are summed, then 0.5 times the second step's
        // scale; with step 2 and time 5, the same with 0.5 of a step.
        totalScale += remainder * scale;
        return totalScale;
    }
}
