/*
 * Static shortcuts that read the current stage, user data, config and stage list straight from
 * GameManager.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GameData : MonoBehaviour
{
    public static Stage curStage
    {
        get => GameManager.curStage;
        set
        {
            if (value != GameManager.curStage)
            {
                GameManager.curStage = value;
            }
        }
    }
    
    /// <summary>
    /// These properties hold no copy, so a change GameManager makes is seen on the next read.
    /// </summary>
    public static UserData userData => GameManager.userData;
    

    public static GameConfig gameConfig => GameManager.gameConfig;

    public static List<Stage> stages => GameManager.stages;
}
