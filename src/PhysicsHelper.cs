using UnityEngine;

/// <summary>
/// Jump physics of the player: constant gravity, y = v0 * t + g * t * t / 2.
/// </summary>
public static class PhysicsHelper
{
    /// <summary>
    /// A jump that rises height above its start and comes back to the start height after
    /// jumpTime + timeToLanding seconds (v0 = 4h / T, g = -8h / T^2).
    /// </summary>
    public static JumpData CalculateJumpData(float height, float timeToLanding, float jumpTime)
    {
        float flightTime = Mathf.Max(jumpTime + timeToLanding, 0.01f);
        JumpData data;
        data.initialVelocity = 4f * height / flightTime;
        data.gravity = -8f * height / (flightTime * flightTime);
        return data;
    }
}
