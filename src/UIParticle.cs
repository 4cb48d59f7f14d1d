/*
 * Emits particles on each beat, or when Emit is called, and skips emitting when graphics quality
 * is at or below a threshold.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class UIParticle : UIOnBeat
{
    /// <summary>
    /// This reference is set separately from the required ParticleSystem component, so it must be
    /// assigned in the inspector.
    /// </summary>
    [SerializeField] private ParticleSystem particle;
    [SerializeField] private int emitCount = 1;
    [SerializeField] private bool emitScaleCount = true;

    /// <summary>
    /// For manual bursts: it applies only the quality filter, not the game-status filter.
    /// </summary>
    public void Emit(int count) {
        if (GraphicManager.quality > (int) onlyEmitHigherThan) {
            if (emitScaleCount) {
                // Scales the count by quality; e.g. count 2 at quality 3 emits 6 particles.
                particle.Emit(count * GraphicManager.quality);
            } else {
                particle.Emit(count);
            }
        }
    }

    public override void OnRhythmHandle(float strength) {
        // As with the other beat effects, onlyBeatIn set to ERROR means any game status is
        // accepted.
        if (GameManager.GameStatus != onlyBeatIn && onlyBeatIn != GameStatus.ERROR) {
            return;
        }
        
        if (GraphicManager.quality <= (int) onlyEmitHigherThan) {
            return;
        }

        if (GraphicManager.quality > (int) onlyEmitHigherThan) {
            if (emitScaleCount) {
                // Uses the serialized emitCount, with the same quality scaling as Emit.
                particle.Emit(emitCount * GraphicManager.quality);
            } else {
                particle.Emit(emitCount);
            }
        }
    }
}
