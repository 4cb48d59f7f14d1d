using System;
using System.Collections.Generic;
using System.Linq;
using MidiCS;
using UnityEngine;

namespace Evvezo.Data
{
    /// <summary>
    /// Notes of a MIDI file for a difficulty: the note-ons of every track, those that sound
    /// together joined into one Multi note, then thinned so that no two kept notes are closer
    /// than the difficulty's gap.
    /// </summary>
    public static class NoteGeneration
    {
        /// <summary>Seconds between kept notes, by Difficulty (SuperEasy .. SuperHard).</summary>
        private static readonly float[] MinGap = { 0.8f, 0.6f, 0.4f, 0.25f, 0f };
        private const float Together = 0.02f;

        public static void LoadFileContent(byte[] data, Difficulty difficulty, Action<List<Note>> onDone, Action<string> onError)
        {
            MidiFile file = data == null ? null : MidiFileReader.FromBytes(data);
            if (file == null)
            {
                onError?.Invoke("not a MIDI file");
                return;
            }
            var ons = file.Tracks.SelectMany(t => t.Messages.OfType<MidiCS.Events.NoteOnEvent>()).OrderBy(n => n.Time).ToList();
            var notes = new List<Note>();
            foreach (var on in ons)
            {
                Note last = notes.LastOrDefault();
                if (last != null && on.Time - last.time < Together)
                {
                    last.count++;
                    last.type = NoteDataType.Multi;
                    continue;
                }
                notes.Add(new Note { time = (float)on.Time, key = Mathf.Clamp(on.Note - MidiUtils.BaseNote, 0, 2), duration = on.Duration });
            }
            float gap = MinGap[Mathf.Clamp((int)difficulty, 0, MinGap.Length - 1)];
            var kept = new List<Note>();
            foreach (Note n in notes)
                if (kept.Count == 0 || n.time - kept[kept.Count - 1].time >= gap) kept.Add(n);
            onDone?.Invoke(kept);
        }
    }
}
