/*
 * Base class for beat-driven effects. It subscribes to RhythmHelper.OnRhythmHandle only while
 * enabled. Subclasses override the handler and use the two fields as filters.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIOnBeat : MonoBehaviour {
    
    public GameStatus onlyBeatIn;
    public Quality onlyEmitHigherThan;

    private void OnEnable() {
        RhythmHelper.OnRhythmHandle += OnRhythmHandle;
    }

    /// <summary>
    /// Unsubscribing here stops disabled or destroyed objects from still getting beat callbacks.
    /// </summary>
    private void OnDisable() {
        RhythmHelper.OnRhythmHandle -= OnRhythmHandle;
    }

    public virtual void OnRhythmHandle(float strength) {
        
    }
}
