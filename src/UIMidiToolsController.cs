/*
 * Hooks the tool screen's buttons to popups for MIDI info, MIDI level, the MIDI editor and a
 * stage-level manager. Each click gets or creates the popup component under this object's parent
 * via getOrInit with the matching prefab, then configures and shows it. The three level buttons
 * first call MusicController.Stop, then open the same manager popup with a different LevelType.
 * Buttons left unassigned in the Inspector only log a warning in Start, and their popups cannot be
 * opened.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Melderia.Libs;

public class UIMidiToolsController : MonoBehaviour
{
    [Header("UIs")]

    [SerializeField] private Button btnMidiInfo;

    [SerializeField] private Button btnMidiLevel;

    [SerializeField] private Button btnMidiEditor;

    [SerializeField] private Button btnStageLevel;

    [SerializeField] private Button btnGameLevel;

    [SerializeField] private Button btnLevel;

    [Header("Hide GameObject")]
    public GameObject[] hideGameObject;

    [Header("Prefabs popup")]
    [SerializeField] private GameObject prefPopupMidiInfo;
    [SerializeField] private GameObject prefPopupMidiLevel;
    [SerializeField] private GameObject prefPopupMidiEditor;
    [SerializeField] private GameObject prefPopupStageLevelManager;

    /// <summary>
    /// Listeners are added once in Start; each missing button is reported separately and the rest
    /// still get wired.
    /// </summary>
    private void Start()
    {
        if (btnMidiInfo != null)
        {
            btnMidiInfo.onClick.AddListener(btnMidiInfoOnClick);
        }
        else
        {
            Debug.LogWarning("[UIMidiToolsController] btnMidiInfo == NULL");
        }

        if (btnMidiLevel != null)
        {
            btnMidiLevel.onClick.AddListener(btnMidiLevelOnClick);
        }
        else
        {
            Debug.LogWarning("[UIMidiToolsController] btnMidiLevel == NULL");
        }

        if (btnMidiEditor != null)
        {
            btnMidiEditor.onClick.AddListener(btnMidiEditorOnClick);
        }
        else
        {
            Debug.LogWarning("[UIMidiToolsController] btnMidiEditor == NULL");
        }

        if (btnStageLevel != null)
        {
            btnStageLevel.onClick.AddListener(btnStageLevelClick);
        }
        else
        {
            Debug.LogWarning("[UIMidiToolsController] btnStageLevel == NULL");
        }

        if (btnGameLevel != null)
        {
            btnGameLevel.onClick.AddListener(btnGameLevelClick);
        }
        else
        {
            Debug.LogWarning("[UIMidiToolsController] btnGameLevel == NULL");
        }

        if (btnLevel != null)
        {
            btnLevel.onClick.AddListener(btnLevelClick);
        }
        else
        {
            Debug.LogWarning("[UIMidiToolsController] btnLevel == NULL");
        }
    }

    private void btnMidiInfoOnClick()
    {
        var popup = transform.parent.getOrInit<PopupMidiInfoController>(true, prefPopupMidiInfo);

        // The popup is shown for whatever stage GameManager holds as current at click time.
        Stage stage = GameManager.curStage;

        popup.ShowPopup(stage);
    }

    private void btnMidiLevelOnClick()
    {
        var popup = transform.parent.getOrInit<PopupMidiLevelController>(true, prefPopupMidiLevel);
        popup.ShowPopup();
    }

    private void btnMidiEditorOnClick()
    {
        var popup = transform.parent.getOrInit<UIMidiEditorController>(true, prefPopupMidiEditor);
        // Passed before show() so the editor has the list when it opens.
        popup.hideGameObject = hideGameObject;
        popup.show();
    }

    #region StageLevel

    /// <summary>
    /// Stage, Design and Process buttons differ only in the LevelType passed on.
    /// </summary>
    private void btnStageLevelClick()
    {
        MusicController.Stop(null, true, 1.5f);
        openPopupStageLevelManager(LevelType.Stage);
    }

    private void btnGameLevelClick()
    {
        MusicController.Stop(null, true, 1.5f);
        openPopupStageLevelManager(LevelType.Design);
    }

    private void btnLevelClick()
    {
        MusicController.Stop(null, true, 1.5f);
        openPopupStageLevelManager(LevelType.Process);
    }

    private void openPopupStageLevelManager(LevelType type)
    {
        var popup = transform.parent.getOrInit<PopupStageLevelManagerController>(true, prefPopupStageLevelManager);
        // Each handled case passes its own value to setConfig; any other LevelType throws
        // ArgumentOutOfRangeException after the popup has been fetched but before it is shown.
        switch (type)
        {
            case LevelType.Stage:
                popup.setConfig(LevelType.Stage);
                break;
            case LevelType.Design:
                popup.setConfig(LevelType.Design);
                break;
            case LevelType.Process:
                popup.setConfig(LevelType.Process);
                break;
            default:
                throw new ArgumentOutOfRangeException("type", type, null);
        }

        popup.ShowPopup();
    }

    #endregion
}
