/*
 * Rotates a transform on each beat, but only in the chosen game status and above a graphics
 * quality level.
 */
using UnityEngine;

public class UIOnBeatRotate : UIOnBeat {
    
    [SerializeField] private float rotateStep = 90;
    [SerializeField] private bool rotateBeatStrength = true;
    [SerializeField] private float timeAnimation = 0.5f;
    [SerializeField] private Transform transformOnBeat;
    [SerializeField] private float rotateTo;
    
    public override void OnRhythmHandle(float strength) {
        // onlyBeatIn set to ERROR means any game status is accepted.
        if (GameManager.GameStatus != onlyBeatIn && onlyBeatIn != GameStatus.ERROR) {
            return;
        }
        
        if (GraphicManager.quality <= (int) onlyEmitHigherThan) {
            return;
        }

        base.OnRhythmHandle(strength);
        float rotateZ = rotateTo;

        // A rotateTo of 0 means a random angle: integer Random.Range excludes the max, so it picks
        // 1 to 9 steps.
        if (rotateZ == 0) {
            rotateZ = Random.Range(1, 10) * rotateStep;
        }

        if (rotateBeatStrength) {
            // This overrides rotateTo, even a fixed one; e.g. step 90, a roll of 3 and strength
            // 0.5 give 135 degrees.
            rotateZ = Random.Range(1,10) * rotateStep * strength;
        }
        
        
        UIAnimation.DoRotateZ(transformOnBeat, rotateZ, timeAnimation, 0.01f); 
    }
}
