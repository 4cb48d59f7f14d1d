/*
 * Drives a progress slider with checkpoint markers. Init sets the slider range, places each marker
 * at its fraction along the bar, and records the marker's world position and the time it is
 * reached. SetProcess moves the bar, SetCheckPoint marks reached markers, and GetStarPos reads the
 * positions recorded by Init, so Init must run first.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIProcess : MonoBehaviour {
    [SerializeField] private Slider processSlider;
    [SerializeField] public Transform processTransformHandle;
    [SerializeField] private GameObject[] checkPointDefault;
    [SerializeField] private GameObject[] checkPointComplete;
    /// <summary>
    /// -1 means no checkpoint has been reached.
    /// </summary>
    private int currentCheckPoint = -1;
    
    [HideInInspector] public List<Vector3> checkPointPos; 
    [HideInInspector] public List<float> checkPointTimes; 
    public float timeCheckpoint; 
    
    public void Init(float maxValue, float[] checkPointSteps) {
        if(processSlider == null) {
            UILog.LogError("processSlider NULL");
            return;
        }

        processSlider.maxValue = maxValue;
        processSlider.value = 0;

        if (checkPointDefault.Length == 0) {
            UILog.LogError("checkPointDefault NULL");
            return;
        }
        
        if (checkPointComplete.Length == 0) {
            // Both arrays are indexed together, so checkPointComplete must be at least as long as
            // checkPointDefault.
            UILog.LogError("checkPointDefault NULL");
            return;
        }
        
        checkPointPos = new List<Vector3>();
        checkPointTimes = new List<float>();
        
        for (int i = 0; i < checkPointDefault.Length; i++) {
            // Markers beyond the given steps are not placed, shown or recorded, so list indices
            // match marker indices only for the first steps.
            if (i < checkPointSteps.Length) {
                var anchors = new Vector2(checkPointSteps[i], 0.5f);
                checkPointDefault[i].GetComponent<RectTransform>().anchorMin = anchors;
                checkPointDefault[i].SetActive(true);
                checkPointComplete[i].SetActive(false);
                
                checkPointPos.Add(checkPointDefault[i].transform.position);
                // E.g. maxValue 120 and a step of 0.25 give a checkpoint at 30.
                checkPointTimes.Add(maxValue * checkPointSteps[i]);
            }
        }
    } 
    
    private float currentProcess {
        get {
            return processSlider.value;
        }
        set {
            processSlider.value = value;
        }
    }

    public void SetProcess(float process, float scaleAnimation = 0.01f) {
        if (processSlider) {
            if (scaleAnimation > 0) {
                // The duration grows with the distance; e.g. going from 10 to 60 with the default
                // 0.01 takes 0.5 seconds. A scaleAnimation of 0 or less sets the value at once.
                DOVirtual.Float(processSlider.value, process, Mathf.Abs(processSlider.value - process) * scaleAnimation, (s) => {
                    processSlider.value = s;
                });
            }
            else {
                processSlider.value = process;
            }
        }
    }

    public void SetCheckPoint(int checkPoint = -1) {
        // Runs only when the checkpoint changes, so the music time in timeCheckpoint marks when
        // that checkpoint was first reached.
        if (currentCheckPoint != checkPoint) {
            timeCheckpoint = MusicController.TimeReal;
            currentCheckPoint = checkPoint;
            for (int i = 0; i < checkPointDefault.Length; i++) {
                // Every marker up to and including the current one shows as complete; passing -1
                // clears all of them.
                if (i <= currentCheckPoint) {
                    checkPointComplete[i].SetActive(true);
                }
                else {
                    checkPointComplete[i].SetActive(false);
                }

                // Only the newly reached marker pulses, scaling to 1.1 over 0.25 seconds.
                if (i == currentCheckPoint && currentCheckPoint >= 0) {
                    UIAnimation.DoScale(checkPointDefault[i].transform, 1.1f, 0.25f);
                }
            }
        }
    }

    public Vector3 GetStarPos(int index) {
        // Indexes the list built by Init; an index past the placed checkpoints throws
        // ArgumentOutOfRangeException.
        return checkPointPos[index];
    }
}
