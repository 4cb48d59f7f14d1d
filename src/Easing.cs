/*
 * Maps a time fraction onto an eased fraction. EaseIn gives the accelerating curve, GetEasedStep
 * mirrors it for OUT and joins two half-size copies for INOUT.
 */
using UnityEngine;

/// <summary>
/// Easing curves of the level tables: t in [0, 1] maps to the eased step in [0, 1].
/// </summary>
public static class Easing
{
    public static float GetEasedStep(float t, EasingMode mode, EasingType type)
    {
        t = Mathf.Clamp01(t);
        switch (mode)
        {
            case EasingMode.IN:
                return EaseIn(t, type);
            case EasingMode.OUT:
                // OUT mirrors the IN curve, so Cubic at t = 0.5 gives 1 - 0.125 = 0.875.
                return 1f - EaseIn(1f - t, type);
            default:
                // For INOUT with Cubic at t = 0.25, EaseIn(0.5) = 0.125 is halved to 0.0625. Both
                // halves meet at 0.5 when t = 0.5.
                return t < 0.5f ? EaseIn(t * 2f, type) / 2f : 1f - EaseIn((1f - t) * 2f, type) / 2f;
        }
    }

    private static float EaseIn(float t, EasingType type)
    {
        switch (type)
        {
            case EasingType.Sine:
                return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EasingType.Cubic:
                return t * t * t;
            default:
                // Linear, and any type not listed above, returns t unchanged.
                return t;
        }
    }
}
