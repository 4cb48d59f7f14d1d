/*
 * Scales a transform on each beat, using the same game-status and quality filters as the other
 * beat effects.
 */
using DG.Tweening;
using UnityEngine;

public class UIOnBeatScale : UIOnBeat {
    
    [SerializeField] private float scaleTo = 1.05f;
    [SerializeField] private bool scaleBeatStrength = true;
    [SerializeField] private float timeAnimation = 0.5f;
    [SerializeField] private Transform transformOnBeat;

    public override void OnRhythmHandle(float strength) {
        if (GameManager.GameStatus != onlyBeatIn && onlyBeatIn != GameStatus.ERROR) {
            return;
        }
        
        // The quality must be strictly above the threshold, so equal to it is rejected.
        if (GraphicManager.quality <= (int) onlyEmitHigherThan) {
            return;
        }

        base.OnRhythmHandle(strength);
        float scale = scaleTo;

        if (scaleBeatStrength) {
            // The target is scaleTo times the beat strength; e.g. 1.05 × 0.8 gives 0.84, so a weak
            // beat shrinks the object instead of growing it.
            UIAnimation.DoScale(transformOnBeat, scale * strength, timeAnimation, 0.01f);
        } else {
            UIAnimation.DoScale(transformOnBeat, scale, timeAnimation, 0.01f);
        
        }
    }
}
