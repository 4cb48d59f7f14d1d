/*
 * Writes a CSV report with one row per MidiAnalytics. Each row holds the file name, note count,
 * last note time and smallest gap, plus how many notes lie within timeScale times that gap of the
 * previous note. It then adds note counts per time slice and how many overlapping runs of 3, 5 and
 * 9 such close notes occur. totalPart and timeScale are static and must be set before exportFile,
 * since the header and every row use them.
 */
using System.Collections.Generic;
using System.IO;
using MidiJack;
using UnityEngine;
using LorvoTor;

public static class ReportMidiAnalytics
{
    static string signCsv = ",";
    public static int totalPart;
    public static float timeScale;
    public static void exportFile(string filePath, List<MidiAnalytics> midiAnalyticses)
    {
        StreamWriter outStream = new StreamWriter(filePath, false);
        try
        {
            exportHeader(outStream);
            for (int i = 0; i < midiAnalyticses.Count; i++)
            {
                exportMidi(i, outStream, midiAnalyticses[i]);

            }
        }
        finally
        {
            // Close runs even when a row throws, flushing the rows already written and releasing
            // the file.
            outStream.Close();
        }
    }
    static void exportHeader(StreamWriter writer)
    {
        string headerA = "index|File Name|Total notes|Length|Min Delta|Min Count|Notes per Percent";
        while (headerA.Contains("|"))
        {
            headerA = headerA.Replace("|", signCsv);
        }
        // With totalPart 20, these empty cells push X3 past the twenty slice columns, and the
        // title Notes per Percent sits over the first slice column.
        for (int i = 0; i < totalPart; i++)
        {
            headerA += signCsv;
        }
        headerA += "X3" + signCsv + "X5" + signCsv + "X9";

        writer.WriteLine(headerA);

        // Six empty cells skip the fixed columns so the numbers 1 to totalPart line up under the
        // slice counts.
        string headerB = signCsv + signCsv + signCsv + signCsv + signCsv + signCsv;
        for (int i = 0; i < totalPart; i++)
        {
            headerB += (i + 1) + signCsv;
        }
        writer.WriteLine(headerB);
    }
    static void exportMidi(int index, StreamWriter writer, MidiAnalytics midi)
    {
        Singleton<UIMidiAnalyticsController>.instance.showLog("export " + (index + 1) + " " + midi.fileName.Replace(".mid.bytes", ""));
        writer.Write(index + signCsv);
        writer.Write(midi.fileName.Replace(".bytes", "").Replace(".mid", "") + signCsv);
        writer.Write(midi.getTotalNotes() + signCsv);
        writer.Write(midi.getTotalTime() + signCsv);
        float minDelta = midi.getMinDelta();
        writer.Write(minDelta + signCsv);
        // The threshold scales the song's own smallest gap. With minDelta 0.1 and timeScale 2,
        // notes within 0.2 s of their predecessor count, and the same 0.2 bounds the chain gaps
        // below.
        int minCount = midi.getNoteHasMinDelta(timeScale * minDelta).Count;
        writer.Write(minCount + signCsv);
        List<List<NoteData>> notesByParts = midi.getNotesByParts(totalPart);
        foreach (List<NoteData> notePart in notesByParts)
        {
            writer.Write(notePart.Count + signCsv);
        }
        int x3 = midi.getChainNotes(3, timeScale * minDelta).Count;
        writer.Write(x3 + signCsv);
        int x5 = midi.getChainNotes(5, timeScale * minDelta).Count;
        writer.Write(x5 + signCsv);
        int x9 = midi.getChainNotes(9, timeScale * minDelta).Count;
        writer.Write(x9 + signCsv);

        writer.WriteLine();
    }
}
