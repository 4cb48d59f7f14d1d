/*
 * Loads one MIDI file from Resources when the A key is pressed, builds a MidiAnalytics from its
 * bytes and logs three things: the note count, the smallest gap between consecutive notes, and how
 * many notes fall into each of totalPart equal time slices, together with each note's time.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LorvoTor;

public class ExampleMidiAnalyticsScript : MonoBehaviour
{
    /// <summary>
    /// Resources.Load takes a path with the last extension dropped, so a binary TextAsset saved as
    /// DiscoEDM.mid.bytes under a Resources folder matches this name.
    /// </summary>
    [SerializeField] private string midiPath = "DiscoEDM.mid";
    [SerializeField] private float NoteHasMinDelta = 0.200f;
    [SerializeField] private float beforeDeltaTime = 0.200f;
    [SerializeField] private float afterDeltaTime = 0.200f;
    /// <summary>
    /// Number of equal time slices that getNotesByParts cuts the song into.
    /// </summary>
    [SerializeField] private int totalPart = 20;
    void Start()
    {
        Debug.Log("Start");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            getMidi();
        }
    }

    private void getMidi()
    {
        MidiAnalytics midiAnalytics = new MidiAnalytics(Resources.Load<TextAsset>(midiPath).bytes);
        Debug.Log("NoteDatas " + midiAnalytics.getTotalNotes());
        Debug.Log("getMinDelta " + midiAnalytics.getMinDelta());
        List<List<NoteData>> notesByParts = midiAnalytics.getNotesByParts(totalPart);

        Debug.Log("notesByParts ~~~~~~~~~~~ start ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < notesByParts.Count; i++)
        {
            List<NoteData> noteDatas = notesByParts[i];
            // Each slice becomes one line of the form count => t1 ~ t2 ~ ..., and all lines are
            // gathered into a single log entry.
            string log = noteDatas.Count + " => ";
            for (int j = 0; j < noteDatas.Count; j++)
            {
                log += noteDatas[j].atTime + " ~ ";
            }
            sb.AppendLine(log);
        }
        Debug.Log(sb.ToString());
        Debug.Log("notesByParts ~~~~~~~~~~~ end ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
    }

    private void logDebug(List<NoteData[]> noteDatas)
    {
        // Prints the first three arrays, such as windows from getChainNotes, so the list must hold
        // at least three.
        for (int i = 0; i < 3; i++)
        {
            NoteData[] noteDataA = noteDatas[i];
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("[");
            for (int j = 0; j < noteDataA.Length; j++)
            {
                stringBuilder.Append(noteDataA[j].atTime + ",");
            }
            stringBuilder.Append("]");
            Debug.Log(stringBuilder.ToString());
        }
    }
}
