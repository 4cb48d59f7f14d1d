using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup with the notes the current stage's MIDI gives at each level (MidiHelper.MidiType), the
/// stage's own level marked.
/// </summary>
public class PopupMidiLevelController : SceneBehaviour<PopupMidiLevelController>
{
    [SerializeField] private Text txtLevels;
    [SerializeField] private Button btnClose;

    protected override void Start()
    {
        base.Start();
        btnClose.onClick.AddListener(() => Hide());
    }

    protected override void UIShowed()
    {
        base.UIShowed();
        txtLevels.text = "";
        if (GameManager.curStage == null)
        {
            Debug.LogError("[PopupMidiLevelController] curStage == null");
            return;
        }

        StartCoroutine(DoShowLevels(GameManager.curStage));
    }

    private IEnumerator DoShowLevels(Stage stage)
    {
        var levels = stage.name;
        foreach (MidiHelper.MidiType type in Enum.GetValues(typeof(MidiHelper.MidiType)))
        {
            // A copy with the level set reads the stage's MIDI as the game would at that level.
            var copy = Stage.Clone(stage);
            copy.midiType = (int) type;
            yield return MidiHelper.GetNoteDatas(copy, notes =>
            {
                levels += "\n" + (stage.midiType == (int) type ? "> " : "") + type + ": " + (notes == null ? 0 : notes.Count) + " notes";
            });
        }

        txtLevels.text = levels;
    }
}
