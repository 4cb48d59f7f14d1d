using DG.Tweening;
using UnityEngine;

/// <summary>
/// Particles that fly to a fixed spot (the lives counter) for a reward: Emit sends them, and
/// onDone runs when they have arrived, time seconds later.
/// </summary>
public class ParticleLockAt : MonoBehaviour
{
    [SerializeField] private ParticleSystem particle;
    [SerializeField] private int maxCount = 30;

    public void Emit(int count, float time, TweenCallback onDone = null)
    {
        if (particle) particle.Emit(Mathf.Clamp(count, 1, maxCount));
        DOVirtual.DelayedCall(time, () =>
        {
            if (onDone != null) onDone();
        });
    }
}
