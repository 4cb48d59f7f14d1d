using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup with the MIDI of a stage in figures: where it is read from, its level, the number of
/// notes, the time of the last note and the smallest gap between notes (MidiAnalytics).
/// </summary>
public class PopupMidiInfoController : SceneBehaviour<PopupMidiInfoController>
{
    [SerializeField] private Text txtInfo;
    [SerializeField] private Button btnClose;

    private Stage stage;

    protected override void Start()
    {
        base.Start();
        btnClose.onClick.AddListener(() => Hide());
    }

    public void ShowPopup(Stage _stage)
    {
        if (_stage == null)
        {
            Debug.LogError("[PopupMidiInfoController] stage == null");
            return;
        }

        stage = _stage;
        txtInfo.text = "";
        Show();
    }

    protected override void UIShowed()
    {
        base.UIShowed();
        StartCoroutine(DoShowInfo());
    }

    private IEnumerator DoShowInfo()
    {
        var info = stage.name + "\nMIDI: " + (string.IsNullOrEmpty(stage.urlMidi) ? "tracks/" + stage.id + ".mid" : stage.urlMidi)
                   + "\nLevel: " + (MidiHelper.MidiType) stage.midiType;
        yield return MidiHelper.GetNoteDatas(stage, notes =>
        {
            if (notes == null || notes.Count == 0)
            {
                info += "\nNo notes";
                return;
            }

            var analytics = new MidiAnalytics(notes, 0, 0);
            info += "\nNotes: " + analytics.getTotalNotes()
                    + $"\nLength: {analytics.getTotalTime():0.##} s"
                    + $"\nMin delta: {analytics.getMinDelta():0.###} s";
        });
        txtInfo.text = info;
    }
}
