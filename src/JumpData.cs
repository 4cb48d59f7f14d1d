using System;

/// <summary>
/// Result of PhysicsHelper.CalculateJumpData: launch speed and gravity of one jump, read by
/// PlayerManager while the player is in the air.
/// </summary>
[Serializable]
public struct JumpData
{
    public float initialVelocity;
    public float gravity;
}
