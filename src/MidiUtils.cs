using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;
using UnityEngine;

/// <summary>
/// Notes to and from MIDI files: one MIDI note per NoteData at 120 bpm, key as the note number
/// above middle C and type as the channel, so a saved file reads back the same.
/// </summary>
public static class MidiUtils
{
    public const int TicksPerQuarter = 480;
    public const int BaseNote = 60;
    private const double DefaultDuration = 0.1;

    /// <summary>Onset times of each band (list index = NoteKey) as notes in time order.</summary>
    public static List<NoteData> convertToNoteDatas(List<float>[] timeNotes)
    {
        var notes = new List<NoteData>();
        for (int key = 0; key < timeNotes.Length; key++)
        {
            if (timeNotes[key] == null) continue;
            notes.AddRange(timeNotes[key].Select(t => new NoteData { atTime = t, noteKey = key, duration = DefaultDuration }));
        }
        return notes.OrderBy(n => n.atTime).ToList();
    }

    public static List<float> convertNoteDatasToFloat(List<NoteData> notes)
    {
        return notes.Select(n => n.atTime).ToList();
    }

    /// <summary>Writes the notes to a MIDI file; a name without a folder goes under persistentDataPath.
    /// ticksPerQuarter and tempo (microseconds a quarter) set the file's time base.</summary>
    public static void NoteDataToFileMidi(Action<bool> onDone, string pathFile, List<NoteData> notes,
        int ticksPerQuarter = TicksPerQuarter, uint tempo = 500000)
    {
        if (string.IsNullOrEmpty(pathFile) || notes == null)
        {
            Debug.LogError("[NoteDataToFileMidi] no file or no notes");
            onDone?.Invoke(false);
            return;
        }
        if (!Path.IsPathRooted(pathFile))
            pathFile = Path.Combine(Application.persistentDataPath, pathFile);
        try
        {
            double ticksPerSecond = ticksPerQuarter * 1000000.0 / tempo;
            var events = new MidiEventCollection(1, ticksPerQuarter);
            var track = new List<MidiEvent> { new TempoEvent((int)tempo, 0) };
            foreach (NoteData note in notes.OrderBy(n => n.atTime))
            {
                long start = (long)Math.Round(note.atTime * ticksPerSecond);
                int length = Math.Max(1, (int)Math.Round((note.duration > 0 ? note.duration : DefaultDuration) * ticksPerSecond));
                var on = new NoteOnEvent(start, 1 + Mathf.Clamp(note.noteType, 0, 15), BaseNote + note.noteKey, 100, length);
                track.Add(on);
                track.Add(on.OffEvent);
            }
            track.Sort((a, b) => a.AbsoluteTime.CompareTo(b.AbsoluteTime));
            long end = track.Count > 0 ? track[track.Count - 1].AbsoluteTime : 0;
            track.Add(new MetaEvent(MetaEventType.EndTrack, 0, end));
            events.AddTrack(track);
            Directory.CreateDirectory(Path.GetDirectoryName(pathFile));
            MidiFile.Export(pathFile, events);
            onDone?.Invoke(true);
        }
        catch (Exception e)
        {
            Debug.LogError("[NoteDataToFileMidi] " + e.Message);
            onDone?.Invoke(false);
        }
    }
}
